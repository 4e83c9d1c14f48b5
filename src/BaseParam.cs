using UnityEngine;
using System;
using System.Xml.Serialization;

/// <summary>
/// One key and value of a parameter file; key and value are attributes of the Param element.
/// </summary>
[Serializable()]
public class BaseParam
{
	[XmlAttribute()]
	public string key;

	[SerializeField()]
	protected string _value;

	public BaseParam()
	{
	}

	public BaseParam(string key, string value)
	{
		this.key = key;
		this._value = value;
	}

	[XmlAttribute()]
	public virtual string value
	{
		get{return _value;}
		set{_value = value;}
	}
}
