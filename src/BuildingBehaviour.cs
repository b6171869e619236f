/*
 * Base for building-specific behaviour: OnInit stores the owning controller, and the other hooks
 * are empty until a subclass overrides them.
 */
using UnityEngine;

public class BuildingBehaviour : MonoBehaviour 
{
	public BuildingController building;

	#region Virtual
	public virtual void OnInit(BuildingController b)
	{
		building = b;
	}
	public virtual void OnInitLoaded()
	{
	}
	public virtual void OnInitBuilt()
	{
	}
	public virtual void OnClaim()
	{
	}
	#endregion
}
