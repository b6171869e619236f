/*
 * Lets the player pick up a flower by tapping it. If the inventory has room, the flower hides at
 * once and a collect request goes to the server, while the pick-up event and effect fire without
 * waiting. On success the goods are added and FlowerManager schedules a respawn; on failure the
 * flower reappears.
 */
using UnityEngine;

public class FlowerController : MonoBehaviour
{
	public ColliderHolddownHandler HoldDownHandler { get; private set; }

	private void Awake()
	{
		HoldDownHandler = GetComponent<ColliderHolddownHandler>();
		if (HoldDownHandler != null)
		{
			HoldDownHandler.NormalPress += Tapped;
			HoldDownHandler.DragThresholdReached += HoldDownHandler.ForceUnpress;
		}
		else
		{
			Debug.LogError("No HolddownHandler found for " + gameObject.name);
		}
	}

	void Tapped()
	{
		Collect();
	}

	void Collect()
	{
		// Free slots are capacity minus stored count: capacity 20 with 20 stored leaves 0 and
		// shows the full-storage dialog.
		int freeInventorySpace = GameMaster.Instance.Inventory["capacity"] - GameMaster.Instance.Inventory.StorageCount;
		if (freeInventorySpace > 0)
		{
			// Hidden before the reply arrives; negativeAction below undoes this.
			gameObject.SetActive(false);

			string flowerAssetID = "flower";

			var form = new WWWForm();
			form.AddField("asset_id", flowerAssetID);

			ServerRequest serverRequest = new ServerRequest("gamestate/collect_flowers");
			serverRequest.form = form;
			serverRequest.positiveAction = () =>
			{
				GameMaster.Instance.Inventory.Add(flowerAssetID, 1);
				GameMaster.Instance.FlowerManager.RespawnFlower(this);
			};
			serverRequest.negativeAction = (a) =>
			{
				gameObject.SetActive(true);
			};
			serverRequest.Send();

			Messenger.Broadcast("pickUp", flowerAssetID);

			SpawnFX(flowerAssetID);
		}
		else
		{
			GameMaster.Instance.Inventory.ShowStorageFullDialog();
		}
	}

	private void SpawnFX(string assetID)
	{
		var FX = Instantiate(GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<GameObject>("pref_fx_flowers_pickup"), transform.position, Quaternion.identity);

        var text = FX.GetComponentInChildren<TMPro.TextMeshPro>();

		if (!string.IsNullOrEmpty(assetID))
		{
            // The label reads "+1 " followed by the localised goods name.
            text.text = "+1 " + GameMaster.Instance.LocaManager.GetLocalisedString("goods", assetID);
		}
		else
		{
            text.text = string.Empty;
		}
	}
}
