/*
 * Loads scenes asynchronously through a coroutine on a persistent singleton, optionally showing a
 * loading indicator, reporting progress and calling back once the scene is done. Load stores any
 * indicator and show-callback it is given on the instance, so later loads that pass none reuse
 * them, and then starts LoadAsync. LoadAsync shows the indicator before it starts the scene load.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System;
using UnityPatterns.Singleton;
using UnityPatterns.Singleton.Attributes;
using AudioGame.UnityExtensions;

namespace AudioGame.Managers
{
    [SingletonSettings(CopyFieldsValues = true,  
                       DestroyGameObject = UnityPatterns.Singleton.PersistentDestroyOrder.FromBeginning)]
    public class SceneLoaderManager : SingletonPersistent<SceneLoaderManager>
    {
        [SerializeField, Tooltip("A simple gameObject or a 'splash screen' to indicate that a new scene is loading")]
        protected GameObject loadingIndicator;

        #region Events
        /// <summary>
        /// Callback event to be execute while scene is loading
        /// </summary>
        protected Action OnShowLoadingIndicator;
        #endregion

        /// <summary>
        /// Holds the enumerator started by the most recent Load call.
        /// </summary>
        protected IEnumerator coroutine;

        /// <summary>
        /// A wrapper to call LoadAsync synchronizing with Coroutine API
        /// </summary>
        public virtual Coroutine Load(string scenePath, GameObject loading = null,
                                      System.Action<float> onProgress = null,
                                      System.Action onLoad = null,
                                      System.Action onShowLoading = null)
        {
            // Only non-null arguments replace the stored values; passing null keeps the previous
            // indicator or callback.
            if (loading != null) loadingIndicator = loading;

            if (onShowLoading != null) OnShowLoadingIndicator = onShowLoading;

            coroutine = LoadAsync(scenePath, onProgress, onLoad);
            return StartCoroutine(coroutine);
        }


        /// <summary>
        /// Load a new scene asynchronously from a given Scene Name, with callbacks for logging loading events
        /// </summary>
        public virtual IEnumerator LoadAsync(string scenePath,
                                             System.Action<float> onProgress = null,
                                             System.Action onLoad = null)
        {
            // An empty path ends the load in every build; the warning shows only in debug builds.
            if (string.IsNullOrEmpty(scenePath))
            {
                if (Debug.isDebugBuild)
                    Debug.LogWarningFormat("The '{0}' is required to load a new scene in {1} script", "scenePath", GetType().Name);
                yield break;
            }

            ShowLoading();

            AsyncOperation asyncOp = SceneManager.LoadSceneAsync(scenePath);

            if (onProgress != null)
            {
                // Unity's scene-load progress pauses at 0.9 until activation, so onProgress only
                // ever sees values below 0.9. Example: readings of 0.0, 0.4 and 0.9 produce
                // callbacks for 0.0 and 0.4 only.
                while (asyncOp.progress < 0.9f)
                {
                    onProgress(asyncOp.progress);
                    yield return null;
                }
            }

            // Waits for activation to finish, so onLoad runs only after the new scene is fully
            // loaded.
            while (!asyncOp.isDone)
            {
                yield return null;
            }

            onLoad?.Invoke();
        }
        #region Loading Indicator
        public virtual void ShowLoading()
        {
            if (loadingIndicator == null) return;

            GameObject indicator = loadingIndicator;

            // A prefab asset gets a new instance on each call, while a scene object is activated
            // in place and reused.
            if (loadingIndicator.IsPrefab()) indicator = Instantiate(loadingIndicator);

            indicator.SetActive(true);

            if (indicator.TryGetComponent(out UAP.AccessibleLabel label))
            {
                label.SelectItem(false);
            }

            // Reached only when an indicator exists; with no indicator the callback is skipped.
            OnShowLoadingIndicator?.Invoke();
        }
        #endregion
    }
}
