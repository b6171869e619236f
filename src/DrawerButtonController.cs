/*
 * Opens targetDrawer when the attached button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

/*
    Simple component connecting a button and a GUIFrameDrawer
*/

public class DrawerButtonController : MonoBehaviour
{
    public NotificationIconController notification;
    public GUIFrameDrawer targetDrawer;

    /// <summary>
    /// The listener is added on enable and removed on disable, so re-enabling never stacks
    /// duplicate handlers.
    /// </summary>
    void OnEnable() {
        GetComponent<Button>().onClick.AddListener(OnClickedHandler);
    }

    void OnDisable() {
        GetComponent<Button>().onClick.RemoveListener(OnClickedHandler);
    }

    void OnClickedHandler() {
        targetDrawer.Show();
    }
}
