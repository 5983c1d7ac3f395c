// Stand-in for UnityEngine.SceneManagement (Scene, SceneManager, SceneUtility) and AsyncOperation (see README).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Scenes are kept as handle-numbered records of root transforms. Load and unload requests are
    /// queued as operations, and each frame finishes at most one, starting a frame after the
    /// request. Loading runs a registered build action with the new scene as the target for new
    /// roots, then makes it active and raises the SceneManager events.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal Action work;
        internal int startFrame;
        internal bool blocksOnActivation;
        bool m_Done;
        public bool isDone => m_Done;
        public float progress { get; internal set; }
        /// <summary>
        /// Stored only: queued operations finish in request order, whereas Unity uses priority to
        /// order pending async operations.
        /// </summary>
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed
        {
            add { m_Completed += value; if (m_Done) value(this); }
            remove { m_Completed -= value; }
        }
        Action<AsyncOperation> m_Completed;
        internal void Complete() { m_Done = true; progress = 1f; m_Completed?.Invoke(this); }
    }

    internal sealed class SceneData
    {
        internal int handle, buildIndex;
        internal string name, path;
        internal bool isLoaded;
        internal readonly List<Transform> roots = new List<Transform>();
        internal Scene Handle => new Scene { m_Handle = handle };
    }

    internal static class Scenes
    {
        internal static readonly SortedDictionary<int, (string path, Action build)> registered = new SortedDictionary<int, (string, Action)>();
        static readonly Dictionary<int, SceneData> byHandle = new Dictionary<int, SceneData>();
        internal static readonly List<SceneData> loaded = new List<SceneData>();
        static readonly List<SceneData> building = new List<SceneData>();
        static readonly List<AsyncOperation> ops = new List<AsyncOperation>();
        static int nextHandle;
        internal static SceneData active, ddol;

        internal static void Clear()
        {
            registered.Clear(); byHandle.Clear(); loaded.Clear(); building.Clear(); ops.Clear();
            active = null; ddol = null;
        }

        internal static SceneData Get(int handle) => byHandle.TryGetValue(handle, out var s) ? s : null;

        static SceneData Create(int buildIndex, string path, string name)
        {
            var s = new SceneData { handle = ++nextHandle, buildIndex = buildIndex, path = path, name = name ?? System.IO.Path.GetFileNameWithoutExtension(path) };
            byHandle[s.handle] = s;
            return s;
        }

        static SceneData Current
        {
            get
            {
                if (building.Count > 0) return building[building.Count - 1];
                if (active == null)
                {
                    active = Create(-1, "", "Untitled");
                    active.isLoaded = true;
                    loaded.Add(active);
                }
                return active;
            }
        }

        static void SetScene(Transform t, SceneData s)
        {
            t.m_GameObject.m_Scene = s;
            foreach (var c in t.m_Children) SetScene(c, s);
        }

        internal static void Attach(Transform t)
        {
            var go = t.m_GameObject;
            if (go.m_IsPrefab) return;
            if (t.m_Parent == null)
            {
                var s = go.m_Scene != null && go.m_Scene.isLoaded ? go.m_Scene : Current;
                s.roots.Add(t);
                SetScene(t, s);
            }
            else SetScene(t, t.m_Parent.m_GameObject.m_Scene);
        }

        internal static void Detach(Transform t)
        {
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
            else t.m_GameObject.m_Scene?.roots.Remove(t);
        }

        internal static int RootIndex(Transform t) => t.m_GameObject.m_Scene?.roots.IndexOf(t) ?? 0;
        internal static List<Transform> RootList(Transform t) => t.m_GameObject.m_Scene?.roots;
        internal static void ReplaceRoot(Transform old, Transform now)
        {
            var l = old.m_GameObject.m_Scene?.roots;
            int i = l?.IndexOf(old) ?? -1;
            if (i >= 0) l[i] = now;
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.m_GameObject;
            if (go == null || go.m_IsPrefab) return;
            var root = go.m_Transform.root;
            if (ddol == null) { ddol = Create(-1, "", "DontDestroyOnLoad"); ddol.isLoaded = true; }
            if (root.m_GameObject.m_Scene == ddol) return;
            Detach(root);
            ddol.roots.Add(root);
            SetScene(root, ddol);
        }

        internal static void MakePrefab(GameObject go)
        {
            var t = go.m_Transform;
            if (t.m_Parent != null) { t.m_Parent.m_Children.Remove(t); t.m_Parent = null; }
            else go.m_Scene?.roots.Remove(t);
            Mark(t);
            Engine.Compact();
        }

        static void Mark(Transform t)
        {
            t.m_GameObject.m_IsPrefab = true;
            t.m_GameObject.m_Scene = null;
            Engine.objects.Remove(t.m_GameObject);
            foreach (var c in t.m_GameObject.m_Components) if (c is MonoBehaviour mb) Engine.behaviours.Remove(mb);
            foreach (var c in t.m_Children) Mark(c);
        }

        internal static int IndexOf(string nameOrPath)
        {
            foreach (var kv in registered)
            {
                string p = kv.Value.path;
                if (p == nameOrPath || System.IO.Path.GetFileNameWithoutExtension(p) == nameOrPath || p == nameOrPath + ".unity" || p == "Assets/" + nameOrPath + ".unity") return kv.Key;
            }
            return -1;
        }

        internal static SceneData Load(int buildIndex, LoadSceneMode mode, bool first = false)
        {
            if (!registered.TryGetValue(buildIndex, out var reg))
            {
                Debug.LogError($"Scene with build index: {buildIndex} couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            if (mode == LoadSceneMode.Single && !first)
                foreach (var s in loaded.ToArray()) Unload(s);
            var sd = Create(buildIndex, reg.path, null);
            loaded.Add(sd);
            sd.isLoaded = true;
            building.Add(sd);
            Engine.deferDepth++;
            try { reg.build?.Invoke(); }
            finally { Engine.deferDepth--; building.Remove(sd); }
            if (mode == LoadSceneMode.Single || active == null) SetActive(sd);
            Time.s_LevelLoad = Time.s_Time;
            Engine.FlushDeferred();
            SceneManager.RaiseLoaded(sd.Handle, mode);
            return sd;
        }

        internal static void Unload(SceneData sd)
        {
            if (!sd.isLoaded) return;
            foreach (var r in sd.roots.ToArray()) Engine.DestroyTree(r.m_GameObject);
            sd.roots.Clear();
            sd.isLoaded = false;
            loaded.Remove(sd);
            Engine.Compact();
            if (active == sd) active = loaded.Count > 0 ? loaded[0] : null;
            SceneManager.RaiseUnloaded(sd.Handle);
        }

        internal static void SetActive(SceneData sd)
        {
            if (active == sd) return;
            var old = active;
            active = sd;
            SceneManager.RaiseActiveChanged(old?.Handle ?? default, sd.Handle);
        }

        internal static AsyncOperation Queue(Action work, bool blocks)
        {
            var op = new AsyncOperation { work = work, startFrame = Time.frameCount, blocksOnActivation = blocks };
            ops.Add(op);
            return op;
        }

        // Called at the start of each frame: one queued operation completes per frame, never on the frame it was asked for.
        internal static void TickOps()
        {
            if (ops.Count == 0) return;
            var op = ops[0];
            if (op.startFrame >= Time.frameCount) return;
            if (op.blocksOnActivation && !op.allowSceneActivation) { op.progress = 0.9f; return; }
            ops.RemoveAt(0);
            op.progress = 0.9f;
            op.work();
            op.Complete();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }
    public enum UnloadSceneOptions { None, UnloadAllEmbeddedSceneObjects }
    public enum LocalPhysicsMode { None, Physics2D, Physics3D }

    public struct LoadSceneParameters
    {
        public LoadSceneMode loadSceneMode;
        public LocalPhysicsMode localPhysicsMode;
        public LoadSceneParameters(LoadSceneMode mode) { loadSceneMode = mode; localPhysicsMode = LocalPhysicsMode.None; }
    }

    [Serializable]
    public struct Scene : IEquatable<Scene>
    {
        internal int m_Handle;
        SceneData D => Scenes.Get(m_Handle);
        public int handle => m_Handle;
        public string name => D?.name;
        public string path => D?.path;
        public int buildIndex => D?.buildIndex ?? -1;
        public bool isLoaded => D?.isLoaded ?? false;
        public bool isDirty => false;
        public bool isSubScene { get => false; set { } }
        public int rootCount => D?.roots.Count ?? 0;
        public bool IsValid() => D != null;
        public GameObject[] GetRootGameObjects()
        {
            var d = D;
            if (d == null) return new GameObject[0];
            return d.roots.ConvertAll(t => t.m_GameObject).ToArray();
        }
        public void GetRootGameObjects(List<GameObject> rootGameObjects) { rootGameObjects.Clear(); rootGameObjects.AddRange(GetRootGameObjects()); }
        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
        public bool Equals(Scene other) => m_Handle == other.m_Handle;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => m_Handle;
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;
        internal static void RaiseLoaded(Scene s, LoadSceneMode m) => sceneLoaded?.Invoke(s, m);
        internal static void RaiseUnloaded(Scene s) => sceneUnloaded?.Invoke(s);
        internal static void RaiseActiveChanged(Scene a, Scene b) => activeSceneChanged?.Invoke(a, b);
        internal static void ClearEvents() { sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null; }

        /// <summary>
        /// Counts loaded scenes only, the same as loadedSceneCount, whereas Unity's sceneCount also
        /// counts scenes still loading.
        /// </summary>
        public static int sceneCount => Scenes.loaded.Count;
        public static int loadedSceneCount => Scenes.loaded.Count;
        public static int sceneCountInBuildSettings { get { int n = 0; foreach (var k in Scenes.registered.Keys) n = Math.Max(n, k + 1); return n; } }

        public static Scene GetActiveScene() => Scenes.active?.Handle ?? default;
        public static bool SetActiveScene(Scene scene)
        {
            var d = Scenes.Get(scene.handle);
            if (d == null || !d.isLoaded) return false;
            Scenes.SetActive(d);
            return true;
        }
        public static Scene GetSceneAt(int index) => Scenes.loaded[index].Handle;
        public static Scene GetSceneByBuildIndex(int buildIndex) { foreach (var s in Scenes.loaded) if (s.buildIndex == buildIndex) return s.Handle; return default; }
        /// <summary>
        /// Only the scene name is compared here, whereas Unity also accepts a path as shown in the
        /// build settings.
        /// </summary>
        public static Scene GetSceneByName(string name) { foreach (var s in Scenes.loaded) if (s.name == name) return s.Handle; return default; }
        public static Scene GetSceneByPath(string scenePath) { foreach (var s in Scenes.loaded) if (s.path == scenePath) return s.Handle; return default; }

        static int Index(string sceneName)
        {
            int i = Scenes.IndexOf(sceneName);
            if (i < 0) Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return i;
        }

        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => Scenes.Queue(() => Scenes.Load(sceneBuildIndex, mode), false);
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) { int i = Index(sceneName); if (i >= 0) LoadScene(i, mode); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => Scenes.Queue(() => Scenes.Load(sceneBuildIndex, mode), true);
        /// <summary>
        /// The local physics mode is ignored, whereas Unity would give the scene its own physics
        /// scene.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneParameters parameters) => LoadSceneAsync(sceneBuildIndex, parameters.loadSceneMode);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { int i = Index(sceneName); return i < 0 ? null : LoadSceneAsync(i, mode); }

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => Unload(GetSceneByBuildIndex(sceneBuildIndex));
        public static AsyncOperation UnloadSceneAsync(string sceneName) => Unload(GetSceneByName(sceneName).IsValid() ? GetSceneByName(sceneName) : GetSceneByPath(sceneName));
        public static AsyncOperation UnloadSceneAsync(Scene scene) => Unload(scene);
        /// <summary>
        /// The options are ignored, so embedded scene objects get no separate unloading.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene, UnloadSceneOptions options) => Unload(scene);
        /// <summary>
        /// No check stops the last loaded scene from being unloaded, which Unity refuses with an
        /// error.
        /// </summary>
        static AsyncOperation Unload(Scene scene)
        {
            var d = Scenes.Get(scene.handle);
            if (d == null || !d.isLoaded) { Debug.LogError("Scene to unload is invalid"); return null; }
            return Scenes.Queue(() => Scenes.Unload(d), false);
        }
        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            var d = Scenes.Get(scene.handle);
            // A missing scene or a child object is skipped silently here, whereas Unity reports an
            // error.
            if (d == null || go.transform.parent != null) return;
            Scenes.Detach(go.transform);
            go.m_Scene = d;
            Scenes.Attach(go.transform);
        }
    }

    public static class SceneUtility
    {
        public static int GetBuildIndexByScenePath(string scenePath) => Scenes.IndexOf(scenePath);
        public static string GetScenePathByBuildIndex(int buildIndex) => Scenes.registered.TryGetValue(buildIndex, out var r) ? r.path : "";
    }
}
