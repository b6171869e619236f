/*
 * Loads scenes asynchronously through a coroutine the caller must start. Restarts the game by
 * destroying GameMaster, calling Messenger.Cleanup and loading the loading scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoadingManager : Singleton<SceneLoadingManager> {
    public string gameScene;
    public string guiScene;

    public IEnumerator LoadScene(string sceneName, LoadSceneMode mode) {
        AsyncOperation async = SceneManager.LoadSceneAsync(sceneName, mode);
        while (!async.isDone) {
            // Checks isDone once per frame, at the end of the frame, until the load finishes.
            yield return new WaitForEndOfFrame();
        }
    }

    public void RestartGame() {
        Debug.Log("Restarting Game");
        Destroy(GameMaster.Instance.gameObject);
        Messenger.Cleanup();
        UnityEngine.SceneManagement.SceneManager.LoadScene("scene_Loading");
    }
}
