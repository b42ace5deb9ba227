// Stand-in for NGUI's EventDelegate: a callback, or a method of a MonoBehaviour called by name.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    Callback mCallback;
    MonoBehaviour mTarget;
    string mMethodName;

    public EventDelegate(Callback call) { mCallback = call; }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
    }

    public void Execute()
    {
        if (mCallback != null)
        {
            // A callback whose behaviour was destroyed does not run.
            if (mCallback.Target is UnityEngine.Object o && o == null) return;
            mCallback();
            return;
        }
        if (mTarget == null) return;
        // Public or private, declared on the target's class or a base class; no arguments.
        for (Type t = mTarget.GetType(); t != null; t = t.BaseType)
        {
            MethodInfo m = t.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            if (m != null)
            {
                m.Invoke(mTarget, BindingFlags.DoNotWrapExceptions, null, null, null);
                return;
            }
        }
    }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        for (int i = 0; i < list.Count; i++)
        {
            EventDelegate del = list[i];
            if (del != null) del.Execute();
        }
    }
}
