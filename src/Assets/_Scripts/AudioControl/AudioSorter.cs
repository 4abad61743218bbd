/*
 * Orders PlayAudio entries by ascending audioData.order, so sorting puts priority 0 first; equal
 * orders compare as equal.
 */
using System.Collections.Generic;

namespace Assets._Scripts.AudioControl
{
    public class AudioSorter : IComparer<PlayAudio>
    {
        public int Compare(PlayAudio x, PlayAudio y)
        {
            if (x.audioData.order == y.audioData.order)
                return 0;
            if (x.audioData.order < y.audioData.order)
                return -1;
            return 1;
        }
    }
}
