/*
 * A persistent singleton that runs one scene change at a time. LoadLevel records the scene being
 * left, then either loads directly in a coroutine or instantiates the loading-screen prefab and
 * waits for its fade callbacks. isLoading stays true from the request until the direct load
 * finishes or the screen reports its last fade.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SelbeRio.Interface.Navigation
{
    /// <summary>
    /// Loads scenes one at a time, behind the Resources "LoadingScreen" prefab when there is one.
    /// </summary>
    public class Navigator : MonoBehaviour
    {
        private const string LOADING_SCREEN_PATH = "LoadingScreen";

        private static Navigator instance;

        public static Navigator getInstance()
        {
            if (instance == null)
            {
                GameObject holder = new GameObject("Navigator");
                DontDestroyOnLoad(holder);
                instance = holder.AddComponent<Navigator>();
            }
            return instance;
        }

        public bool isLoading { get; private set; }

        public string currentScene
        {
            get { return SceneManager.GetActiveScene().name; }
        }

        public string previouseScene { get; private set; }

        private string targetScene;

        /// <summary>
        /// Ignored while another load is running.
        /// </summary>
        public void LoadLevel(string sceneName)
        {
            if (isLoading)
            {
                // A second request during a load is dropped, not queued.
                return;
            }
            isLoading = true;
            previouseScene = currentScene;
            targetScene = sceneName;

            GameObject prefab = Resources.Load<GameObject>(LOADING_SCREEN_PATH);
            if (prefab == null)
            {
                StartCoroutine(LoadDirect());
                return;
            }

            // The prefab must carry a component that implements ILoadingScreen.
            ILoadingScreen screen = Instantiate(prefab).GetComponent<ILoadingScreen>();
            screen.FadeDone += OnFadeDone;
            screen.startFadeIn();
        }

        private IEnumerator LoadDirect()
        {
            // Waits for the async load to finish before clearing isLoading.
            yield return SceneManager.LoadSceneAsync(targetScene);
            isLoading = false;
        }

        private void OnFadeDone(ILoadingScreen screen, int state)
        {
            // State 1 starts the scene load and hands its operation to startFadeOut, while any
            // other state detaches the handler and ends the load.
            if (state == 1)
            {
                screen.startFadeOut(SceneManager.LoadSceneAsync(targetScene));
            }
            else
            {
                screen.FadeDone -= OnFadeDone;
                isLoading = false;
            }
        }
    }
}
