using System.Collections.Generic;
using UnityEngine;

namespace Assets._Scripts.AudioControl
{
    /// <summary>
    /// Asset holding one group of sound entries, plus the pool size, hearing range,
    /// distance-to-volume curve and pool share that AudioPlayer reads from its first settings
    /// asset.
    /// </summary>
    [CreateAssetMenu(fileName = "AudioData", menuName = "Audio/AudioSettings", order = 1)]
    public class AudioSettings : ScriptableObject
    {
        public AnimationCurve volume;
        public List<AudioData> AudioDatas;
        public ushort audioSourceCount = 10;
        public float maxPlayDictance = 40;
        public float maxLoopPlayTime = 10;
        [Range(0f, 1f)] public float poolRate = 0.6f;
    }
}
