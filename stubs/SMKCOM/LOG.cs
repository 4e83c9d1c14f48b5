// Stand-in for SMKCOM, the remote log server's client that SMKDebug calls (LOG.sendLog). Instead of
// sending, it appends every record to Launcher_Data/remote_log.txt under the working directory.
using System.IO;

namespace SMKCOM
{
	public static class LOG
	{
		private static readonly object fileLock = new object();

		/// <summary>
		/// Appends the record as one tab-separated line: serial, hwid, title, message, time, tag. Every
		/// record is written at once, so immediate changes nothing.
		/// </summary>
		public static void sendLog(string serialNumber, string hwid, string title, string message, string time, string tag, bool immediate)
		{
			string line = Escape(serialNumber) + "\t" + Escape(hwid) + "\t" + Escape(title) + "\t" + Escape(message) + "\t" + Escape(time) + "\t" + Escape(tag) + "\n";
			string path = Path.Combine(Path.Combine(Directory.GetCurrentDirectory(), "Launcher_Data"), "remote_log.txt");
			lock (fileLock)
			{
				File.AppendAllText(path, line);
			}
		}

		/// <summary>
		/// Keeps a field on one line: backslash, tab, CR and LF become \\, \t, \r and \n.
		/// </summary>
		private static string Escape(string field)
		{
			if (field == null)
			{
				return string.Empty;
			}
			return field.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n");
		}
	}
}
