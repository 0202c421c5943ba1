// Stand-in for Unity's audio (AudioClip, AudioSource, UnityEngine.Audio.AudioMixer): nothing is heard;
// a playing source's time advances with the frames and it stops at the clip's end.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip _clip;
        bool _paused;

        public float volume = 1f;
        public float time;
        public bool isPlaying { get; private set; }

        /// <summary>Another clip stops the source.</summary>
        public AudioClip clip
        {
            get => _clip;
            set
            {
                if (_clip != value) Stop();
                _clip = value;
            }
        }

        public void Play()
        {
            isPlaying = _clip != null;
            _paused = false;
        }

        public void Stop()
        {
            isPlaying = _paused = false;
            time = 0f;
        }

        public void Pause()
        {
            if (!isPlaying) return;
            isPlaying = false;
            _paused = true;
        }

        public void UnPause()
        {
            isPlaying |= _paused;
            _paused = false;
        }

        public void PlayOneShot(AudioClip clip) { }

        void Update()
        {
            if (!isPlaying) return;
            time += Time.deltaTime;
            if (time >= _clip.length) Stop();
        }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>Keeps the values of its exposed parameters.</summary>
    public sealed class AudioMixer : Object
    {
        readonly Dictionary<string, float> _values = new Dictionary<string, float>();

        public AudioMixer(params string[] exposedParameters)
        {
            foreach (string parameter in exposedParameters) _values[parameter] = 0f;
        }

        public bool SetFloat(string name, float value)
        {
            if (!_values.ContainsKey(name)) return false;
            _values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => _values.TryGetValue(name, out value);
    }
}
