using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Sends the game's analytics events. No analytics service is linked here, so each event goes to
/// the log.
/// </summary>
public static class AnalyticsHelper
{
    public static void AddEvent(string eventName)
    {
        AddEvent(eventName, (Dictionary<string, object>)null);
    }

    public static void AddEvent(string eventName, string key, object value)
    {
        AddEvent(eventName, key == null ? null : new Dictionary<string, object> { { key, value } });
    }

    public static void AddEvent(string eventName, Dictionary<string, object> parameters)
    {
        string text = parameters == null || parameters.Count == 0
            ? string.Empty
            : " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
        Debug.Log("Analytics: " + eventName + text);
    }
}
