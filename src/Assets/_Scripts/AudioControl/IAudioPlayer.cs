using UnityEngine;

namespace Assets._Scripts.AudioControl
{
    /// <summary>
    /// Plays tagged sounds; AudioPlayer.Instance is the one in the scene.
    /// </summary>
    public interface IAudioPlayer
    {
        PlayAudio PlayOnObject(Transform @object, string playTag);
        PlayAudio PlayInPosition(Vector3 position, string playTag);
        void Kill(PlayAudio playAudio);
    }
}
