/*
 * Base push registration hook whose Register does nothing; platform subclasses override it.
 */
using UnityEngine;
using UnityEngine.Events;

public class PushNotificationController : MonoBehaviour
{
	public virtual void Register(UnityAction<string> callback)
	{

	}
}
