/*
 * Spawns a random number of flowers on free walkable tiles and returns them to play after they are
 * picked. The first SpawnFlowers call creates them, and later calls restart every flower's respawn
 * timer instead. Respawns run as coroutines on this component, so StopAllCoroutines cancels
 * pending ones.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;

public class FlowerManager : MonoBehaviour
{
	bool init = false;

	public List<FlowerController> flowers = new List<FlowerController>();

	public void Awake()
	{
		GameMaster.Instance.FlowerManager = this;
	}

	public void SpawnFlowers()
	{
		if (!init)
		{
			var minAmount = (int)GameMaster.Instance.Balancing.global["flower_count"].min;
			var maxAmount = (int)GameMaster.Instance.Balancing.global["flower_count"].max;
			// The integer Random.Range excludes its maximum, so min 3 and max 6 give 3, 4 or 5
			// flowers.
			var flowerCount = Random.Range(minAmount, maxAmount);

			for (int i = 0; i < flowerCount; i++)
			{
				var flowerPrefab = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<GameObject>("pref_Flowers_01");
				var go = Instantiate(flowerPrefab);
				go.transform.position = GetFlowerPosition();

				flowers.Add(go.GetComponent<FlowerController>());
			}

			init = true;
		}
		else
		{
			ResetAll();
		}
	}

	public Vector3 GetFlowerPosition()
	{
		var spawnCell = GameMaster.Instance.Grid.GetRandomWalkableTile();

		if (spawnCell != null)
		{
			return spawnCell.Position3D();
		}
		else
		{
			Debug.LogWarning("No valid spawn position for flower found");
			return Vector3.zero;
		}
	}

	public void RespawnFlower(FlowerController flower, bool instant = false)
	{
		StartCoroutine(RespawnFlowerCo(flower, instant));
	}

	IEnumerator RespawnFlowerCo(FlowerController flower, bool instant)
	{
		var minAmount = (int)GameMaster.Instance.Balancing.global["flower_respawn_time"].min;
		var maxAmount = (int)GameMaster.Instance.Balancing.global["flower_respawn_time"].max;
		// Whole seconds, with the same exclusive maximum.
		var respawnTime = Random.Range(minAmount, maxAmount);

		if (instant)
		{
			// Even an instant respawn waits one frame.
			yield return null;
		}
		else
		{
			yield return new WaitForSeconds(respawnTime);
		}

		// Each respawn picks a fresh random tile, or the origin if none is free.
		flower.transform.position = GetFlowerPosition();
		flower.gameObject.SetActive(true);
	}

	void ResetAll()
	{
		StopAllCoroutines();

		// Every flower, visible or not, is moved again after a new delay.
		foreach (var flower in flowers)
		{
			RespawnFlower(flower);
		}
	}
}
