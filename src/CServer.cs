/*
 * Base for MonoBehaviour servers that gives each one a list of observers and a changed flag, plus
 * the Init and IsReady pair that subclasses must implement. Adding a new observer sets the flag,
 * and each notify pass calls every observer with this server as the source and then clears the
 * flag.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public abstract class CServer : MonoBehaviour, IObservable
{
    protected List<IObserver> m_observers = new List<IObserver>();

    private bool m_hasChanged;

    public void addObserver(IObserver o)
    {
        if (!m_observers.Contains(o))
        {
            m_observers.Add(o);
            setChanged();
        }
    }

    public void clearChanged()
    {
        m_hasChanged = false;
    }

    public int countObservers()
    {
        return m_observers.Count;
    }

    public void deleteObserver(IObserver o)
    {
        m_observers.Remove(o);
    }

    public void deleteObservers()
    {
        m_observers.Clear();
    }

    public bool hasChanged()
    {
        return m_hasChanged;
    }

    public void notifyObservers()
    {
        // Observers are notified whether or not the changed flag is set; they must not add or
        // remove observers from inside notify, because changing the list during the foreach
        // throws.
        foreach (IObserver observer in m_observers)
        {
            observer.notify(this, null);
        }
        clearChanged();
    }

    public virtual void notifyObservers(System.Object arg)
    {
        foreach (IObserver observer in m_observers)
        {
            observer.notify(this, arg);
        }
        clearChanged();
    }

    public void setChanged()
    {
        m_hasChanged = true;
    }

    public abstract void Init();
    public abstract bool IsReady();

}
