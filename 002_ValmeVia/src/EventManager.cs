/*
 * Lazily created global event hub that maps a type string to one multicast listener delegate.
 * addEventListener combines a handler into the entry, removeEventListener takes it out and drops
 * the key once no handlers remain, and dispatchEvent invokes the entry synchronously. EventBasic
 * and EventData are separate name-plus-payload holders that the hub itself does not use.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EventManager
{
    public static EventManager S
    {
        get
        {
            if (_instance == null)
            {
                _instance = new EventManager();
            }
            return _instance;
        }
    }

    private static EventManager _instance = null;
    Dictionary<string, System.Action<string, object>> _dispatcher;

    public EventManager()
    {
        _dispatcher = new Dictionary<string, System.Action<string, object>>();
    }

    public bool hasEventListener(string type)
    {
        return _dispatcher.ContainsKey(type);
    }

    public void addEventListener(string type, System.Action<string, object> cusFunc)
    {
        if (hasEventListener(type))
        {
            // Delegates are immutable, so the combined delegate must be written back, and adding
            // the same handler twice makes it run twice per dispatch.
            Action<string, object> exitFunc = _dispatcher[type];
            exitFunc += cusFunc;
            _dispatcher.Remove(type);
            _dispatcher.Add(type, exitFunc);
        }
        else
        {
            _dispatcher.Add(type, cusFunc);
        }
    }

    public void removeEventListener(string type, System.Action<string, object> cusFunc)
    {
        if (hasEventListener(type))
        {
            Action<string, object> exitFunc = _dispatcher[type];
            exitFunc -= cusFunc;
            _dispatcher.Remove(type);
            // An empty result is null, and leaving the key out keeps hasEventListener false once
            // the last handler is gone.
            if(exitFunc!=null)
            _dispatcher.Add(type, exitFunc);
        }
    }


    public void removeAll()
    {
        _dispatcher.Clear();
    }


    /// <summary>
    /// Looks up listeners by type but passes cusType as their first argument, so the fire effect's
    /// ("crit", null, bs) gives handlers null and bs.
    /// </summary>
    public void dispatchEvent(string type, string cusType, object cusObj = null)
    {
        if (hasEventListener(type))
        {
            Action<string, object> exitFunc = _dispatcher[type];
            if (exitFunc != null)
                exitFunc(cusType, cusObj);
        }
    }
    /// <summary>
    /// 默认调用
    /// </summary>
    /// <param name="cusType"></param>
    /// <param name="cusObj"></param>
    public void dispatchEvent(string cusType, object cusObj = null)
    {
        if (hasEventListener(cusType))
        {
            Action<string, object> exitFunc = _dispatcher[cusType];
            if (exitFunc != null)
                exitFunc(cusType, cusObj);
        }
    }


}

public class EventBasic
{
	public string eventname;
	public EventBasic()
	{
		
	}
}

public class EventData :EventBasic{
	public object data;
	public EventData(string event_name,object o = null)
	{
		eventname= event_name;
		data = o;
	}
}
