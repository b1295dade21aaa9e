// Stand-in for Unity: AudioClip, AudioSource and AudioListener (no sound is made; play position follows the clock).
using System;

namespace UnityEngine
{
    /// <summary>Sound data; the blank clip that stands in for missing art is silent and 0 s long.</summary>
    public class AudioClip : Object
    {
        internal AudioClip()
        {
        }

        public float length { get; internal set; }
    }

    /// <summary>Plays clips: the play position advances with unscaled time times pitch, so a clip that does not
    /// loop stops being played after its length.</summary>
    public class AudioSource : Behaviour
    {
        [SerializeField] private float _volume = 1f;
        private bool _playing;
        private bool _paused;
        private float _position;
        private float _since;
        private float _oneShotsEnd;

        public AudioClip clip { get; set; }
        public bool mute { get; set; }
        public bool loop { get; set; }
        public float pitch { get; set; } = 1f;
        public bool playOnAwake { get; set; } = true;
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        public float volume
        {
            get { return _volume; }
            set { _volume = Mathf.Clamp01(value); }
        }

        public bool isPlaying
        {
            get
            {
                if (!_paused && Time.unscaledTime < _oneShotsEnd)
                {
                    return true;
                }
                if (!_playing || _paused || clip == null)
                {
                    return false;
                }
                return loop || _position + (Time.unscaledTime - _since) * pitch < clip.length;
            }
        }

        public void Play()
        {
            if (clip == null || !isActiveAndEnabled)
            {
                return;
            }
            _playing = true;
            _paused = false;
            _position = 0f;
            _since = Time.unscaledTime;
        }

        public void Stop()
        {
            _playing = false;
            _paused = false;
            _position = 0f;
            _oneShotsEnd = 0f;
        }

        public void Pause()
        {
            if (_playing && !_paused)
            {
                _position += (Time.unscaledTime - _since) * pitch;
                _paused = true;
            }
        }

        /// <summary>Plays a clip over whatever the source plays; it does not change clip.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null || !isActiveAndEnabled)
            {
                return;
            }
            _oneShotsEnd = Math.Max(_oneShotsEnd, Time.unscaledTime + clip.length / Math.Max(pitch, 0.0001f));
        }

        private void OnEnable()
        {
            if (playOnAwake && clip != null)
            {
                Play();
            }
        }

        private void OnDisable()
        {
            Stop();
        }
    }

    /// <summary>The ears of the scene; volume and pause apply to every source.</summary>
    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>A mixer asset; its exposed parameters keep the values set.</summary>
    public class AudioMixer : Object
    {
        private readonly System.Collections.Generic.Dictionary<string, float> _values = new System.Collections.Generic.Dictionary<string, float>();

        internal AudioMixer()
        {
        }

        public bool SetFloat(string name, float value)
        {
            _values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return _values.TryGetValue(name, out value);
        }
    }

    public class AudioMixerGroup : Object
    {
        internal AudioMixerGroup()
        {
        }

        public AudioMixer audioMixer { get; internal set; }
    }
}
