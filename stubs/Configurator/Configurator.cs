// Stand-in for the configurator, the separate program that writes the launcher's encrypted settings
// files from plain XML: config.xml through UpdaterConfiguration.SaveXmlConfigFile, and
// problematicprocesses.xml and recoveryfiles.xml through Encryption.CreateEncryptedFile.
//   mono Configurator.exe <plain.xml> <encrypted-output>     one file (config.xml by its name)
//   mono Configurator.exe <plain-folder> <install-root>      the three files into an install root
using System;
using System.IO;
using System.Xml.Serialization;

public static class Configurator
{
	/// <summary>
	/// Where each plain file goes below the install root, as the launcher reads it.
	/// </summary>
	private static readonly string[][] installedFiles = new string[][]
	{
		new string[] { "config.xml", "config.xml" },
		new string[] { "problematicprocesses.xml", "Launcher_Data/configuration/problematicprocesses.xml" },
		new string[] { "recoveryfiles.xml", "Launcher_Data/configuration/recoveryfiles.xml" }
	};

	public static int Main(string[] args)
	{
		if (args.Length != 2)
		{
			Console.Error.WriteLine("usage: Configurator.exe <plain.xml> <encrypted-output>");
			Console.Error.WriteLine("       Configurator.exe <plain-folder> <install-root>");
			return 1;
		}

		bool written = true;
		if (Directory.Exists(args[0]))
		{
			foreach (string[] file in installedFiles)
			{
				written = WriteFile(Path.Combine(args[0], file[0]), Path.Combine(args[1], file[1])) && written;
			}
		}
		else
		{
			written = WriteFile(args[0], args[1]);
		}
		return written ? 0 : 1;
	}

	/// <summary>
	/// Writes plain as the encrypted file encrypted; a config.xml is read as an UpdaterConfiguration
	/// first, so a file the launcher cannot read is refused here.
	/// </summary>
	private static bool WriteFile(string plain, string encrypted)
	{
		string folder = Path.GetDirectoryName(Path.GetFullPath(encrypted));
		Directory.CreateDirectory(folder);

		if (Path.GetFileName(plain).ToLowerInvariant() == "config.xml")
		{
			UpdaterConfiguration configuration;
			using (StreamReader reader = new StreamReader(plain))
			{
				configuration = (UpdaterConfiguration)new XmlSerializer(typeof(UpdaterConfiguration)).Deserialize(reader);
			}
			configuration.SaveXmlConfigFile(encrypted);
		}
		else if (!Encryption.CreateEncryptedFile(plain, encrypted))
		{
			Console.Error.WriteLine("Configurator: " + plain + " could not be written to " + encrypted);
			return false;
		}
		Console.WriteLine("Configurator: " + plain + " -> " + encrypted);
		return true;
	}
}
