// Stand-in for the Unity engine's audio types: an AudioSource keeps its clip, volume and playing state
// (playing until the clip's length is over, unless it loops; a clip set in the scene plays on awake); nothing is heard.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_PlayOnAwake = true;
        bool playing;
        float startedAt, offset;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool isPlaying => playing && isActiveAndEnabled && m_Clip != null && (m_Loop || Time.time < startedAt + m_Clip.length - offset);

        // The playback position in the clip, in seconds.
        public float time
        {
            get => playing && m_Clip != null && m_Clip.length > 0 ? (offset + Time.time - startedAt) % m_Clip.length : offset;
            set { offset = value; startedAt = Time.time; }
        }

        void OnEnable() { if (m_PlayOnAwake && m_Clip != null) Play(); }

        public void Play()
        {
            playing = true;
            startedAt = Time.time;
        }

        public void Stop()
        {
            playing = false;
            offset = 0f;
        }
    }
}

namespace UnityEngine.Audio
{
    // Named by a `using` in the game's code; nothing of it is used.
    public class AudioMixerGroup : Object { }
}
