using UnityEngine;

public class CameraCanvasTest : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        // Needs a Canvas on this object, and CameraController.Instance must be set before this
        // Start runs.
        this.GetComponent<Canvas>().worldCamera = CameraController.Instance.cam;
    }
}
