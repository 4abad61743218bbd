/*
 * Keeps player progress and settings as JSON in one file under Application.persistentDataPath. The
 * static constructor loads the file, or defaults, into Instance and writes it straight back, so
 * the first access creates the file. Property setters update the lowercase public fields that
 * JsonUtility serializes and raise the matching change event. SaveProgress also adds up play time.
 */
using System;
using UnityEngine;
using Assets._Scripts;
using System.IO;

namespace Assets._Scripts
{
    [Serializable]
    public class Save
    {
        private const string FileName = "SaveData";
        /// <summary>
        /// Assigned only in the static constructor.
        /// </summary>
        public static readonly Save Instance;
        public int level;
        public int lastLevel;
        public int coin;
        public int pts;
        public float exp;

        /// <summary>
        /// Private and not marked for serialization, so it starts at 0 on each launch. The first
        /// save therefore adds all of Time.time since startup.
        /// </summary>
        float _lastSaveTime;
        public float gameTime;
        public float sound = 1;
        public float music = 1;
        public bool isVibro = true;
        
        /// <summary>
        /// Field initializers supply the defaults used when no file exists: sound 1, music 1,
        /// vibration on.
        /// </summary>
        public Save() { }
        static Save()
        {
            Instance = Init();
            Instance.SaveProgress();
        }
        #region ****    EVENT   ****

        public event Action<float> OnSoundSwithChange;
        public event Action<float> OnMusicSwithChange;
        public event Action<int> OnCoinCountChange;
        public event Action<int> OnLevelChange;
        public event Action<int> OnPtsChange;
        #endregion
        #region ****    DATA    ****

        public float Sound
        {
            get { return sound; }
            // Listeners are notified before the file is written.
            set { sound = value; if(OnSoundSwithChange != null) OnSoundSwithChange.Invoke(value); SaveProgress(); }
        }
        public float Music
        {
            get { return music; }
            set { music = value; if(OnMusicSwithChange != null) OnMusicSwithChange.Invoke(value); SaveProgress(); }
        }

        public int Coin
        {
            get { return coin; }
            // Sound, Music, Coin and Level save to disk on every change; Pts, Exp, LastLevel and IsVibro do not.
            set { coin = value; if (OnCoinCountChange != null) OnCoinCountChange.Invoke(coin); SaveProgress(); }
        }

        public int Level
        {
            get { return level; }
            set { level = value; if (OnLevelChange != null) OnLevelChange.Invoke(level); SaveProgress(); }
        }

        public float GameTime
        {
            get { return gameTime; }
            private set { gameTime = value; }
        }

        public float Exp
        {
            get { return exp; }
            set { exp = value; }
        }
        public int Pts
        {
            get { return pts; }
            // Pts raises its event but does not save.
            set { pts = value; if (OnPtsChange != null) OnPtsChange.Invoke(pts); }
        }
        public int LastLevel
        {
            get { return lastLevel; }
            set { lastLevel = value; }
        }
        public bool IsVibro
        {
            get { return isVibro; }
            set { isVibro = value; }
        }
        #endregion
        private static Save Init()
        {
            // Init and SaveProgress build the same path.
            var filePath = string.Format("{0}/{1}", Application.persistentDataPath, FileName);
            // When there is no file, a default object is returned. The static constructor then
            // saves it at once.
            if (!File.Exists(filePath))
            {
                return new Save();
            }
            using (var stream = new FileStream(filePath, FileMode.Open))
            {
                var reader = new StreamReader(stream);
                // JsonUtility fills only public and serializable fields, so _lastSaveTime and event
                // handlers are not read back.
                // A file left empty or cut short by a save the app was killed in gives the defaults.
                try { return JsonUtility.FromJson<Save>(reader.ReadToEnd()) ?? new Save(); }
                catch (Exception) { return new Save(); }
            }
        }

        public void SaveProgress()
        {
            // Saves at 10 s and 25 s of a session add 10 and then 15. gameTime is stored in the
            // file, so totals carry across launches.
            GameTime += Time.time - _lastSaveTime;
            _lastSaveTime = Time.time;
            var path = string.Format("{0}/{1}", Application.persistentDataPath, FileName);
            var result = JsonUtility.ToJson(this);
            // FileMode.Create overwrites any earlier file from the start.
            using (var stream = new FileStream(path, FileMode.Create))
            {
                var writer = new StreamWriter(stream);
                writer.Write(result);
                // The writer is never disposed, so without this Flush its buffered JSON would not
                // reach the file before the stream closes.
                writer.Flush();
            }
        }
    }
}
