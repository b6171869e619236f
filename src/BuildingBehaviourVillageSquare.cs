/*
 * On init, turns off the square's NavMeshObstacle and flattens its box collider to height 0.5
 * centred at 0.3, keeping x and z.
 */
using UnityEngine;
using UnityEngine.AI;

public class BuildingBehaviourVillageSquare : BuildingBehaviour {
	public override void OnInit(BuildingController b) {
		base.OnInit(b);
		building.GetComponent<NavMeshObstacle>().enabled = false;

		BoxCollider collider = building.GetComponent<BoxCollider>();
		collider.size = new Vector3(collider.size.x, 0.5f, collider.size.z);
		collider.center = new Vector3(collider.center.x, 0.3f, collider.center.z);
	}
}
