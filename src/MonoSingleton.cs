/*
 * Gives each MonoBehaviour subtype T one shared instance. Instance first searches the scene, then
 * creates a GameObject carrying T. Awake stores and initializes the first component to wake while
 * none is stored, and OnApplicationQuit clears the reference.
 */
using UnityEngine;

public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    private static T m_Instance;

    protected MonoSingleton()
    {

    }

    public static T Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = (T)FindObjectOfType(typeof(T));
                if (m_Instance == null)
                {
                    Debug.LogWarning("No instance of " + typeof(T) + ", a temporary one is created.");
                    m_Instance = new GameObject("_" + typeof(T), typeof(T)).GetComponent<T>();
                    if (m_Instance == null)
                    {
                        Debug.LogError("Problem during the creation of " + typeof(T));
                    }
                }
            }
            return m_Instance;
        }
    }

    private void Awake()
    {
        // When Instance creates the object, adding the component runs Awake at once, so Init runs
        // there; a later component finds the field set and skips Init.
        if (m_Instance == null)
        {
            m_Instance = this as T;
            m_Instance.Init();
        }
    }

    public virtual void Init() { }

    void OnApplicationQuit()
    {
        m_Instance = null;
    }

}
