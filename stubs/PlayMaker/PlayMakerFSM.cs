// Stand-in for PlayMaker's state machine component (PlayMakerFSM): SendEvent records the event.
using System.Collections.Generic;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    [System.NonSerialized] public readonly List<string> sentEvents = new List<string>();

    public string LastEvent { get { return sentEvents.Count == 0 ? null : sentEvents[sentEvents.Count - 1]; } }

    public void SendEvent(string eventName)
    {
        sentEvents.Add(eventName);
        Debug.Log("PlayMakerFSM " + name + ": " + eventName);
    }
}
