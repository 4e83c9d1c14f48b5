// Stand-in for SystemCheckDLL, the system requirements check library that InitialChecker calls
// (SystemCheck.Authorize). It checks what it can on this machine: the launcher's own install for
// model 100 and the memory asked for against the machine's memory.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace SystemCheckDLL
{
	/// <summary>
	/// Answer of a check: result 0 is OK, a result above 1 is a requirement not met; message says why.
	/// </summary>
	public struct authStruct
	{
		public int result;
		public string message;
	}

	public class SystemCheck
	{
		/// <summary>
		/// Model of the launcher itself; the other models are simulator software types.
		/// </summary>
		private const int launcherModel = 100;

		/// <summary>
		/// Result of a requirement that is not met (the system check error 7.2).
		/// </summary>
		private const int requirementNotMet = 2;

		/// <summary>
		/// Checks the model's install (the launcher: Launcher_Data in the working directory) and, when
		/// memorySize is not -1, that the machine has that many MB of memory.
		/// </summary>
		public authStruct Authorize(int model, int memorySize)
		{
			authStruct answer = new authStruct();
			answer.result = 0;
			answer.message = "OK";

			string dataFolder = Path.Combine(Directory.GetCurrentDirectory(), "Launcher_Data");
			if (model == launcherModel && !Directory.Exists(dataFolder))
			{
				answer.result = requirementNotMet;
				answer.message = "Launcher installation not found: " + dataFolder + " does not exist";
				return answer;
			}

			if (memorySize != -1)
			{
				long installed = InstalledMemoryMB();
				// An unknown amount of memory (-1) cannot be checked.
				if (installed != -1 && installed < memorySize)
				{
					answer.result = requirementNotMet;
					answer.message = "Not enough memory: " + memorySize + " MB required, " + installed + " MB installed";
				}
			}
			return answer;
		}

		/// <summary>
		/// Physical memory in MB from /proc/meminfo, or from Windows; -1 when neither can tell.
		/// </summary>
		private static long InstalledMemoryMB()
		{
			if (File.Exists("/proc/meminfo"))
			{
				foreach (string line in File.ReadAllLines("/proc/meminfo"))
				{
					// "MemTotal:       16314368 kB"
					if (line.StartsWith("MemTotal:"))
					{
						string[] parts = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
						return long.Parse(parts[1]) / 1024;
					}
				}
			}
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
			{
				MemoryStatus status = new MemoryStatus();
				status.length = (uint)Marshal.SizeOf(typeof(MemoryStatus));
				if (GlobalMemoryStatusEx(ref status))
				{
					return (long)(status.totalPhysical / (1024 * 1024));
				}
			}
			return -1;
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct MemoryStatus
		{
			public uint length;
			public uint memoryLoad;
			public ulong totalPhysical;
			public ulong availablePhysical;
			public ulong totalPageFile;
			public ulong availablePageFile;
			public ulong totalVirtual;
			public ulong availableVirtual;
			public ulong availableExtendedVirtual;
		}

		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern bool GlobalMemoryStatusEx(ref MemoryStatus status);
	}
}
