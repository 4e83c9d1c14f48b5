// Stand-in for the Unity engine (UnityEngine.dll), a host that is not rebuilt: it runs, it does not draw.
// The player loop (what the engine does each frame), coroutines and the scene's object lists.
// PlayerLoop is the host's side: Run or RunFrame drive the frames, Reset empties the scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();
        internal object m_Wait;
        internal int m_Frame;
        internal float m_ResumeAt;
        internal volatile bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Routine = routine;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public static class PlayerLoop
    {
        // Frame rate used while Application.targetFrameRate is not positive.
        public const int DefaultFrameRate = 30;

        // Longest sleep between two frames, in seconds: lets tests run a 1 fps scene quickly.
        public static float MaxFrameSleep = float.PositiveInfinity;

        // False (Unity's way): an exception in a message or coroutine is logged and the frame goes on.
        // True: it is thrown to the caller of RunFrame, StartCoroutine or AddComponent.
        public static bool RethrowExceptions;

        private static readonly object s_Sync = new object();
        private static readonly List<GameObject> s_Objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        private static volatile bool s_QuitRequested;
        private static volatile bool s_HasQuit;
        private static volatile int s_FrameCount;

        public static int FrameCount
        {
            get { return s_FrameCount; }
        }

        // Application.Quit was called.
        public static bool QuitRequested
        {
            get { return s_QuitRequested; }
        }

        // OnApplicationQuit has been sent: no more frames run.
        public static bool HasQuit
        {
            get { return s_HasQuit; }
        }

        // Runs one frame: Start (once, before the first Update), Update, coroutines, OnGUI; then, if
        // Application.Quit was called, OnApplicationQuit. Returns false once the application has quit.
        public static bool RunFrame()
        {
            if (s_HasQuit)
            {
                return false;
            }
            s_FrameCount++;
            Time.BeginFrame();
            Input.BeginFrame();
            List<MonoBehaviour> behaviours = LiveBehaviours();
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (Object.IsAlive(behaviour) && behaviour.enabled && !behaviour.m_Started)
                {
                    behaviour.m_Started = true;
                    IEnumerator routine = SendMessage(behaviour, "Start") as IEnumerator;
                    if (routine != null)
                    {
                        StartCoroutine(behaviour, routine);
                    }
                }
            }
            // Unity also sends FixedUpdate and LateUpdate in a frame; this loop sends only Start,
            // Update and OnGUI. It sends OnGUI once per frame, where Unity may call it several
            // times a frame, once for each layout and input event.
            SendToStarted(behaviours, "Update");
            StepCoroutines();
            SendToStarted(behaviours, "OnGUI");
            if (s_QuitRequested)
            {
                SendQuit();
            }
            return !s_HasQuit;
        }

        // Runs frames at Application.targetFrameRate until the application quits, finished() returns
        // true, or maxSeconds have passed. Returns false only on the timeout.
        public static bool Run(Func<bool> finished = null, float maxSeconds = float.PositiveInfinity)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!s_HasQuit && (finished == null || !finished()))
            {
                if (clock.Elapsed.TotalSeconds >= maxSeconds)
                {
                    return false;
                }
                double frameStart = clock.Elapsed.TotalSeconds;
                RunFrame();
                if (s_HasQuit || (finished != null && finished()))
                {
                    break;
                }
                int rate = Application.targetFrameRate > 0 ? Application.targetFrameRate : DefaultFrameRate;
                double now = clock.Elapsed.TotalSeconds;
                double wait = Math.Min(1.0 / rate - (now - frameStart), Math.Min(MaxFrameSleep, maxSeconds - now));
                if (wait > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
                }
            }
            return true;
        }

        // Quits now: sends OnApplicationQuit (once) without waiting for a frame.
        public static void Shutdown()
        {
            s_QuitRequested = true;
            SendQuit();
        }

        // Drops the scene: every object is destroyed (== null), coroutines stop; the quit flag, frame
        // count, time, pressed keys, target frame rate and the loaded PlayerPrefs are reset.
        public static void Reset()
        {
            List<GameObject> objects;
            lock (s_Sync)
            {
                objects = new List<GameObject>(s_Objects);
                s_Objects.Clear();
                s_Behaviours.Clear();
                foreach (Coroutine coroutine in s_Coroutines)
                {
                    coroutine.m_Done = true;
                }
                s_Coroutines.Clear();
            }
            foreach (GameObject gameObject in objects)
            {
                gameObject.DestroyAll();
            }
            s_QuitRequested = false;
            s_HasQuit = false;
            s_FrameCount = 0;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reset();
            Application.Reset();
        }

        internal static void RequestQuit()
        {
            s_QuitRequested = true;
        }

        internal static void Register(GameObject gameObject)
        {
            lock (s_Sync)
            {
                s_Objects.Add(gameObject);
            }
        }

        internal static void Register(MonoBehaviour behaviour)
        {
            lock (s_Sync)
            {
                s_Behaviours.Add(behaviour);
            }
        }

        internal static Object FindObjectOfType(Type type)
        {
            List<GameObject> objects;
            lock (s_Sync)
            {
                s_Objects.RemoveAll(o => o.m_Destroyed);
                objects = new List<GameObject>(s_Objects);
            }
            foreach (GameObject gameObject in objects)
            {
                if (gameObject.m_Destroyed)
                {
                    continue;
                }
                if (type.IsInstanceOfType(gameObject))
                {
                    return gameObject;
                }
                Component component = gameObject.GetComponent(type);
                if (component != null)
                {
                    return component;
                }
            }
            return null;
        }

        // Calls the parameterless method of that name, of any access level, declared nearest to the
        // object's own class (Unity calls only that one). Returns what it returned.
        internal static object SendMessage(MonoBehaviour target, string name)
        {
            MethodInfo method = FindMessage(target.GetType(), name);
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException ?? e);
                return null;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new ArgumentNullException("routine");
            }
            if (!Object.IsAlive(owner))
            {
                Debug.LogError("Coroutine couldn't be started because the behaviour has been destroyed.");
                return null;
            }
            Coroutine coroutine = new Coroutine(owner, routine);
            lock (s_Sync)
            {
                s_Coroutines.Add(coroutine);
            }
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            lock (s_Sync)
            {
                foreach (Coroutine coroutine in s_Coroutines)
                {
                    if (ReferenceEquals(coroutine.m_Owner, owner))
                    {
                        coroutine.m_Done = true;
                    }
                }
            }
        }

        private static List<MonoBehaviour> LiveBehaviours()
        {
            lock (s_Sync)
            {
                s_Behaviours.RemoveAll(b => b.m_Destroyed);
                return new List<MonoBehaviour>(s_Behaviours);
            }
        }

        private static void SendToStarted(List<MonoBehaviour> behaviours, string message)
        {
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (Object.IsAlive(behaviour) && behaviour.enabled && behaviour.m_Started)
                {
                    SendMessage(behaviour, message);
                }
            }
        }

        private static void SendQuit()
        {
            lock (s_Sync)
            {
                if (s_HasQuit)
                {
                    return;
                }
                s_HasQuit = true;
            }
            foreach (MonoBehaviour behaviour in LiveBehaviours())
            {
                if (Object.IsAlive(behaviour))
                {
                    SendMessage(behaviour, "OnApplicationQuit");
                }
            }
        }

        private static MethodInfo FindMessage(Type type, string name)
        {
            lock (s_Messages)
            {
                Dictionary<string, MethodInfo> methods;
                if (!s_Messages.TryGetValue(type, out methods))
                {
                    methods = new Dictionary<string, MethodInfo>();
                    s_Messages[type] = methods;
                }
                MethodInfo method;
                if (!methods.TryGetValue(name, out method))
                {
                    BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                    for (Type t = type; t != null && t != typeof(MonoBehaviour) && method == null; t = t.BaseType)
                    {
                        method = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
                    }
                    methods[name] = method;
                }
                return method;
            }
        }

        private static void StepCoroutines()
        {
            List<Coroutine> coroutines;
            lock (s_Sync)
            {
                s_Coroutines.RemoveAll(c => c.m_Done);
                coroutines = new List<Coroutine>(s_Coroutines);
            }
            foreach (Coroutine coroutine in coroutines)
            {
                if (coroutine.m_Done || coroutine.m_Frame >= s_FrameCount)
                {
                    continue;
                }
                if (!Object.IsAlive(coroutine.m_Owner))
                {
                    coroutine.m_Done = true;
                    continue;
                }
                if (coroutine.m_Wait is WaitForSeconds && Time.time < coroutine.m_ResumeAt)
                {
                    continue;
                }
                Coroutine target = coroutine.m_Wait as Coroutine;
                if (target != null && !target.m_Done)
                {
                    continue;
                }
                // Any yielded value other than WaitForSeconds or an unfinished Coroutine, such as
                // null or WaitForEndOfFrame, resumes the coroutine on the next frame here. In
                // Unity, WaitForEndOfFrame resumes it at the end of the same frame and
                // WaitForFixedUpdate after the next FixedUpdate.
                Advance(coroutine);
            }
        }

        // Runs the coroutine to its next yield and records what it waits for.
        private static void Advance(Coroutine coroutine)
        {
            bool more;
            try
            {
                more = coroutine.m_Routine.MoveNext();
            }
            catch (Exception e)
            {
                coroutine.m_Done = true;
                Report(e);
                more = false;
            }
            if (coroutine.m_Done)
            {
                // Stopped while it ran (StopAllCoroutines, Reset).
                return;
            }
            if (!more)
            {
                Complete(coroutine);
                return;
            }
            object wait = coroutine.m_Routine.Current;
            coroutine.m_Wait = wait;
            coroutine.m_Frame = s_FrameCount;
            WaitForSeconds seconds = wait as WaitForSeconds;
            if (seconds != null)
            {
                coroutine.m_ResumeAt = Time.time + seconds.m_Seconds;
            }
            Coroutine target = wait as Coroutine;
            if (target != null && !target.m_Done)
            {
                lock (target.m_Waiters)
                {
                    target.m_Waiters.Add(coroutine);
                }
            }
        }

        // A coroutine that waited for this one goes on at once, as in Unity.
        private static void Complete(Coroutine coroutine)
        {
            coroutine.m_Done = true;
            List<Coroutine> waiters;
            lock (coroutine.m_Waiters)
            {
                waiters = new List<Coroutine>(coroutine.m_Waiters);
                coroutine.m_Waiters.Clear();
            }
            foreach (Coroutine waiter in waiters)
            {
                if (!waiter.m_Done && ReferenceEquals(waiter.m_Wait, coroutine) && Object.IsAlive(waiter.m_Owner))
                {
                    Advance(waiter);
                }
            }
        }

        private static void Report(Exception e)
        {
            if (RethrowExceptions)
            {
                ExceptionDispatchInfo.Capture(e).Throw();
            }
            Debug.LogException(e);
        }
    }
}
