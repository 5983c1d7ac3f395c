// Stand-in for UnityEngine's AudioListener and UnityEngine.Audio's mixer: values kept, nothing is heard (see README).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioListener : Behaviour
    {
        static float s_Volume = 1f;
        static AudioListener() { Host.Resetting += () => { s_Volume = 1f; pause = false; }; }
        public static float volume { get { return s_Volume; } set { s_Volume = Mathf.Clamp01(value); } }
        public static bool pause { get; set; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_Params = new Dictionary<string, float>();
        /// <summary>
        /// Accepts any name and returns true; Unity returns false unless the parameter is exposed.
        /// </summary>
        public bool SetFloat(string name, float value) { m_Params[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return m_Params.TryGetValue(name, out value); }
    }
}
