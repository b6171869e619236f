/*
 * Runs callbacks at given UTC moments, measured on the server's clock. AddTimer groups all actions
 * for the same DateTime into one UnityEvent. A coroutine started in Start polls every
 * m_UpdateIntervall seconds, invokes each due event and then removes it with ClearTimeStamp, so
 * each timestamp fires once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;


public class TimeManager : MonoBehaviour
{
	/// <summary>
	/// Keyed by exact DateTime, so only identical timestamps share one event.
	/// </summary>
	private Dictionary<System.DateTime,UnityEvent> m_Timer = new Dictionary<System.DateTime, UnityEvent>();
	public float m_UpdateIntervall = 1f;
	
	public void AddTimer(System.DateTime timeStamp, UnityAction action)
	{
		if (!m_Timer.ContainsKey(timeStamp))
		{
			m_Timer.Add(timeStamp,new UnityEvent());		
		}
		m_Timer[timeStamp].AddListener(action);
	}
	
	public void RemoveTimer(UnityAction action)
	{
		// Detaches the action from every timestamp but leaves the entries, even empty ones, in
		// place.
		foreach (var v in m_Timer)
		{
			v.Value.RemoveListener(action);
		}
	}
	
	private void Start()
	{
		StartCoroutine(CheckTimer());
	}
	
	private IEnumerator CheckTimer()
	{
		while (true)
		{
			// A copy of the keys is needed because ClearTimeStamp removes entries from m_Timer
			// inside the loop. Changing a Dictionary while enumerating it throws.
			List<System.DateTime> keys = new List<System.DateTime>(m_Timer.Keys);
			foreach(System.DateTime time in keys)
			{
				// Server time is the UTC clock minus TimeHelper.serverClientTimeDiff, so callbacks
				// follow the server's clock rather than the device's.
				var now = System.DateTime.UtcNow- TimeHelper.serverClientTimeDiff;
				if (time <= now)
				{
					m_Timer[time].Invoke();
					ClearTimeStamp(time);
				}
				
			}
			// With the default of 1 second, a callback may fire up to about one interval after its
			// time.
			yield return new WaitForSeconds(m_UpdateIntervall);
		}
	}

	public void ClearTimeStamp(System.DateTime timeStamp)
	{
		if (m_Timer.ContainsKey(timeStamp))
		{
			m_Timer[timeStamp].RemoveAllListeners();
			m_Timer.Remove(timeStamp);
		}
	}
}
