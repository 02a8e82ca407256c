// Stand-in of the game's analytics service: events are written to the log, nothing is sent.
using UnityEngine;

/// <summary>
/// Game analytics: events are written to the log.
/// </summary>
public static class Analytics
{
    public static void Event(string category, string action, string label)
    {
        Debug.Log("Analytics event: " + category + " / " + action + " / " + label);
    }

    public static void CustomEvent(string name)
    {
        Debug.Log("Analytics event: " + name);
    }
}
