// Stand-in for PlayMaker (HutongGames.PlayMaker), a host that is not rebuilt: it runs, it does not draw.
// The FSM runtime: states, their actions, transitions by event name, and the PlayMakerFSM behaviour
// that runs an Fsm in the player loop. Events are queued and applied on the main loop.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public class FsmEvent
    {
        private static readonly Dictionary<string, FsmEvent> s_Events = new Dictionary<string, FsmEvent>();

        public static readonly FsmEvent FINISHED = GetFsmEvent("FINISHED");

        public FsmEvent(string name)
        {
            Name = name;
        }

        public static FsmEvent Finished
        {
            get { return FINISHED; }
        }

        public string Name { get; private set; }

        // The shared event of that name.
        public static FsmEvent GetFsmEvent(string name)
        {
            lock (s_Events)
            {
                FsmEvent fsmEvent;
                if (!s_Events.TryGetValue(name, out fsmEvent))
                {
                    fsmEvent = new FsmEvent(name);
                    s_Events[name] = fsmEvent;
                }
                return fsmEvent;
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public abstract class FsmStateAction
    {
        private volatile bool m_Finished;

        public Fsm Fsm { get; set; }

        // The GameObject of the PlayMakerFSM that runs the FSM.
        public GameObject Owner { get; set; }

        public bool Finished
        {
            get { return m_Finished; }
            internal set { m_Finished = value; }
        }

        public virtual void OnEnter()
        {
        }

        public void Finish()
        {
            m_Finished = true;
        }

        // Runs on the PlayMakerFSM that owns the FSM.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (Fsm == null || ReferenceEquals(Fsm.Owner, null))
            {
                throw new InvalidOperationException(GetType().Name + ".StartCoroutine: the FSM is not run by a PlayMakerFSM.");
            }
            return Fsm.Owner.StartCoroutine(routine);
        }
    }

    public class FsmState
    {
        internal FsmState(Fsm fsm, string name)
        {
            Fsm = fsm;
            Name = name;
            Actions = new List<FsmStateAction>();
            Transitions = new Dictionary<string, string>();
        }

        public Fsm Fsm { get; private set; }

        public string Name { get; private set; }

        // Entered in this order.
        public List<FsmStateAction> Actions { get; private set; }

        // Event name -> name of the state it leads to.
        public Dictionary<string, string> Transitions { get; private set; }

        public FsmState AddTransition(string eventName, string toState)
        {
            Transitions[eventName] = toState;
            return this;
        }

        public FsmState AddTransition(FsmEvent fsmEvent, string toState)
        {
            return AddTransition(fsmEvent.Name, toState);
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class Fsm
    {
        // Transitions taken in one Update at most, so states that finish at once cannot hang a frame.
        public static int MaxTransitionsPerUpdate = 1000;

        private readonly object m_Sync = new object();
        private readonly List<FsmState> m_States = new List<FsmState>();
        private readonly Queue<KeyValuePair<string, int>> m_Queue = new Queue<KeyValuePair<string, int>>();
        private FsmState m_Active;
        private int m_Entry;
        private bool m_FinishedSent;
        private volatile bool m_Finished;

        public Fsm() : this("FSM")
        {
        }

        public Fsm(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        // Name of the state Start enters; the first state added when null.
        public string StartState { get; set; }

        // The behaviour that runs the FSM (set by PlayMakerFSM).
        public MonoBehaviour Owner { get; set; }

        public GameObject GameObject
        {
            get { return ReferenceEquals(Owner, null) ? null : Owner.gameObject; }
        }

        public IList<FsmState> States
        {
            get { return m_States.AsReadOnly(); }
        }

        public FsmState ActiveState
        {
            get
            {
                lock (m_Sync)
                {
                    return m_Active;
                }
            }
        }

        public string ActiveStateName
        {
            get
            {
                FsmState state = ActiveState;
                return state == null ? null : state.Name;
            }
        }

        public bool Started { get; private set; }

        // True while nothing in the FSM can move it: every action of the active state has finished,
        // no event is queued, and the state has no FINISHED transition (a final state, or one that
        // waits for an event from outside).
        public bool Finished
        {
            get { return m_Finished; }
        }

        // Raised on the main loop each time a state is entered, before its actions.
        public event Action<FsmState> StateEntered;

        public FsmState AddState(string name, params FsmStateAction[] actions)
        {
            if (GetState(name) != null)
            {
                throw new ArgumentException("FSM " + Name + " already has a state " + name + ".");
            }
            FsmState state = new FsmState(this, name);
            state.Actions.AddRange(actions ?? new FsmStateAction[0]);
            m_States.Add(state);
            return state;
        }

        public FsmState GetState(string name)
        {
            return m_States.Find(s => s.Name == name);
        }

        // Enters the start state. Called by PlayMakerFSM.Start.
        public void Start()
        {
            if (Started)
            {
                return;
            }
            Started = true;
            FsmState state = StartState != null ? GetState(StartState) : (m_States.Count > 0 ? m_States[0] : null);
            if (state == null)
            {
                Debug.LogError("FSM " + Name + ": no start state " + StartState + ".");
                m_Finished = true;
                return;
            }
            Enter(state);
        }

        // May be called from any thread. The event is applied on the main loop (Update), and only if
        // the state that was active when it was sent is still active then.
        public void Event(FsmEvent fsmEvent)
        {
            if (fsmEvent != null)
            {
                Event(fsmEvent.Name);
            }
        }

        public void Event(string eventName)
        {
            if (string.IsNullOrEmpty(eventName))
            {
                return;
            }
            lock (m_Sync)
            {
                if (m_Active != null)
                {
                    m_Queue.Enqueue(new KeyValuePair<string, int>(eventName, m_Entry));
                }
            }
        }

        // Applies queued events, then sends FINISHED when every action of the active state has
        // finished. Called each frame by PlayMakerFSM.Update, on the main loop.
        public void Update()
        {
            if (!Started)
            {
                return;
            }
            int transitions = 0;
            while (transitions < MaxTransitionsPerUpdate)
            {
                string next = null;
                lock (m_Sync)
                {
                    if (m_Active == null)
                    {
                        return;
                    }
                    if (m_Queue.Count > 0)
                    {
                        KeyValuePair<string, int> queued = m_Queue.Dequeue();
                        // An event sent from an earlier state, or without a transition here, is dropped.
                        if (queued.Value != m_Entry || !m_Active.Transitions.TryGetValue(queued.Key, out next))
                        {
                            continue;
                        }
                    }
                    else if (!m_FinishedSent && AllFinished(m_Active))
                    {
                        m_FinishedSent = true;
                        if (!m_Active.Transitions.TryGetValue(FsmEvent.FINISHED.Name, out next))
                        {
                            m_Finished = true;
                            return;
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                FsmState state = GetState(next);
                if (state == null)
                {
                    Debug.LogError("FSM " + Name + ": state " + ActiveStateName + " leads to a missing state " + next + ".");
                    m_Finished = true;
                    return;
                }
                Enter(state);
                transitions++;
            }
        }

        private static bool AllFinished(FsmState state)
        {
            foreach (FsmStateAction action in state.Actions)
            {
                if (!action.Finished)
                {
                    return false;
                }
            }
            return true;
        }

        private void Enter(FsmState state)
        {
            lock (m_Sync)
            {
                m_Active = state;
                m_Entry++;
                m_FinishedSent = false;
                m_Finished = false;
            }
            FsmStateAction[] actions = state.Actions.ToArray();
            foreach (FsmStateAction action in actions)
            {
                action.Fsm = this;
                action.Owner = GameObject;
                action.Finished = false;
            }
            Action<FsmState> entered = StateEntered;
            if (entered != null)
            {
                entered(state);
            }
            foreach (FsmStateAction action in actions)
            {
                try
                {
                    action.OnEnter();
                }
                catch (Exception e)
                {
                    if (PlayerLoop.RethrowExceptions)
                    {
                        throw;
                    }
                    Debug.LogError("FSM " + Name + ", state " + state.Name + ": " + action.GetType().Name + ".OnEnter: " + e);
                }
            }
        }
    }

    public class PlayMakerFSM : MonoBehaviour
    {
        private Fsm m_Fsm;

        public PlayMakerFSM()
        {
            Fsm = new Fsm();
        }

        // Build the FSM (or set another one) before the behaviour's first frame.
        public Fsm Fsm
        {
            get { return m_Fsm; }
            set
            {
                m_Fsm = value;
                if (value != null)
                {
                    value.Owner = this;
                }
            }
        }

        private void Start()
        {
            if (m_Fsm != null)
            {
                m_Fsm.Owner = this;
                m_Fsm.Start();
            }
        }

        private void Update()
        {
            if (m_Fsm != null)
            {
                m_Fsm.Update();
            }
        }
    }
}
