/*
 * Reports whether the active scene is named sceneName or sceneName followed by Scene, with Main as
 * the default.
 */
using UnityEngine.SceneManagement;

namespace AudioGame.UnityExtensions {
    public static class SceneExtensions {

        public static bool IsMainScene(string sceneName = "Main") {
            var activeScene = SceneManager.GetActiveScene();

            return activeScene.name == sceneName || activeScene.name == sceneName + "Scene";
        }
    }
}
