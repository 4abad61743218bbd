/*
 * One requested sound: its data, its start-to-end time window, and either a fixed position or a
 * followed transform. A non-null source means it is currently playing.
 */
using UnityEngine;

namespace Assets._Scripts.AudioControl
{
    public class PlayAudio
    {
        public AudioSource source;
        public AudioData audioData;
        public float startTime;
        public float endTime;
        public bool isStaticPosition;
        public Vector3 staticPosition;
        public Transform objectPosition;
        
        public bool IsPlay => source != null;
        public Vector3 Posotion => isStaticPosition ? staticPosition : objectPosition.position;
    }
}
