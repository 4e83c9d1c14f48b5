/*
 * Static registry that maps a type to the one server object currently registered for it, and tells
 * observers of that type when a server becomes available or goes away. A server registers with
 * AddServer, which replaces any earlier entry and notifies with ready set to true; RemoveServer
 * notifies with false. An observer added after its server is already registered is notified at
 * once, so it gets the server whichever of the two calls comes first.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public static class MetaServer
{
    /// <summary>
    /// While true, AddServer and RemoveServer reject a reference that is neither of the given type
    /// nor of a subtype of it.
    /// </summary>
    private static bool SecureMode = true;

    //Diccionario para asociar 
    private static Dictionary<System.Type, List<IMetaObserver>> m_ObserverDictionary = new Dictionary<System.Type, List<IMetaObserver>>();

    //Diccionario de Referencias
    private static Dictionary<System.Type, System.Object> m_ServerDictionary = new Dictionary<System.Type, System.Object>();

    public static void AddMetaObserver(System.Type type, IMetaObserver observer)
    {
        //Hay que notificar primero
        System.Object reference;
        if (m_ServerDictionary.TryGetValue(type, out reference))
        {
            observer.metaNotify(type, true, reference);
        }

        //Y luego registrar el observer
        List<IMetaObserver> observers;
        if (m_ObserverDictionary.TryGetValue(type, out observers))
        {
            if (observers == null)
            {
                observers = new List<IMetaObserver>();
            }

            // The same observer is kept once per type, so repeated calls only repeat the immediate
            // notification.
            if (!observers.Contains(observer))
            {
                observers.Add(observer);
            }
        }
        else
        {
            observers = new List<IMetaObserver>();
            observers.Add(observer);
            m_ObserverDictionary.Add(type, observers);
        }
    }

    public static void RemoveMetaObserver(System.Type type, IMetaObserver observer)
    {
        List<IMetaObserver> observers;
        if (m_ObserverDictionary.TryGetValue(type, out observers))
        {

            if (observers != null && observers.Count != 0 && observers.Contains(observer) == true)
            {
                observers.Remove(observer);
            }
        }
    }

    public static void AddServer(System.Type type, System.Object reference)
    {
        //El type del reference tien que corresponderse con el type del server
        if (SecureMode)
        {
            System.Type secType = reference.GetType();
            if (type != secType)
            {
                // For example, a LocalizationServer passed with typeof(CLocalizationServer) is
                // accepted because the base type is assignable from it.
                if (!type.IsAssignableFrom(secType))
                {
                    throw new ArgumentException("La solicitud de AddServer no proviene de un objeto del tipo asociado");
                }
            }
        }

        // A second AddServer for the same type replaces the earlier reference without telling
        // observers it was removed; they only get the new ready notification.
        if (m_ServerDictionary.ContainsKey(type))
        {
            m_ServerDictionary.Remove(type);
        }

        m_ServerDictionary.Add(type, reference);

        metaNotify(type, true, reference);
    }

    public static void RemoveServer(System.Type type, System.Object reference)
    {
        if (SecureMode)
        {
            System.Type secType = reference.GetType();
            if (type != secType)
            {
                if (!type.IsAssignableFrom(secType))
                {
                    throw new ArgumentException("La solicitud de RemoveServer no proviene de un objeto del tipo asociado");
                }
            }
        }

        System.Object currentReference;
        // Only the currently registered reference is removed, and only then are observers told it
        // is no longer ready.
        if (m_ServerDictionary.ContainsKey(type) && m_ServerDictionary.TryGetValue(type, out currentReference) && currentReference == reference)
        {
            m_ServerDictionary.Remove(type);
            metaNotify(type, false);
        }
    }

    public static void CleanObservers()
    {
        foreach (var type in m_ObserverDictionary.Keys)
        {
            List<IMetaObserver> observers;
            List<int> erroneousIndices = new List<int>();
            if (m_ObserverDictionary.TryGetValue(type, out observers) && observers != null && observers.Count > 0)
            {
                // Positions of null entries are collected first, since removing while scanning
                // forward would skip elements.
                for (int i = 0; i < observers.Count; i++)
                {
                    if (observers[i] == null)
                    {
                        erroneousIndices.Add(i);
                    }
                }

                // Indices were collected in ascending order, so each one is shifted down by the
                // entries already removed before it.
                for (int i = 0; i < erroneousIndices.Count; i++)
                {
                    // With nulls at 1 and 3, this removes index 1 and then index 3 - 1 = 2.
                    observers.RemoveAt(erroneousIndices[i] - i);
                }
            }
        }
    }
    public static void CleanServers()
    {
        List<System.Type> badType = new List<System.Type>();
        // Types are gathered first and removed in a second loop because the dictionary cannot
        // change while its keys are being enumerated.
        foreach (var type in m_ServerDictionary.Keys)
        {
            System.Object server;
            if (m_ServerDictionary.TryGetValue(type, out server))
            {
                if (server == null)
                {
                    badType.Add(type);
                }
            }
            else
            {
                badType.Add(type);
            }
        }

        foreach (var type in badType)
        {
            RemoveServer(type, null); //borrado incondicional
        }

    }

    public static void DebugServers()
    {
        foreach (var type in m_ServerDictionary.Keys)
        {
            System.Object reference;
            m_ServerDictionary.TryGetValue(type, out reference);
        }
    }

    private static void metaNotify(System.Type type, bool ready, System.Object reference = null)
    {
        List<IMetaObserver> observers;
        if (m_ObserverDictionary.TryGetValue(type, out observers) && observers != null && observers.Count != 0)
        {
            foreach (var observer in observers)
            {
                // Null observers are skipped, so entries not yet removed by CleanObservers are
                // passed over.
                if (observer != null)
                {
                    observer.metaNotify(type, ready, reference);
                }
            }
        }
    }
}
