/*
 * Loads the named scene on a throwaway object kept across loads: it restarts game state, waits one
 * frame, polls the asynchronous load each frame until done, then destroys itself.
 */
using UnityEngine;

namespace manager
{
    public class SceneManager : MonoBehaviour
    {
        public SceneManager() {}

        public static void Load(string name) {
            GameObject go = new GameObject("SceneManager");
            SceneManager manager = go.AddComponent<SceneManager>();
            manager.StartCoroutine(manager.InnerLoad(name));
        }

        private System.Collections.IEnumerator InnerLoad(string name) {
            DontDestroyOnLoad(this.gameObject);

            GlobalScene.RestartGame();

            yield return null;

            AsyncOperation async = Application.LoadLevelAsync(name);
            while (!async.isDone) {
                yield return 0;
            }
            Destroy(this.gameObject);
        }
    }
}
