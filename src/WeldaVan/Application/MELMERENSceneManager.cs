/*
 * Loads and unloads scenes additively by build index, keeps track of one current scene and the one
 * before it, and drives a loading screen. The static methods work on the single instance stored in
 * Awake. LoadScene records each pending load, and the first load of a batch starts the loading
 * screen. Once SceneLoaded has drained every job, the screen either shows a button or finishes at
 * once. After the screen raises LoadingFinished, LoadingConfirmed fires one frame later.
 * UnloadScene stores a continuation that ContinueAfterUnload runs when Unity reports the unload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SGP;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace WeldaVan.Application
{
    public class MELMERENSceneManager : MonoBehaviour
    {
        #region Fields

        [SerializeField] private StartupConfiguration _startupConfiguration;
        [SerializeField] private LoadingScreenController _loadingScreen;
        
        /// <summary>
        /// Holds one continuation per build index being unloaded. Add throws if the same index is
        /// unloaded again before the first unload completes.
        /// </summary>
        private Dictionary<int, Action> _unloadCallbacks = new Dictionary<int, Action>();
        /// <summary>
        /// Pending async loads by build index; an empty dictionary means no batch is in progress.
        /// </summary>
        private Dictionary<int, AsyncOperation> _loadingJobs = new Dictionary<int, AsyncOperation>();

        #endregion

        #region Properties

        /// <summary>
        /// A value of -1 means there is no current scene.
        /// </summary>
        public static int CurrentScene { get; private set; } = -1;
        public static int LastScene { get; private set; } = -1;

        #endregion

        #region Delegates

        public static event Action<Scene> LoadingConfirmed;

        #endregion

        #region Unity lifecycle

        private void Awake()
        {
            _instance = this;
        }

        private void Start()
        {
            SceneManager.sceneUnloaded += ContinueAfterUnload;
            SceneManager.sceneLoaded += SceneLoaded;

            foreach (var scene in _startupConfiguration.ScenesToLoad)
            {
                LoadScene(SceneUtility.GetBuildIndexByScenePath(scene.ScenePath), scene.MakeActive);
            }
        }

        private void OnDestroy()
        {
            SceneManager.sceneUnloaded -= ContinueAfterUnload;
            SceneManager.sceneLoaded -= SceneLoaded;
        }

        #endregion

        #region Static methods

        public static float GetLoadProgress(int buildIndex)
        {
            var exists = _instance._loadingJobs.TryGetValue(buildIndex, out var job);

            // Returns 1 when no job is pending, whether the scene is already loaded or was never
            // requested.
            return exists ? job.progress : 1f;
        }

        public static AsyncOperation LoadScene(int buildIndex, bool makeCurrentScene = false, bool awaitConfirmation = false)
        {
            // The previous current scene is unloaded with an empty continuation before the new one
            // takes its place; asked for again, the current scene stays.
            if (makeCurrentScene && CurrentScene >= 0 && CurrentScene != buildIndex)
            {
                UnloadScene(CurrentScene, () => {});
            }
            // CurrentScene is set before the already-loaded check, so a scene that is already
            // loaded can still become current.
            if (makeCurrentScene)
            {
                CurrentScene = buildIndex;
            }
            // A scene already loaded starts no batch, so it leaves no confirmation for a later one.
            if (awaitConfirmation && !SceneManager.GetSceneByBuildIndex(buildIndex).isLoaded)
            {
                _instance._awaitConfirmation = true;
            }

            if (SceneManager.GetSceneByBuildIndex(buildIndex).isLoaded)
            {
                Debug.Log("Tried to load a scene that's already loaded.");
                return null;
            }

            // A pending load of the same index is shared rather than started twice.
            if (_instance._loadingJobs.ContainsKey(buildIndex))
            {
                return _instance._loadingJobs[buildIndex];
            }

            // Only the first job of a batch starts the screen and subscribes. OnLoadingFinished
            // unsubscribes, so the handler runs once per batch.
            if (_instance._loadingJobs.Count == 0)
            {
                _instance._loadingScreen.StartLoading(buildIndex);
                _instance._loadingScreen.LoadingFinished += OnLoadingFinished;
            }

            var job = SceneManager.LoadSceneAsync(buildIndex, LoadSceneMode.Additive);
            _instance._loadingJobs.Add(buildIndex, job);

            return job;
        }

        private static void OnLoadingFinished()
        {
            _instance._loadingScreen.LoadingFinished -= OnLoadingFinished;
            Debug.Log("OnLoadingFinished");
            _instance.StartCoroutine(_instance.WaitLoading());

        }

        private IEnumerator WaitLoading()
        {
            yield return null;
            Debug.Log("WaitLoading");
            // _currentScene is set only when the current scene arrives through SceneLoaded; if it
            // did not arrive in this batch, the earlier value is passed.
            LoadingConfirmed?.Invoke(_instance._currentScene);
        }

        /// <summary>
        /// Has no effect unless a load of that index is still pending.
        /// </summary>
        public static void ActivateScene(int buildIndex) {
            if (_instance._loadingJobs.TryGetValue(buildIndex, out var job))
            {
                job.allowSceneActivation = true;
            }
        }

        public static void ReloadCurrentScene()
        {
            // The index is copied because UnloadScene resets CurrentScene to -1 before the
            // callback runs; the callback then loads it back as current.
            var current = CurrentScene;
            UnloadScene(CurrentScene, () => 
            {
                LoadScene(current, true);
            });
        }

        public static void UnloadScene(int sceneIndex, Action continueWith)
        {
            // LastScene takes the current scene even when a different scene is the one being
            // unloaded.
            LastScene = CurrentScene;
            if (sceneIndex == CurrentScene)
            {
                CurrentScene = -1;
            }

            // TickingMachine.ClearMachine is called before every unload.
            TickingMachine.ClearMachine();
            _instance._unloadCallbacks.Add(sceneIndex, continueWith);
            SceneManager.UnloadSceneAsync(sceneIndex);
        }

        #endregion

        #region MonoBehavior methods

        
        private bool _awaitConfirmation;
        private Scene _currentScene;
        private static MELMERENSceneManager _instance;

        private void ContinueAfterUnload(Scene scene)
        {
            // Unloads not started through UnloadScene are logged and ignored.
            if (!_unloadCallbacks.TryGetValue(scene.buildIndex, out var callback))
            {
                Debug.LogError("Unexpected scene unloaded! Scene name: " + scene.name);
                return;
            }

            _unloadCallbacks.Remove(scene.buildIndex);
            _loadingJobs.Remove(scene.buildIndex);

            if (CurrentScene == scene.buildIndex)
            {
                CurrentScene = -1;
            }

            // The continuation runs after the bookkeeping, so it can start a new load of the same
            // index.
            callback();
        }

        private void SceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // This also runs for scenes loaded by means other than LoadScene.
            _loadingJobs.Remove(scene.buildIndex);
            if (scene.buildIndex == CurrentScene)
            {
                _currentScene = scene;
            }

            // When the last pending job finishes, a batch that asked for confirmation shows the
            // button and clears the flag; otherwise the screen's full-load path runs at once.
            if (_loadingJobs.Count == 0)
            {
                if (_awaitConfirmation)
                {
                    _loadingScreen.ShowButton();
                    _awaitConfirmation = false;
                }
                else
                {
                    _loadingScreen.FullLoadButtonClick();
                }
            }
        }

        #endregion
    }
}
