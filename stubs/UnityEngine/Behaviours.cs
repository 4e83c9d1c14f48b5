// Stand-in for the Unity engine (UnityEngine.dll), a host that is not rebuilt: it runs, it does not draw.
// GameObject and its components, and the few asset types the scripts use.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        private readonly List<Component> m_Components = new List<Component>();
        private readonly Transform m_Transform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            PlayerLoop.Register(this);
            m_Transform = (Transform)AddComponent(typeof(Transform));
            foreach (Type type in components ?? new Type[0])
            {
                if (m_Destroyed)
                {
                    break;
                }
                AddComponent(type);
            }
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                throw new ArgumentException("AddComponent: " + componentType + " is not a concrete Component type.");
            }
            if (m_Destroyed)
            {
                return null;
            }
            Component component;
            GameObject previous = Component.s_Owner;
            Component.s_Owner = this;
            try
            {
                component = (Component)Activator.CreateInstance(componentType, true);
            }
            finally
            {
                Component.s_Owner = previous;
            }
            component.m_GameObject = this;
            lock (m_Components)
            {
                m_Components.Add(component);
            }
            // Only Awake is sent here; Unity also sends OnEnable right after Awake to an enabled
            // behaviour, and this stub never sends OnEnable or OnDisable.
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null)
            {
                PlayerLoop.Register(behaviour);
                // Unity sends Awake while AddComponent runs.
                PlayerLoop.SendMessage(behaviour, "Awake");
            }
            return component;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in Components())
            {
                if (type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in Components())
            {
                if (component is T)
                {
                    return (T)(object)component;
                }
            }
            return default(T);
        }

        internal List<Component> Components()
        {
            List<Component> live = new List<Component>();
            lock (m_Components)
            {
                foreach (Component component in m_Components)
                {
                    if (!component.m_Destroyed)
                    {
                        live.Add(component);
                    }
                }
            }
            return live;
        }

        internal void RemoveComponent(Component component)
        {
            lock (m_Components)
            {
                m_Components.Remove(component);
            }
        }

        internal void DestroyAll()
        {
            foreach (Component component in Components())
            {
                component.m_Destroyed = true;
            }
            lock (m_Components)
            {
                m_Components.Clear();
            }
            m_Destroyed = true;
        }
    }

    public class Component : Object
    {
        [ThreadStatic]
        internal static GameObject s_Owner;
        internal GameObject m_GameObject;

        public Component()
        {
            // Set before the subclass constructor body runs, as Unity does.
            m_GameObject = s_Owner;
        }

        public GameObject gameObject
        {
            get { return m_GameObject; }
        }

        public Transform transform
        {
            get { return m_GameObject != null ? m_GameObject.transform : null; }
        }

        public T GetComponent<T>()
        {
            return m_GameObject != null ? m_GameObject.GetComponent<T>() : default(T);
        }
    }

    public class Transform : Component
    {
        /// <summary>
        /// Only a position is kept: this Transform has no parent, rotation or scale, which Unity's
        /// Transform has.
        /// </summary>
        public Vector3 position { get; set; }
    }

    public class Behaviour : Component
    {
        private volatile bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            // Setting the flag only changes which messages the frame loop sends to the behaviour;
            // Unity also sends OnEnable or OnDisable when the value changes.
            set { m_Enabled = value; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return PlayerLoop.StartCoroutine(this, routine);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            object routine = PlayerLoop.SendMessage(this, methodName);
            if (!(routine is IEnumerator))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return PlayerLoop.StartCoroutine(this, (IEnumerator)routine);
        }

        public void StopAllCoroutines()
        {
            PlayerLoop.StopCoroutines(this);
        }
    }

    public class GUIText : Behaviour
    {
        private volatile string m_Text = "";

        public string text
        {
            get { return m_Text; }
            set { m_Text = value; }
        }
    }

    public class GUITexture : Behaviour
    {
    }

    public class Material : Object
    {
    }

    public class TextAsset : Object
    {
        private readonly string m_Text;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            m_Text = text ?? "";
        }

        public string text
        {
            get { return m_Text; }
        }

        public override string ToString()
        {
            return m_Text;
        }
    }

    public class Texture2D : Object
    {
        private Color[] m_Pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            m_Pixels = new Color[width * height];
        }

        public int width { get; private set; }

        public int height { get; private set; }

        public void SetPixels(Color[] colors)
        {
            m_Pixels = (Color[])colors.Clone();
        }

        /// <summary>
        /// Does nothing here; in Unity, Apply uploads the pixels set by SetPixels to the texture's
        /// copy on the GPU.
        /// </summary>
        public void Apply()
        {
        }
    }
}
