 /*
  * Describes one playable sound: the tag callers request it by, a priority order (0 is highest),
  * its clip variants and a start volume. NextClip picks a random variant, and CurrentClip returns
  * the last one picked.
  */
 using System;
 using UnityEngine;
 
 namespace Assets._Scripts.AudioControl
{
    [Serializable]
    public class AudioData
    {
        public string name;
        public string useTag;
        [Header("0 - max priority")]
        public ushort order;
        public AudioClip[] clips;
        private int _currentIndex;
        [Range(0f, 1f)] public float startVolume = 1f;

        public AudioClip NextClip
        {
            get
            {
                // Integer Random.Range excludes the upper bound, so the index always falls inside
                // the array when clips is not empty.
                _currentIndex = UnityEngine.Random.Range(0, clips.Length);
                return CurrentClip;
            }
        }
        public AudioClip CurrentClip
        {
            get
            {
                if (clips.Length == 0)
                    return null;
                return clips[_currentIndex];
            }
        }
    }
}
