// Stand-in for the Unity engine (UnityEngine.dll), a host that is not rebuilt: it runs, it does not draw.
// Object: the base of every engine object, with Unity's fake-null (a destroyed object equals null).
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        private string m_Name;
        internal volatile bool m_Destroyed;

        public string name
        {
            get
            {
                Component component = this as Component;
                if (component != null && component.m_GameObject != null)
                {
                    return component.m_GameObject.name;
                }
                return m_Name;
            }
            set
            {
                Component component = this as Component;
                if (component != null && component.m_GameObject != null)
                {
                    component.m_GameObject.name = value;
                }
                else
                {
                    m_Name = value;
                }
            }
        }

        internal static bool IsAlive(Object obj)
        {
            return !ReferenceEquals(obj, null) && !obj.m_Destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xAlive = IsAlive(x);
            bool yAlive = IsAlive(y);
            if (!xAlive || !yAlive)
            {
                // A destroyed object equals null, and two dead objects are equal only if one is null
                // or they are the same object.
                if (!xAlive && !yAlive)
                {
                    return ReferenceEquals(x, null) || ReferenceEquals(y, null) || ReferenceEquals(x, y);
                }
                return false;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object obj)
        {
            return IsAlive(obj);
        }

        public override bool Equals(object other)
        {
            if (other == null)
            {
                return this == null;
            }
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        /// <summary>
        /// Destruction happens at once and no OnDestroy is sent; Unity delays it until the end of
        /// the current frame and sends OnDestroy to the destroyed scripts.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (!IsAlive(obj))
            {
                return;
            }
            GameObject gameObject = obj as GameObject;
            if (gameObject != null)
            {
                gameObject.DestroyAll();
                return;
            }
            Component component = obj as Component;
            if (component != null)
            {
                if (component is Transform)
                {
                    Debug.LogError("Destroying the transform component is not allowed.");
                    return;
                }
                if (component.m_GameObject != null)
                {
                    component.m_GameObject.RemoveComponent(component);
                }
            }
            obj.m_Destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // There is a single scene that is never unloaded.
        }

        public static Object FindObjectOfType(Type type)
        {
            return PlayerLoop.FindObjectOfType(type);
        }
    }
}
