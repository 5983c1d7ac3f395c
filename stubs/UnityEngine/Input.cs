// Stand-in for UnityEngine's legacy Input, KeyCode, Cursor, Screen, Resolution, QualitySettings and frame timing (see README).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32, Exclaim = 33, DoubleQuote = 34, Hash = 35,
        Dollar = 36, Percent = 37, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45,
        Period = 46, Slash = 47, Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, Colon = 58, Semicolon = 59,
        Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64, LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94,
        Underscore = 95, BackQuote = 96, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        LeftCurlyBracket = 123, Pipe = 124, RightCurlyBracket = 125, Tilde = 126, Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9, KeypadPeriod = 266, KeypadDivide = 267,
        KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272, UpArrow = 273, DownArrow = 274,
        RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307,
        LeftAlt = 308, RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightWindows = 312, AltGr = 313,
        Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5, JoystickButton6, JoystickButton7,
        JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13, JoystickButton14, JoystickButton15,
        JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>(), released = new HashSet<KeyCode>();
        static HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly HashSet<string> bHeld = new HashSet<string>(), bPressed = new HashSet<string>(), bReleased = new HashSet<string>();
        static HashSet<string> bDown = new HashSet<string>(), bUp = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static Vector3 mousePositionValue;

        internal static void Reset()
        {
            held.Clear(); pressed.Clear(); released.Clear(); down.Clear(); up.Clear();
            bHeld.Clear(); bPressed.Clear(); bReleased.Clear(); bDown.Clear(); bUp.Clear(); axes.Clear();
            mousePositionValue = Vector3.zero; mouseScrollDelta = Vector2.zero;
        }

        internal static void SetKey(KeyCode k, bool isDown)
        {
            if (isDown) { if (held.Add(k)) pressed.Add(k); }
            else if (held.Remove(k)) released.Add(k);
        }
        internal static void SetButton(string name, bool isDown)
        {
            if (isDown) { if (bHeld.Add(name)) bPressed.Add(name); }
            else if (bHeld.Remove(name)) bReleased.Add(name);
        }
        internal static void SetAxis(string name, float value) => axes[name] = value;

        // Edges seen this frame: everything pressed or released since the previous frame.
        internal static void NewFrame()
        {
            down = new HashSet<KeyCode>(pressed); up = new HashSet<KeyCode>(released);
            pressed.Clear(); released.Clear();
            bDown = new HashSet<string>(bPressed); bUp = new HashSet<string>(bReleased);
            bPressed.Clear(); bReleased.Clear();
        }

        public static bool GetKey(KeyCode key) => held.Contains(key) || down.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        /// <summary>
        /// Names are parsed as KeyCode member names, ignoring case, and an unknown name gives
        /// false. Unity expects its own key names such as "left shift" and throws an
        /// ArgumentException for names it does not know.
        /// </summary>
        public static bool GetKey(string name) => Enum.TryParse(name, true, out KeyCode k) && GetKey(k);
        public static bool GetKeyDown(string name) => Enum.TryParse(name, true, out KeyCode k) && GetKeyDown(k);
        public static bool GetKeyUp(string name) => Enum.TryParse(name, true, out KeyCode k) && GetKeyUp(k);
        /// <summary>
        /// A button that was never set reads as not pressed, whereas Unity throws an
        /// ArgumentException for a button not defined in the Input Manager.
        /// </summary>
        public static bool GetButton(string buttonName) => bHeld.Contains(buttonName) || bDown.Contains(buttonName);
        public static bool GetButtonDown(string buttonName) => bDown.Contains(buttonName);
        public static bool GetButtonUp(string buttonName) => bUp.Contains(buttonName);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        /// <summary>
        /// Gives the raw value with no smoothing, unlike Unity, which applies the axis sensitivity
        /// and gravity.
        /// </summary>
        public static float GetAxis(string axisName) => GetAxisRaw(axisName);
        /// <summary>
        /// An axis never set, other than "Mouse ScrollWheel", falls back to the button of the same
        /// name and gives 0 or 1, where Unity throws for an axis not defined in the Input Manager.
        /// </summary>
        public static float GetAxisRaw(string axisName)
        {
            if (axes.TryGetValue(axisName, out var v)) return v;
            if (axisName == "Mouse ScrollWheel") return mouseScrollDelta.y;
            return GetButton(axisName) ? 1f : 0f;
        }
        public static bool anyKey => held.Count > 0 || bHeld.Count > 0 || down.Count > 0;
        public static bool anyKeyDown => down.Count > 0 || bDown.Count > 0;
        public static Vector3 mousePosition => mousePositionValue;
        public static Vector2 mouseScrollDelta { get; internal set; }
        public static bool mousePresent => true;
        public static int touchCount => 0;
        public static string inputString => "";
        public static string[] GetJoystickNames() => new string[0];
        public static void ResetInputAxes() { axes.Clear(); held.Clear(); bHeld.Clear(); }
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public struct RefreshRate
    {
        public uint numerator, denominator;
        public double value => denominator == 0 ? 0 : (double)numerator / denominator;
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public RefreshRate refreshRateRatio { get => new RefreshRate { numerator = (uint)refreshRate, denominator = 1 }; set => refreshRate = (int)Math.Round(value.value); }
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public static class Screen
    {
        static readonly Resolution[] modes = Make(new[] { 800, 600, 60, 1024, 768, 60, 1280, 720, 60, 1280, 1024, 60, 1366, 768, 60, 1600, 900, 60, 1920, 1080, 60, 1920, 1080, 144, 2560, 1440, 60, 2560, 1440, 144, 3840, 2160, 60 });
        static Resolution[] Make(int[] v) { var r = new Resolution[v.Length / 3]; for (int i = 0; i < r.Length; i++) r[i] = new Resolution { width = v[3 * i], height = v[3 * i + 1], refreshRate = v[3 * i + 2] }; return r; }
        static Resolution s_Current;
        internal static void Reset() { s_Current = new Resolution { width = 1920, height = 1080, refreshRate = 60 }; fullScreenMode = FullScreenMode.FullScreenWindow; }
        static Screen() { Reset(); }

        public static int width => s_Current.width;
        public static int height => s_Current.height;
        public static float dpi => 96f;
        public static Resolution currentResolution => s_Current;
        public static Resolution[] resolutions => (Resolution[])modes.Clone();
        public static FullScreenMode fullScreenMode { get; set; }
        public static bool fullScreen { get => fullScreenMode != FullScreenMode.Windowed; set => fullScreenMode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed; }
        public static int sleepTimeout { get; set; }
        public static Rect safeArea => new Rect(0, 0, width, height);
        public static void SetResolution(int width, int height, bool fullscreen) => SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed, 0);
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) => SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed, preferredRefreshRate);
        /// <summary>
        /// The new size shows in Screen.width at once, while Unity applies a resolution change at
        /// the end of the current frame.
        /// </summary>
        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, int preferredRefreshRate = 0)
        {
            s_Current = new Resolution { width = width, height = height, refreshRate = preferredRefreshRate > 0 ? preferredRefreshRate : 60 };
            fullScreenMode = fullscreenMode;
        }
    }

    public static class QualitySettings
    {
        public static string[] names { get; } = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        static int s_Level = 3;
        internal static void Reset() { s_Level = 3; lodBias = 1f; vSyncCount = 1; shadowDistance = 150f; antiAliasing = 0; maximumLODLevel = 0; }
        public static int GetQualityLevel() => s_Level;
        public static void SetQualityLevel(int index) => SetQualityLevel(index, true);
        /// <summary>
        /// applyExpensiveChanges is ignored and only the index is stored, while Unity applies that
        /// level's settings.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_Level = Math.Max(0, Math.Min(names.Length - 1, index)); }
        public static float lodBias { get; set; } = 1f;
        public static int maximumLODLevel { get; set; }
        public static int vSyncCount { get; set; } = 1;
        public static float shadowDistance { get; set; } = 150f;
        public static int antiAliasing { get; set; }
    }

    public struct FrameTiming
    {
        public ulong cpuTimePresentCalled, cpuTimeFrameComplete;
        public double cpuFrameTime, cpuMainThreadFrameTime, cpuRenderThreadFrameTime, gpuFrameTime;
        public float heightScale, widthScale;
        public uint syncInterval;
    }

    public static class FrameTimingManager
    {
        public static void CaptureFrameTimings() { }
        /// <summary>
        /// Reports the last unscaled delta as both CPU and GPU frame time for each requested entry
        /// and leaves the other fields zero. Unity measures real timings, and CaptureFrameTimings
        /// above does nothing.
        /// </summary>
        public static uint GetLatestTimings(uint numFrames, FrameTiming[] timings)
        {
            uint n = Math.Min(numFrames, (uint)(timings?.Length ?? 0));
            double ms = Time.unscaledDeltaTime * 1000.0;
            for (int i = 0; i < n; i++) timings[i] = new FrameTiming { cpuFrameTime = ms, gpuFrameTime = ms, widthScale = ScalableBufferManager.widthScaleFactor, heightScale = ScalableBufferManager.heightScaleFactor };
            return Time.frameCount > 0 ? n : 0;
        }
    }

    public static class ScalableBufferManager
    {
        public static float widthScaleFactor { get; private set; } = 1f;
        public static float heightScaleFactor { get; private set; } = 1f;
        public static void ResizeBuffers(float widthScale, float heightScale) { widthScaleFactor = widthScale; heightScaleFactor = heightScale; }
    }
}
