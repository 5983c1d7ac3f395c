// Stand-in for UnityEngine's Animator, UnityEngine.Playables' PlayableDirector and UnityEngine.VFX's VisualEffect: state only (see README).
using System.Collections.Generic;

namespace UnityEngine
{
    // Keeps the parameters the game sets (a trigger reads as a bool until reset).
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();
        T Get<T>(string name) { return m_Params.TryGetValue(name, out var v) && v is T t ? t : default; }

        public void SetBool(string name, bool value) { m_Params[name] = value; }
        public bool GetBool(string name) { return Get<bool>(name); }
        public void SetInteger(string name, int value) { m_Params[name] = value; }
        public int GetInteger(string name) { return Get<int>(name); }
        public void SetFloat(string name, float value) { m_Params[name] = value; }
        public float GetFloat(string name) { return Get<float>(name); }
        public void SetTrigger(string name) { m_Params[name] = true; }
        public void ResetTrigger(string name) { m_Params[name] = false; }
    }
}

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }
    public enum DirectorWrapMode { Hold, Loop, None }

    public class PlayableAsset : ScriptableObject
    {
        // Stand-in only: the length the timeline asset would have.
        public double duration { get; set; }
    }

    // Plays over its asset's duration on the player loop: time advances each frame while playing;
    // at the end it holds, loops or stops according to extrapolationMode.
    public class PlayableDirector : Behaviour
    {
        static readonly List<PlayableDirector> s_Playing = new List<PlayableDirector>();
        static PlayableDirector()
        {
            Host.AfterUpdate += dt => { foreach (var d in s_Playing.ToArray()) d.Tick(); };
            Host.Resetting += () => s_Playing.Clear();
        }

        bool m_Paused;
        public PlayableAsset playableAsset { get; set; }
        public DirectorWrapMode extrapolationMode { get; set; } = DirectorWrapMode.Hold;
        public double time { get; set; }
        public double duration { get { return playableAsset != null ? playableAsset.duration : 0.0; } }
        public PlayState state { get { return s_Playing.Contains(this) && !m_Paused ? PlayState.Playing : PlayState.Paused; } }

        public void Play() { if (!s_Playing.Contains(this)) s_Playing.Add(this); m_Paused = false; }
        public void Pause() { m_Paused = true; }
        public void Resume() { m_Paused = false; }
        public void Stop() { s_Playing.Remove(this); m_Paused = false; time = 0.0; }

        void Tick()
        {
            if (this == null) { s_Playing.Remove(this); return; }
            if (m_Paused || !isActiveAndEnabled) return;
            time += Time.deltaTime;
            if (time < duration) return;
            if (extrapolationMode == DirectorWrapMode.Loop && duration > 0.0) time %= duration;
            else if (extrapolationMode == DirectorWrapMode.Hold) time = duration;
            else Stop();
        }
    }
}

namespace UnityEngine.VFX
{
    public class VisualEffect : Behaviour
    {
        public float playRate { get; set; } = 1f;
    }
}
