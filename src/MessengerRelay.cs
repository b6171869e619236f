/*
 * Lets a component call Messenger.Broadcast with an event type string.
 */
using UnityEngine;

public class MessengerRelay : MonoBehaviour {

    public void Broadcast(string eventType)
    {
        Messenger.Broadcast(eventType);
    }
}
