/*
 * When GameMaster.Instance is null, loads "scene_Loading"; otherwise it removes its own
 * GameObject.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class StartFromLoadingScene : MonoBehaviour {

	// Use this for initialization
	void Start () {
        if (GameMaster.Instance == null)
        {
            SceneManager.LoadScene("scene_Loading");
        }
        else
        {
            Destroy(gameObject);
        }
	}
}
