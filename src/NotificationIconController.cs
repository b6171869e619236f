/*
 * Shows or hides a notification icon image and picks its sprite from the asset bundle manager for
 * each notification state.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotificationIconController : MonoBehaviour
{
  public NotificationState state;

  private Image image;

  public void Awake()
  {
    this.image = this.GetComponent<Image>();
    this.SetState(NotificationState.none);
  }

  public void SetState(NotificationState newState)
  {
    this.state = newState;

    // Without an Image the state is still stored, but nothing is shown.
    if (this.image == null)
    {
      Debug.LogWarning("Image of notification object " + this.gameObject.name + " not found");
      return;
    }

    switch (newState)
    {
      case NotificationState.none:
        this.image.enabled = false;
        break;

      // Active states hide the icon just like none.
      case NotificationState.active:
        this.image.enabled = false;
        break;

      case NotificationState.fresh:
        this.image.enabled = true;
        this.image.sprite = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<Sprite>("spr_notification_new");
        break;

      case NotificationState.changed:
        this.image.enabled = true;
        this.image.sprite = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<Sprite>("spr_notification_progress");
        break;

      case NotificationState.completed:
        this.image.enabled = true;
        this.image.sprite = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<Sprite>("spr_notification_completed");
        break;

      // Failed leaves image and sprite as they were.
      case NotificationState.failed:
        break;

      // Any unknown value falls through to the undefined case and logs an error.
      default:
      case NotificationState.UNDEFINED:
        Debug.LogError("Notification State is undefined");
        break;
    }
  }
}
