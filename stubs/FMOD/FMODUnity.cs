// Stand-in for FMOD's Unity integration: FMODUnity.RuntimeManager, RuntimeUtils, StudioListener, EventRef (see README).
using System;
using System.Collections.Generic;
using FMOD;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    [AttributeUsage(AttributeTargets.Field)]
    public class EventRefAttribute : PropertyAttribute { }

    public class StudioListener : MonoBehaviour
    {
        public int ListenerNumber = -1;
    }

    public static class RuntimeUtils
    {
        public static VECTOR ToFMODVector(this Vector3 vec) => new VECTOR { x = vec.x, y = vec.y, z = vec.z };

        public static ATTRIBUTES_3D To3DAttributes(this Vector3 pos) =>
            new ATTRIBUTES_3D { position = pos.ToFMODVector(), forward = Vector3.forward.ToFMODVector(), up = Vector3.up.ToFMODVector() };

        public static ATTRIBUTES_3D To3DAttributes(this Transform transform) =>
            new ATTRIBUTES_3D { position = transform.position.ToFMODVector(), forward = transform.forward.ToFMODVector(), up = transform.up.ToFMODVector() };

        public static ATTRIBUTES_3D To3DAttributes(Transform transform, Rigidbody rigidbody)
        {
            ATTRIBUTES_3D a = To3DAttributes(transform);
            if (rigidbody) a.velocity = rigidbody.velocity.ToFMODVector();
            return a;
        }

        public static ATTRIBUTES_3D To3DAttributes(GameObject go, Rigidbody rigidbody = null) => To3DAttributes(go.transform, rigidbody);
    }

    public static class RuntimeManager
    {
        internal sealed class EventData
        {
            public float length;
            public readonly Dictionary<string, string> properties = new Dictionary<string, string>();
            public readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        }

        internal sealed class InstanceState
        {
            public IntPtr handle;
            public string path;
            public PLAYBACK_STATE playbackState = PLAYBACK_STATE.STOPPED;
            public bool paused, released;
            public float position;
            public ATTRIBUTES_3D attributes;
            public readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
            public Transform attachedTo;
            public Rigidbody attachedBody;
        }

        internal sealed class MixerState
        {
            public float volume = 1f;
            public bool mute;
        }

        static readonly Dictionary<IntPtr, InstanceState> instances = new Dictionary<IntPtr, InstanceState>();
        static readonly List<EventInstance> live = new List<EventInstance>();
        static readonly Dictionary<string, EventData> events = new Dictionary<string, EventData>();
        static readonly Dictionary<string, MixerState> mixers = new Dictionary<string, MixerState>();
        static long nextHandle = 1;

        static RuntimeManager()
        {
            Host.AfterUpdate += Advance;
            Host.Resetting += Reset;
        }

        internal static InstanceState Instance(IntPtr handle) => instances.TryGetValue(handle, out InstanceState s) ? s : null;
        internal static EventData EventInfo(string path) => path != null && events.TryGetValue(path, out EventData d) ? d : null;

        static EventData Event(string path)
        {
            if (!events.TryGetValue(path, out EventData d)) events[path] = d = new EventData();
            return d;
        }

        static MixerState Mixer(string path)
        {
            if (!mixers.TryGetValue(path, out MixerState m)) mixers[path] = m = new MixerState();
            return m;
        }

        public static EventInstance CreateInstance(string path)
        {
            // Any path gives an instance in this stub, null or unknown included, unlike FMODUnity,
            // which throws when the event is not found.
            var s = new InstanceState { handle = new IntPtr(nextHandle++), path = path ?? "" };
            if (EventInfo(path) is EventData d) foreach (var p in d.parameters) s.parameters[p.Key] = p.Value;
            instances[s.handle] = s;
            var instance = new EventInstance { handle = s.handle };
            live.Add(instance);
            return instance;
        }

        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform, Rigidbody rigidBody)
        {
            InstanceState s = Instance(instance.handle);
            if (s == null) return;
            s.attachedTo = transform;
            s.attachedBody = rigidBody;
            s.attributes = RuntimeUtils.To3DAttributes(transform, rigidBody);
        }

        /// <summary>
        /// An unknown path creates a new mixer entry in this stub, unlike FMODUnity, which throws
        /// when the bus or VCA is not found.
        /// </summary>
        public static Bus GetBus(string path) => new Bus { state = Mixer(path) };
        public static VCA GetVCA(string path) => new VCA { state = Mixer(path) };

        // A released instance goes away once it has stopped, as in FMOD.
        internal static void Settle(InstanceState s)
        {
            if (!s.released || s.playbackState != PLAYBACK_STATE.STOPPED) return;
            instances.Remove(s.handle);
            live.RemoveAll(i => i.handle == s.handle);
        }

        static void Advance(float deltaTime)
        {
            foreach (InstanceState s in new List<InstanceState>(instances.Values))
            {
                if (s.attachedTo != null)
                {
                    if (s.attachedTo) s.attributes = RuntimeUtils.To3DAttributes(s.attachedTo, s.attachedBody);
                    else s.attachedTo = null;
                }
                if (s.playbackState != PLAYBACK_STATE.PLAYING || s.paused) continue;
                float length = EventInfo(s.path)?.length ?? 0f;
                if (length <= 0f) continue;
                s.position += Time.unscaledDeltaTime;
                if (s.position < length) continue;
                s.position = length;
                s.playbackState = PLAYBACK_STATE.STOPPED;
                Settle(s);
            }
        }

        // Stand-in only (not FMOD's API): what the host and tests need in place of the banks.
        public static IReadOnlyList<EventInstance> LiveInstances => live.AsReadOnly();

        // An event with a length stops by itself after playing that long; without one it plays until stopped.
        public static void SetEventLength(string path, float seconds) => Event(path).length = seconds;

        public static void SetEventUserProperty(string path, string name, string value) => Event(path).properties[name] = value;

        // A parameter the event defines in its bank, with its initial value.
        public static void SetEventParameter(string path, string name, float initial) => Event(path).parameters[name] = initial;

        public static void Reset()
        {
            instances.Clear();
            live.Clear();
            events.Clear();
            mixers.Clear();
        }
    }
}
