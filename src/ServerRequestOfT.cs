/*
 * Typed request whose own positiveAction, hiding the base one, receives the reply data
 * deserialized as T.
 */
using UnityEngine;
using UnityEngine.Events;

public class ServerRequest<T> : ServerRequest
{
    public UnityAction<T> positiveAction;

    public ServerRequest(string url) : base(url)
    {
    }

    public override void Send()
    {
        GameMaster.Instance.ServerController.SendRequest(this);
    }
}
