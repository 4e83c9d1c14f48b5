// Stand-in for the Unity engine (UnityEngine.dll), a host that is not rebuilt: it runs, it does not draw.
// Application, Debug, Time, Screen, Input, PlayerPrefs, QualitySettings and Resources.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceivedThreaded;

        private static volatile int s_TargetFrameRate = -1;

        // This is a player, never the editor.
        public static bool isEditor
        {
            get { return false; }
        }

        public static string dataPath
        {
            // Unity gives the <executable>_Data folder beside the executable; this always gives
            // Launcher_Data under the working directory.
            get { return Directory.GetCurrentDirectory() + "/Launcher_Data"; }
        }

        public static int targetFrameRate
        {
            get { return s_TargetFrameRate; }
            set { s_TargetFrameRate = value; }
        }

        // Ends the player loop after the current frame, which sends OnApplicationQuit.
        public static void Quit()
        {
            PlayerLoop.RequestQuit();
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handlers = logMessageReceivedThreaded;
            if (handlers == null)
            {
                return;
            }
            foreach (LogCallback handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(condition, stackTrace, type);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("Exception in a log callback: " + e);
                }
            }
        }

        // The handlers of dropped scene objects go with them; others stay.
        internal static void Reset()
        {
            s_TargetFrameRate = -1;
            LogCallback handlers = logMessageReceivedThreaded;
            if (handlers == null)
            {
                return;
            }
            foreach (LogCallback handler in handlers.GetInvocationList())
            {
                if (handler.Target is Object)
                {
                    logMessageReceivedThreaded -= handler;
                }
            }
        }
    }

    public static class Debug
    {
        private static readonly object s_Sync = new object();
        [ThreadStatic]
        private static bool s_Logging;
        // The player log, <executable>_Data/output_log.txt, made new when the player starts.
        private static readonly StreamWriter s_PlayerLog = OpenPlayerLog();

        private static StreamWriter OpenPlayerLog()
        {
            System.Reflection.Assembly player = System.Reflection.Assembly.GetEntryAssembly();
            string folder = player == null ? null : Path.Combine(Directory.GetCurrentDirectory(), Path.GetFileNameWithoutExtension(player.Location) + "_Data");
            if (folder == null || !Directory.Exists(folder))
            {
                return null;
            }
            return new StreamWriter(new FileStream(Path.Combine(folder, "output_log.txt"), FileMode.Create, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete)) { AutoFlush = true };
        }

        public static void Log(object message)
        {
            Write(message, LogType.Log);
        }

        /// <summary>
        /// The context is ignored here; Unity uses it to tie the message to that object.
        /// </summary>
        public static void Log(object message, Object context)
        {
            Write(message, LogType.Log);
        }

        public static void LogWarning(object message)
        {
            Write(message, LogType.Warning);
        }

        public static void LogWarning(object message, Object context)
        {
            Write(message, LogType.Warning);
        }

        public static void LogError(object message)
        {
            Write(message, LogType.Error);
        }

        public static void LogError(object message, Object context)
        {
            Write(message, LogType.Error);
        }

        public static void LogException(Exception exception)
        {
            Write(exception.GetType().FullName + ": " + exception.Message, LogType.Exception, exception.ToString());
        }

        private static void Write(object message, LogType type, string stackTrace = null)
        {
            string text = message == null ? "Null" : message.ToString();
            string line = type == LogType.Log ? text : type + ": " + text;
            lock (s_Sync)
            {
                Console.Out.WriteLine(line);
                Console.Out.Flush();
                if (s_PlayerLog != null)
                {
                    s_PlayerLog.WriteLine(line);
                }
            }
            // A callback that logs again is not called back for it.
            if (s_Logging)
            {
                return;
            }
            s_Logging = true;
            try
            {
                Application.RaiseLog(text, stackTrace ?? Environment.StackTrace, type);
            }
            finally
            {
                s_Logging = false;
            }
        }
    }

    public static class Time
    {
        private static Stopwatch s_Clock = Stopwatch.StartNew();
        private static double s_FrameStart = -1;
        private static volatile float s_DeltaTime;

        // Seconds since the scene started (real clock).
        public static float time
        {
            // This reads the running clock on every call. In Unity, time stays fixed for the whole
            // frame.
            get { return (float)s_Clock.Elapsed.TotalSeconds; }
        }

        // Length of the last frame, in seconds.
        public static float deltaTime
        {
            get { return s_DeltaTime; }
        }

        internal static void BeginFrame()
        {
            double now = s_Clock.Elapsed.TotalSeconds;
            s_DeltaTime = s_FrameStart < 0 ? 0f : (float)(now - s_FrameStart);
            s_FrameStart = now;
        }

        internal static void Reset()
        {
            s_Clock = Stopwatch.StartNew();
            s_FrameStart = -1;
            s_DeltaTime = 0f;
        }
    }

    public static class Screen
    {
        public static int width
        {
            // The size is fixed here; Unity gives the size of the actual screen or window.
            get { return 1024; }
        }

        public static int height
        {
            get { return 768; }
        }
    }

    public static class Input
    {
        private static readonly object s_Sync = new object();
        private static HashSet<KeyCode> s_Pressed = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_Down = new HashSet<KeyCode>();

        // Read keys typed in the terminal (only when standard input is one).
        public static bool ReadTerminal = true;

        // True during the one frame after the key was typed or pressed.
        public static bool GetKeyDown(KeyCode key)
        {
            lock (s_Sync)
            {
                return s_Down.Contains(key);
            }
        }

        // For hosts and tests: the key is down during the next frame.
        public static void Press(KeyCode key)
        {
            lock (s_Sync)
            {
                s_Pressed.Add(key);
            }
        }

        internal static void BeginFrame()
        {
            ReadKeys();
            lock (s_Sync)
            {
                s_Down = s_Pressed;
                s_Pressed = new HashSet<KeyCode>();
            }
        }

        internal static void Reset()
        {
            lock (s_Sync)
            {
                s_Pressed.Clear();
                s_Down.Clear();
            }
        }

        private static void ReadKeys()
        {
            if (!ReadTerminal)
            {
                return;
            }
            try
            {
                if (Console.IsInputRedirected)
                {
                    ReadTerminal = false;
                    return;
                }
                while (Console.KeyAvailable)
                {
                    KeyCode key = Map(Console.ReadKey(true));
                    if (key != KeyCode.None)
                    {
                        Press(key);
                    }
                }
            }
            catch (Exception)
            {
                // No usable terminal.
                ReadTerminal = false;
            }
        }

        private static KeyCode Map(ConsoleKeyInfo info)
        {
            switch (info.Key)
            {
                case ConsoleKey.F5: return KeyCode.F5;
                case ConsoleKey.F11: return KeyCode.F11;
                case ConsoleKey.F12: return KeyCode.F12;
                // The main Enter key becomes KeypadEnter here; Unity tells it apart as
                // KeyCode.Return.
                case ConsoleKey.Enter: return KeyCode.KeypadEnter;
                case ConsoleKey.Divide: return KeyCode.KeypadDivide;
                case ConsoleKey.Multiply: return KeyCode.KeypadMultiply;
                case ConsoleKey.Subtract: return KeyCode.KeypadMinus;
                case ConsoleKey.Add: return KeyCode.KeypadPlus;
            }
            switch (info.KeyChar)
            {
                case '/': return KeyCode.KeypadDivide;
                case '*': return KeyCode.KeypadMultiply;
                case '-': return KeyCode.KeypadMinus;
                case '+': return KeyCode.KeypadPlus;
            }
            return KeyCode.None;
        }
    }

    // Kept in a text file, one "key<TAB>value" a line, with \\, \t, \n and \r escaped.
    public static class PlayerPrefs
    {
        private static readonly object s_Sync = new object();
        private static Dictionary<string, string> s_Values;
        private static string s_LoadedFrom;

        // The file; null means Launcher_Data/PlayerPrefs.txt under the working directory.
        public static string FilePath { get; set; }

        public static string GetString(string key)
        {
            lock (s_Sync)
            {
                string value;
                return Values().TryGetValue(key ?? "", out value) ? value : "";
            }
        }

        /// <summary>
        /// Each set rewrites the whole file at once. Unity keeps changes in memory until
        /// PlayerPrefs.Save or quitting.
        /// </summary>
        public static void SetString(string key, string value)
        {
            lock (s_Sync)
            {
                Values()[key ?? ""] = value ?? "";
                StringBuilder text = new StringBuilder();
                foreach (KeyValuePair<string, string> pair in s_Values)
                {
                    text.Append(Escape(pair.Key)).Append('\t').Append(Escape(pair.Value)).Append('\n');
                }
                try
                {
                    string directory = Path.GetDirectoryName(s_LoadedFrom);
                    if (!string.IsNullOrEmpty(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }
                    File.WriteAllText(s_LoadedFrom, text.ToString(), new UTF8Encoding(false));
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("PlayerPrefs: cannot write " + s_LoadedFrom + ": " + e.Message);
                }
            }
        }

        internal static void Reset()
        {
            lock (s_Sync)
            {
                s_Values = null;
            }
        }

        private static Dictionary<string, string> Values()
        {
            string path = FilePath ?? Path.Combine(Path.Combine(Directory.GetCurrentDirectory(), "Launcher_Data"), "PlayerPrefs.txt");
            if (s_Values != null && path == s_LoadedFrom)
            {
                return s_Values;
            }
            s_Values = new Dictionary<string, string>();
            s_LoadedFrom = path;
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    int tab = line.IndexOf('\t');
                    if (tab >= 0)
                    {
                        s_Values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                    }
                }
            }
            return s_Values;
        }

        private static string Escape(string text)
        {
            return text.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string text)
        {
            StringBuilder result = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\\' && i + 1 < text.Length)
                {
                    char next = text[++i];
                    result.Append(next == 't' ? '\t' : next == 'n' ? '\n' : next == 'r' ? '\r' : next);
                }
                else
                {
                    result.Append(c);
                }
            }
            return result.ToString();
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public static class Resources
    {
        // A TextAsset from Launcher_Data/Resources/<path>.txt (or .xml, .bytes, or the exact name)
        // under the working directory; null when there is none.
        public static Object Load(string path)
        {
            string root = Path.Combine(Path.Combine(Directory.GetCurrentDirectory(), "Launcher_Data"), "Resources");
            foreach (string extension in new[] { ".txt", ".xml", ".bytes", "" })
            {
                string file = Path.Combine(root, path + extension);
                if (File.Exists(file))
                {
                    // Every match is a TextAsset, whatever the file holds; Unity returns the asset
                    // as its imported type.
                    TextAsset asset = new TextAsset(File.ReadAllText(file));
                    asset.name = Path.GetFileNameWithoutExtension(file);
                    return asset;
                }
            }
            return null;
        }
    }
}
