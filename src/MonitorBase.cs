/*
 * Base for components that subscribe their GameObject to named world events through WorldHost.cs,
 * recording each name so OnDestroy can unsubscribe every recorded name.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonitorBase : MonoBehaviour {
    List<string> monitorEvents = new List<string>();
    public void MonitorEvent(string eventName)
    {
        monitorEvents.Add(eventName);
        // The name is recorded even when no host exists yet, so it is still unsubscribed on
        // destroy if a host exists then.
        if (WorldHost.cs != null)
        {
            WorldHost.cs.MonitorEvent(eventName, gameObject);
        }
    }

    public void CancelMonitorEvent(string eventName)
    {
        if (WorldHost.cs != null)
        {
            WorldHost.cs.UnMonitorEvent(eventName, gameObject);
        }
        monitorEvents.Remove(eventName);
    }

    public virtual void OnDestroy()
    {
        if (WorldHost.cs != null)
        {
            foreach (string one in monitorEvents)
            {
                WorldHost.cs.UnMonitorEvent(one, gameObject);
            }
        }
    }
}
