using System.Collections.Generic;
using UnityEngine.Events;

// kind of like a Action's BalancingRequirement this one stores the production_time and costs of an action
// this class is dynamically filled by the balancing service's JSON
[System.Serializable]
public class BalancingAction
{
	/// <summary>
	/// Read from the balancing JSON, so the field names must match its keys.
	/// </summary>
	public int time; // production duration in seconds
	
	// categoried costs for the production of the Action
    //"GET" / "HAVE" / "USE" / "PRODUCE"
    public Dictionary<string, List<BalancingRequirement>> req;
}
