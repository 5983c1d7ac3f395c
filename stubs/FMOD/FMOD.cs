// Stand-in for FMOD's core and Studio API: FMOD, FMOD.Studio (see README). Nothing plays sound.
using System;
using System.Collections.Generic;
using FMODUnity;

namespace FMOD
{
    public enum RESULT { OK = 0, ERR_EVENT_NOTFOUND = 74, ERR_INVALID_HANDLE = 30, ERR_INVALID_PARAM = 31 }

    public struct VECTOR
    {
        public float x, y, z;
    }

    public struct ATTRIBUTES_3D
    {
        public VECTOR position;
        public VECTOR velocity;
        public VECTOR forward;
        public VECTOR up;
    }
}

namespace FMOD.Studio
{
    public enum PLAYBACK_STATE { PLAYING, SUSTAINING, STOPPED, STARTING, STOPPING }
    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }

    public struct USER_PROPERTY
    {
        internal string nameValue, text;
        public string name => nameValue;
        public string stringValue() => text;
    }

    public struct EventDescription
    {
        internal string path;

        public bool isValid() => path != null;

        public RESULT getPath(out string path)
        {
            path = this.path;
            return this.path != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT getUserPropertyCount(out int count)
        {
            count = RuntimeManager.EventInfo(path)?.properties.Count ?? 0;
            return path != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT getUserProperty(string name, out USER_PROPERTY property)
        {
            property = default;
            RuntimeManager.EventData info = RuntimeManager.EventInfo(path);
            if (info == null || !info.properties.TryGetValue(name, out string value)) return RESULT.ERR_EVENT_NOTFOUND;
            property = new USER_PROPERTY { nameValue = name, text = value };
            return RESULT.OK;
        }
    }

    public struct EventInstance
    {
        public IntPtr handle;

        internal RuntimeManager.InstanceState State => RuntimeManager.Instance(handle);

        public bool isValid() => State != null;
        public void clearHandle() => handle = IntPtr.Zero;

        public RESULT start()
        {
            RuntimeManager.InstanceState s = State;
            if (s == null) return RESULT.ERR_INVALID_HANDLE;
            s.playbackState = PLAYBACK_STATE.PLAYING;
            s.position = 0f;
            return RESULT.OK;
        }

        public RESULT stop(STOP_MODE mode)
        {
            RuntimeManager.InstanceState s = State;
            if (s == null) return RESULT.ERR_INVALID_HANDLE;
            // In this stub the mode is ignored and the instance goes straight to STOPPED, unlike
            // FMOD, where ALLOWFADEOUT first passes through STOPPING while it fades.
            s.playbackState = PLAYBACK_STATE.STOPPED;
            RuntimeManager.Settle(s);
            return RESULT.OK;
        }

        public RESULT release()
        {
            RuntimeManager.InstanceState s = State;
            if (s == null) return RESULT.ERR_INVALID_HANDLE;
            s.released = true;
            RuntimeManager.Settle(s);
            return RESULT.OK;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            RuntimeManager.InstanceState s = State;
            state = s?.playbackState ?? PLAYBACK_STATE.STOPPED;
            return s != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT setPaused(bool paused)
        {
            RuntimeManager.InstanceState s = State;
            if (s == null) return RESULT.ERR_INVALID_HANDLE;
            s.paused = paused;
            return RESULT.OK;
        }

        public RESULT getPaused(out bool paused)
        {
            RuntimeManager.InstanceState s = State;
            paused = s != null && s.paused;
            return s != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            RuntimeManager.InstanceState s = State;
            if (s == null) return RESULT.ERR_INVALID_HANDLE;
            // Any name is stored here, even one the event never defined, unlike FMOD, which
            // rejects an unknown parameter name.
            s.parameters[name] = value;
            return RESULT.OK;
        }

        public RESULT getParameterByName(string name, out float value)
        {
            value = 0f;
            RuntimeManager.InstanceState s = State;
            if (s == null) return RESULT.ERR_INVALID_HANDLE;
            return s.parameters.TryGetValue(name, out value) ? RESULT.OK : RESULT.ERR_EVENT_NOTFOUND;
        }

        public RESULT set3DAttributes(ATTRIBUTES_3D attributes)
        {
            RuntimeManager.InstanceState s = State;
            if (s == null) return RESULT.ERR_INVALID_HANDLE;
            s.attributes = attributes;
            return RESULT.OK;
        }

        public RESULT get3DAttributes(out ATTRIBUTES_3D attributes)
        {
            RuntimeManager.InstanceState s = State;
            attributes = s?.attributes ?? default;
            return s != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT getDescription(out EventDescription description)
        {
            RuntimeManager.InstanceState s = State;
            description = new EventDescription { path = s?.path };
            return s != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }
    }

    public struct Bus
    {
        internal RuntimeManager.MixerState state;

        public bool isValid() => state != null;
        /// <summary>
        /// On a default Bus or VCA, state is null and these calls throw NullReferenceException,
        /// unlike FMOD, which returns an error result.
        /// </summary>
        public RESULT setMute(bool mute) { state.mute = mute; return RESULT.OK; }
        public RESULT getMute(out bool mute) { mute = state.mute; return RESULT.OK; }
    }

    public struct VCA
    {
        internal RuntimeManager.MixerState state;

        public bool isValid() => state != null;
        public RESULT setVolume(float volume) { state.volume = volume; return RESULT.OK; }

        public RESULT getVolume(out float volume, out float finalvolume)
        {
            volume = state.volume;
            // finalvolume is just the set volume here, while FMOD folds in automation and
            // modulation.
            finalvolume = state.volume;
            return RESULT.OK;
        }
    }
}
