// Stand-in for Unity audio (AudioMixer, AudioSource, AudioClip): holders of the values set; no sound is played.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float pitch { get; set; } = 1f;
        // A clip "plays" for its length from the moment Play is called.
        float endTime = -1f;
        public bool isPlaying { get { return clip != null && endTime >= 0f && Time.realtimeSinceStartup < endTime; } }
        public void Play() { endTime = Time.realtimeSinceStartup + (clip != null ? clip.length : 0f); }
        public void Stop() { endTime = -1f; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return values.TryGetValue(name, out value); }
    }
}
