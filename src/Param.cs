/*
 * Holds a key with a single value and an optional array of values, serializable by Unity and by
 * XmlSerializer. Reading the single value falls back to the first array entry.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

[Serializable()]
public class Param : BaseParam
{
	[SerializeField()]
	protected string[] _values;

	public Param():base()
	{
	}

	public Param(string key, string value):base(key, value)
	{			
	}

	public Param(string key, string[] values)
	{
		this.key = key;
		this.values = values;
	}

	public Param(string key, string value, string[] values):base(key, value)
	{
		this.values = values;
	}

	
	[XmlAttribute()]
	override public string value
	{
		get
		{
			// An empty string counts as unset, so the getter falls through to values[0].
			if(!string.IsNullOrEmpty(_value))
				return _value;
			if(values != null && values.Length > 0)
				return values[0];
			return null;
		}
		set
		{
			_value = value;
		}
	}

	/// <summary>
	/// Each array entry is written as a repeated "value" element, while the single value is an
	/// attribute.
	/// </summary>
	[XmlElement("value")]
	public string[] values
	{
		get{return _values;}
		set{_values = value;}
	}
}
