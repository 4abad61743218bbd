/*
 * Plays positional sound effects through a fixed pool of AudioSource components that it creates on
 * its own GameObject. A request by tag creates a PlayAudio entry in a managed list, and
 * TryPlayAudio gives it a source if the listener is in range and GetFre's priority rule allows it.
 * Each frame, Update rescales or releases playing sources by listener distance. While any source
 * is free, it then retries waiting entries in priority order, seeking each clip to the time
 * already elapsed since the request. Entries past their end time are dropped, and the volume
 * settings follow the Save singleton.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets._Scripts.All;
using UnityEngine;

namespace Assets._Scripts.AudioControl
{
    public class AudioPlayer : MonoBehaviour , IAudioPlayer
    {
        #region StaticSingletone

        /// <summary>
        /// Set in Awake, so callers reach the AudioPlayer that woke last.
        /// </summary>
        public static IAudioPlayer Instance;
        #endregion

        /// <summary>
        /// Order value that marks a tag as limited to one start per 0.2 seconds (see
        /// GetPlayObject), and that makes GetFre's priority check stricter.
        /// </summary>
        public int stepIndex = 10;
        public AudioSettings[] audioSettings;
        public AudioSource[] musicAudioSources;
        
        /// <summary>
        /// Maps each pooled source to the entry it plays, or to null when the source is free. Awake
        /// adds every key, and nothing removes them.
        /// </summary>
        private readonly KeyValueList<AudioSource, PlayAudio> _playAudios = new KeyValueList<AudioSource, PlayAudio>();
        private AudioSettings _defaultSettings;
        private AudioSource[] _audioSources;
        /// <summary>
        /// Every requested sound that has not yet passed its end time, whether it is playing or
        /// waiting for a source.
        /// </summary>
        private List<PlayAudio> _managedAudios;
        private Dictionary<string, AudioData> _audioDatas;
        private Transform _audioListener;
        /// <summary>
        /// Kept squared so that distances can be compared with sqrMagnitude, without a square root.
        /// </summary>
        private float _maxPlaySqrDistance;
        /// <summary>
        /// Copy of the settings curve with its key times squared in Awake, so it can be evaluated
        /// on a squared-distance ratio.
        /// </summary>
        private AnimationCurve _volumeCurve;
        private readonly AudioSorter _audioSorter = new AudioSorter();

        /// <summary>
        /// Each music source's volume at Awake: the base that MusicVolume scales.
        /// </summary>
        private float[] _musicDefaultVolume;
        // Music starts at full volume: the music sources play at their own volume until it is set.
        private float _musicVolume = 1;
        private float _soundsVolume;
     
        /// <summary>
        /// Pool index at which GetFre starts applying its priority check; for example, 10 sources
        /// at poolRate 0.6 give 6.
        /// </summary>
        private int _criticalCount;
        
        public float MusicVolume
        {
            get { return _musicVolume; }
            set
            {
                if (_musicVolume == value)
                    return;
                _musicVolume = value;
                for (int i = 0; i < musicAudioSources.Length; i++)
                {
                    // Until Awake records the base volumes there is nothing to scale, so only the
                    // stored value changes.
                    if (_musicDefaultVolume == null)
                        continue;
                    // For example, a source authored at 0.8 plays at 0.4 with MusicVolume 0.5.
                    musicAudioSources[i].volume = _musicDefaultVolume[i]*_musicVolume;
                }
            }
        }

        /// <summary>
        /// Multiplied into every effect volume in CalculateVolume. At zero or below, Update starts
        /// no waiting sounds.
        /// </summary>
        public float SoundsVolume{ get; set; }

        /// <summary>
        /// Returns null when the tag yields no entry. Otherwise it returns the entry even if no
        /// source was free, and the entry's volume follows the transform's position each frame.
        /// </summary>
        PlayAudio IAudioPlayer.PlayOnObject(Transform @object, string playTag)
        {
            var playAudio = GetPlayObject(playTag);
            if (playAudio == null)
                return null;
            playAudio.isStaticPosition = false;
            playAudio.objectPosition = @object;
            TryPlayAudio(playAudio);
            return playAudio;
        }

        /// <summary>
        /// Same as PlayOnObject, but the entry stays at a fixed world position.
        /// </summary>
        PlayAudio IAudioPlayer.PlayInPosition(Vector3 position, string playTag)
        {
            var playAudio = GetPlayObject(playTag);
            if (playAudio == null)
                return null;
            playAudio.isStaticPosition = true;
            playAudio.objectPosition = null;
            playAudio.staticPosition = position;
            TryPlayAudio(playAudio);
            return playAudio;
        }

        /// <summary>
        /// Frees the entry's pooled source and stops it, then drops the entry so Update will not
        /// start it again.
        /// </summary>
        void IAudioPlayer.Kill(PlayAudio playAudio)
        {
            if (playAudio == null)
                return;
            if (playAudio.source)
            {
                _playAudios[playAudio.source] = null;
                playAudio.source.Stop();
            }
            _managedAudios.Remove(playAudio);
        }

        private int _index;
        private bool TryPlayAudio(PlayAudio playAudio)
        {
            // When the sound is out of range or muted, no source is taken and the entry stays
            // managed.
            var volume = CalculateVolume(playAudio);
            if (volume <= 0)
                return false;
            var source = GetFre(playAudio);
            // No source now: the entry stays managed and Update retries it until its endTime.
            if (source == null)
                return false;
            source.clip = playAudio.audioData.CurrentClip;
            // Joins the clip at the time already elapsed since the request; for example, a request
            // made 0.5 s ago on a 2 s clip starts at 0.5 s. The cap at length minus 0.01 keeps the
            // seek inside the clip.
            source.time = Mathf.Min(Time.time - playAudio.startTime, source.clip.length - 0.01f);
            playAudio.source = source;
            // Links the entry and the source both ways, so Update and Kill can find either from
            // the other.
            _playAudios[source] = playAudio;
            source.volume = volume;
            source.Play();
            return true;
        }

        private void Awake()
        {
            Instance = this;
            // The first settings asset supplies the pool size, range and curve for all sounds.
            // Later assets only add sound entries.
            _defaultSettings = audioSettings[0];
            
            _maxPlaySqrDistance = _defaultSettings.maxPlayDictance * _defaultSettings.maxPlayDictance;

            // Squaring the key times lets the curve, evaluated on the squared ratio, give what the
            // authored curve gives on the plain ratio. For example, a key at 0.5 moves to 0.25,
            // which is what 20 of 40 units gives as 400/1600.
            _volumeCurve = new AnimationCurve(_defaultSettings.volume.keys);
            var keys = _volumeCurve.keys;
            for (int i = 0; i < keys.Length; i++)
                keys[i].time *= keys[i].time;
            _volumeCurve.keys = keys;
            
            _criticalCount = (int)(_defaultSettings.audioSourceCount * _defaultSettings.poolRate);
   
            // Requires an AudioListener in the scene; without one, this line throws.
            _audioListener = FindObjectOfType<AudioListener>().transform;
            
            _managedAudios = new List<PlayAudio>(100);

            _audioSources = new AudioSource[_defaultSettings.audioSourceCount];
            for (var i = 0; i < _defaultSettings.audioSourceCount; i++)
            {
                // Each pooled source is a component on this GameObject and starts stopped and
                // free.
                _audioSources[i] = gameObject.AddComponent<AudioSource>();
                _audioSources[i].Stop();
                _playAudios.Add(_audioSources[i], null);
            }
            
            _audioDatas = new Dictionary<string, AudioData>(90);
            for(var i = 0; i < audioSettings.Length; i++)
            for (var j = 0; j < audioSettings[i].AudioDatas.Count; j++)
            {
                // Entries without a useTag cannot be requested, so they are skipped. A tag that
                // repeats within or across the settings makes Dictionary.Add throw.
                if (string.IsNullOrEmpty(audioSettings[i].AudioDatas[j].useTag))
                    continue;
                _audioDatas.Add(audioSettings[i].AudioDatas[j].useTag, audioSettings[i].AudioDatas[j]);
            }

            // Base volumes are recorded before MusicVolume is first set below.
            _musicDefaultVolume = new float[musicAudioSources.Length];
            for (int i = 0; i < musicAudioSources.Length; i++)
                _musicDefaultVolume[i] = musicAudioSources[i].volume;

            // The volumes follow the saved settings, and the settings panel's changes to them.
            SoundsVolume = Save.Instance.Sound;
            MusicVolume = Save.Instance.Music;
            Save.Instance.OnSoundSwithChange += OnSoundChange;
            Save.Instance.OnMusicSwithChange += OnMusicChange;
        }

        private void OnSoundChange(float value) { SoundsVolume = value; }
        private void OnMusicChange(float value) { MusicVolume = value; }

        private void OnDestroy()
        {
            // Unsubscribing keeps Save from calling back into a destroyed player.
            Save.Instance.OnSoundSwithChange -= OnSoundChange;
            Save.Instance.OnMusicSwithChange -= OnMusicChange;
        }

        private float _nextClearTime;
        private void Update()
        {
            // Every 3 seconds, sweeps out expired entries, including ones still waiting for a
            // source.
            if (_nextClearTime < Time.time)
            {
                _nextClearTime = Time.time + 3;
                _index = 0;
                for (; _index < _managedAudios.Count; _index++)
                {
                    if (_managedAudios[_index].endTime > Time.time)
                        continue;
                    RemoveAt(_index);
                    // RemoveAt shifts the later items down, so the index steps back to visit the
                    // next one.
                    _index--;
                }
            }
            
            // Assigned inside the condition below and reused for the else branch.
            float volume = 0;
            for (_index = 0; _index < _playAudios.Count; _index++)
            {
                if (_playAudios.Values[_index] == null)
                    continue;
                // Each frame, a source is stopped and released when its sound ends or leaves hearing
                // range. Otherwise its volume follows the listener distance.
                if (_playAudios.Values[_index].endTime <= Time.time || (volume = CalculateVolume(_playAudios.Values[_index])) <= 0)
                {
                    _playAudios.Keys[_index].Stop();
                    // An entry that went out of range stays in _managedAudios with no source, so a
                    // later frame can start it again while it is back in range and before its end
                    // time.
                    _playAudios.Values[_index].source = null;
                    _playAudios.Values[_index] = null;
                }
                else
                    _playAudios.Keys[_index].volume = volume;
            }
            


            // While muted, the sweep above still runs, but no waiting sound starts.
            if (SoundsVolume <=0)
                return;
            
            // With every source busy, this frame makes no retry.
            if(!_playAudios.Values.Exists(pa => pa == null))
                return;
            
            // AudioSorter puts lower order values first, so higher-priority waiting sounds are
            // offered sources first.
            _managedAudios.Sort(_audioSorter);
            
            for (_index = 0; _index < _managedAudios.Count; _index++)
            {
                var playAudio = _managedAudios[_index];
                if (playAudio.endTime <= Time.time )
                {
                    RemoveAt(_index);
                    _index--;
                }
                
                else if(!playAudio.IsPlay)
                {
                    var isPlay = TryPlayAudio(playAudio);
                    // The first entry that cannot start ends the pass for this frame, so entries
                    // sorted after it keep waiting.
                    if (!isPlay)
                        return;
                }
            }
        }

        private ushort _lastMinOrder;
        private int _lastFrame;

        /// <summary>
        /// Smallest order among the playing entries, computed at most once per frame. Free sources
        /// count as ushort.MaxValue, so with the whole pool free the result is 65535.
        /// </summary>
        private ushort MinOrderInPlayList
        {
            get
            {
                if (_lastFrame == Time.frameCount)
                    return _lastMinOrder;
                _lastFrame = Time.frameCount;
                return _lastMinOrder = _playAudios.Values.Min(pa=>pa!=null?pa.audioData.order:ushort.MaxValue);
            } 
        }
        
        
        /// <summary>
        /// Returns null for an empty or unknown tag, for data with no clips or a null clip, or for
        /// a stepIndex-ordered tag that a playing entry started less than 0.2 s ago. Otherwise it
        /// picks a random clip, sets the time window from that clip's length and adds the entry to
        /// _managedAudios.
        /// </summary>
        private PlayAudio GetPlayObject(string playTag)
        {
            if (string.IsNullOrEmpty(playTag))
                return null;
            if (!_audioDatas.Keys.Contains(playTag))
            {
                Debug.LogError("_audioDatas.Keys dont contain tag "+playTag);
                return null;
            }
            var audioData = _audioDatas[playTag];
            if (audioData.clips.Length == 0)
            {
                Debug.LogError(playTag+" clips.Length = 0");
                return null;
            }

            var audioClip = audioData.NextClip;
            if (audioClip == null)
            {
                Debug.LogError(playTag + " empty");
                return null;
            }
            
            if (audioData.order == stepIndex)
            {
                // Only entries that currently hold a source are checked.
                foreach (var playObject in _playAudios.Values)
                    if (playObject!= null && playObject.audioData.useTag == playTag && Time.time - playObject.startTime < 0.2f)
                        return null;
            }

            var playAudio = new PlayAudio()
            {
                audioData = audioData,
                startTime = Time.time,
                endTime = Time.time + audioClip.length,
            };
            _managedAudios.Add(playAudio);
            return playAudio;
        }

        /// <summary>
        /// Clears the map slot of the entry's source before the entry leaves the list.
        /// </summary>
        private void RemoveAt(int index)
        {
            if (_managedAudios[index].source)
                _playAudios[_managedAudios[index].source] = null;
            _managedAudios.RemoveAt(index);
        }
        
        /// <summary>
        /// For example, with max distance 40 (1600 squared) and the listener 20 away: 400/1600 =
        /// 0.25, scaled by the clip's startVolume and the sounds volume.
        /// </summary>
        private float CalculateVolume(PlayAudio playAudio)
        {
            var sqrDistance = (_audioListener.position - playAudio.Posotion).sqrMagnitude;
            // At or beyond the maximum distance the result is 0, which callers treat as inaudible.
            if (sqrDistance >= _maxPlaySqrDistance)
                return 0;
            return SoundsVolume * _volumeCurve.Evaluate(sqrDistance/_maxPlaySqrDistance) * playAudio.audioData.startVolume;
        }

        /// <summary>
        /// Scans the pool in order for a source that is free or whose entry is now out of range;
        /// that entry loses its source and keeps waiting. If the scan reaches _criticalCount, the
        /// request must outrank the playing entries: ordinary sounds need an order at most the
        /// minimum playing order, and stepIndex sounds need a strictly lower one. For example, with
        /// a minimum of 3, an ordinary order-3 request goes on, and an order-3 stepIndex request
        /// gets null.
        /// </summary>
        private AudioSource GetFre(PlayAudio playAudio)
        {
            for (var i = 0; i < _playAudios.Count; i++)
            {
                if (i == _criticalCount)
                {
                    if( (stepIndex == playAudio.audioData.order && playAudio.audioData.order >= MinOrderInPlayList) || (stepIndex != playAudio.audioData.order && playAudio.audioData.order > MinOrderInPlayList))
                        return null;
                }
                if (_playAudios.Values[i] == null)
                    return _playAudios.Keys[i];
                var volume = CalculateVolume(_playAudios.Values[i]);
                if (volume <= 0)
                {
                    _playAudios.Values[i].source = null;
                    return _playAudios.Keys[i];
                }
            }
            return null;
        }
    }
}
