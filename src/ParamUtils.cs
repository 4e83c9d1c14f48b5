using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Reads parameter files: a root element holding Param elements, as XmlSerializer writes them.
/// </summary>
public static class ParamUtils
{
	/// <summary>
	/// Gives the file's parameters by key; a later Param with the same key replaces the earlier one.
	/// Like the other settings files, the editor reads plain XML and a build reads the file
	/// encrypted. A missing, undecryptable or malformed file throws.
	/// </summary>
	public static Dictionary<string, Param> LoadParamFile(string path, string rootNodeName)
	{
		string txt;
		if (Application.isEditor)
		{
			txt = File.ReadAllText(path);
		}
		else
		{
			txt = Encryption.ReadEncryptedFile_ToString(path);
		}

		XmlReaderSettings settings = new XmlReaderSettings();
		// DTDs and external resolution are off so the file cannot pull in outside content.
		settings.DtdProcessing = DtdProcessing.Prohibit;
		settings.XmlResolver = null;
		XmlSerializer serializer = new XmlSerializer(typeof(List<Param>), new XmlRootAttribute(rootNodeName));
		List<Param> list;
		using (XmlReader reader = XmlReader.Create(new StringReader(txt), settings))
		{
			list = (List<Param>)serializer.Deserialize(reader);
		}

		Dictionary<string, Param> parameters = new Dictionary<string, Param>();
		foreach (Param param in list)
		{
			parameters[param.key] = param;
		}
		return parameters;
	}
}
