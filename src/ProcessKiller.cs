/*
 * Loads a list of process names from an XML configuration file and asks ProcessManager to end each
 * one by name, logging every step to the console. The list is read once through a lazy Instance
 * property and deserialized with XmlSerializer straight into a ProcessKiller, whose
 * ProcessToBeKilled array holds the names.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public class ProcessKiller
{
    private static ProcessKiller instance;
    private string[] _ProcessToKill;

    public static ProcessKiller Instance
    {
        get
        {
            // A failed read leaves instance null, so each later access tries the file again.
            if (instance == null)
            {
                try
                {
                    instance = ReadXmlConfigFile(".\\Launcher_Data\\configuration\\problematicprocesses.xml");
                }
                catch (Exception ex)
                {
                    ConsoleAnimateText.Instance.LogError("Process Killer error " + ex.ToString());
                    return null;
                }
            }

            return instance;
        }
    }

    private static ProcessKiller ReadXmlConfigFile(string path)
    {
        try
        {
            ProcessKiller outKiller;
            XmlReaderSettings settings = new XmlReaderSettings();
            // DTDs are refused and no resolver is set, so the reader loads no external entities or
            // documents.
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            // In the editor the file is read as plain XML; in a build its text comes from
            // Encryption.ReadEncryptedFile_ToString before parsing.
            if (Application.isEditor)
            {
                using (FileStream fileStream = new FileStream(path, FileMode.Open))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(ProcessKiller));
                    outKiller = (ProcessKiller)serializer.Deserialize(XmlReader.Create(fileStream, settings));
                }
            }
            else
            {
                string txt = Encryption.ReadEncryptedFile_ToString(path);
                StringReader textReader = new StringReader(txt);
                XmlSerializer serializer = new XmlSerializer(typeof(ProcessKiller));
                outKiller = (ProcessKiller)serializer.Deserialize(XmlReader.Create(textReader, settings));
                textReader.Close();
            }
            return outKiller;
        }
        catch (Exception ex)
        {
            SMKDebug.LogError(ex.ToString());
            return null;
        }
    }
  

    /// <summary>
    /// Serialized as a ProcessToBeKilled element holding one Process element per name.
    /// </summary>
    [XmlArray, XmlArrayItem("Process")]
    public string[] ProcessToBeKilled
    {
        get { return _ProcessToKill; }
        set { _ProcessToKill = value; }
    }

    public void KillProcesses()
    {
        ConsoleAnimateText console = ConsoleAnimateText.Instance;
        ProcessManager processManager = ProcessManager.Instance;
        
        console.Log("Process Killer: Kill starts");

        foreach (string problematicProcess in ProcessToBeKilled)
        {
            processManager.KillProcessByNameCMD(problematicProcess);
            console.Log("Process Killer: " + problematicProcess + " killed.");
        }

        
    }
}
