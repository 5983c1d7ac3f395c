// Stand-in only (no Unity counterpart): the host's entry points that play the Unity player's part (see README).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        static float s_FixedAccumulator;
        static string s_DataPath;

        public static event Action<float> BeforeUpdate;
        public static event Action<float> AfterUpdate;
        public static event Action Resetting;
        public static Action<LogType, string> Log = (t, m) => Console.Out.WriteLine(t == LogType.Log ? m : t + ": " + m);

        public static string PersistentDataPath
        {
            get
            {
                if (s_DataPath == null) s_DataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unity-standin-persistent");
                System.IO.Directory.CreateDirectory(s_DataPath);
                return s_DataPath;
            }
            set => s_DataPath = value;
        }

        public static bool QuitRequested => Application.quitRequested;
        public static IReadOnlyList<string> OpenedUrls => Application.openedUrls;

        public static void RegisterScene(int buildIndex, string path, Action build) => Scenes.registered[buildIndex] = (path, build);

        public static void MakePrefab(GameObject go) => Scenes.MakePrefab(go);

        public static void Start(int buildIndex)
        {
            Engine.playing = true;
            Engine.FlushDeferred();
            Scenes.Load(buildIndex, LoadSceneMode.Single, true);
        }

        public static void PressKey(KeyCode key) => Input.SetKey(key, true);
        public static void ReleaseKey(KeyCode key) => Input.SetKey(key, false);
        public static void SetButton(string name, bool down) => Input.SetButton(name, down);
        public static void SetAxis(string name, float value) => Input.SetAxis(name, value);
        public static void SetMouseButton(int button, bool down) => Input.SetKey(KeyCode.Mouse0 + button, down);
        public static void SetMousePosition(Vector3 position) => Input.mousePositionValue = position;

        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            int n = Math.Max(1, (int)Math.Round(seconds / deltaTime));
            for (int i = 0; i < n; i++) Step(deltaTime);
        }

        /// <summary>
        /// Unlike Unity's player, no wall clock is read: scaled and unscaled time advance only by
        /// the deltaTime passed here, so realtimeSinceStartup also stands still between calls.
        /// </summary>
        public static void Step(float deltaTime = 1f / 60f)
        {
            if (!Engine.playing) { Engine.playing = true; Engine.FlushDeferred(); }
            Time.frameCount++;
            Time.s_UnscaledDelta = deltaTime;
            Time.s_Unscaled += deltaTime;
            float dt = Math.Min(deltaTime, Time.maximumDeltaTime) * Time.timeScale;
            Time.s_Delta = dt;
            Time.s_Time += dt;
            Time.s_Smooth += (dt - Time.s_Smooth) * 0.2f;

            Physics.s_Epoch++;
            Scenes.TickOps();
            BeforeUpdate?.Invoke(deltaTime);
            Input.NewFrame();
            RunStarts();

            s_FixedAccumulator += dt;
            float fdt = Time.fixedDeltaTime;
            while (fdt > 0 && s_FixedAccumulator >= fdt - 1e-5f)
            {
                s_FixedAccumulator -= fdt;
                Time.s_Fixed += fdt;
                Time.s_InFixed = true;
                try
                {
                    CallAll("FixedUpdate");
                    Physics.Simulate(fdt);
                    Coroutines.Tick(Coroutines.Phase.FixedUpdate);
                }
                finally { Time.s_InFixed = false; }
            }

            RunStarts();
            CallAll("Update");
            Coroutines.Tick(Coroutines.Phase.Update);
            Invokes.Tick();
            AfterUpdate?.Invoke(deltaTime);
            CallAll("LateUpdate");
            Coroutines.Tick(Coroutines.Phase.EndOfFrame);
            Engine.ProcessDestroys();
        }

        static void RunStarts()
        {
            var list = Engine.behaviours;
            for (int i = 0; i < list.Count; i++)
            {
                var mb = list[i];
                if (mb.m_Started || !mb.m_EnabledCalled || mb.m_Destroyed) continue;
                mb.m_Started = true;
                Messages.Send(mb, "Start");
            }
        }

        static void CallAll(string message)
        {
            var list = Engine.behaviours.ToArray();
            foreach (var mb in list)
            {
                if (mb.m_Destroyed || !mb.m_EnabledCalled || !mb.m_Started) continue;
                if (Messages.Find(mb.GetType(), message) != null) Messages.Call(mb, message);
            }
        }

        internal static void SendToAll(string message, object arg)
        {
            foreach (var mb in Engine.behaviours.ToArray())
                if (!mb.m_Destroyed && mb.m_EnabledCalled) Messages.Call(mb, message, arg);
        }

        public static void SetApplicationPause(bool paused) => SendToAll("OnApplicationPause", paused);
        public static void SetApplicationFocus(bool focused) => SendToAll("OnApplicationFocus", focused);

        public static void Reset()
        {
            foreach (var g in Engine.objects.ToArray())
                if (!g.m_Destroyed && g.m_Transform.m_Parent == null) Engine.DestroyTree(g);
            Engine.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            Scenes.Clear();
            SceneManager.ClearEvents();
            Application.ClearEvents();
            Application.Reset();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            QualitySettings.Reset();
            Physics.Reset();
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            s_FixedAccumulator = 0;
            Resetting?.Invoke();
        }
    }
}
