/*
 * Tracks which quest group names the player has already seen, across sessions. The static
 * constructor loads the seen names from PlayerPrefs as one '|'-separated string; groups register
 * their names for this session with AddCurrentQuestName, IsNew and NowManyIsNew compare against
 * the seen list, and SeveName appends a name and writes the list back.
 */
using UnityEngine;

namespace MainMenu.AdditionsToQuest
{
    public static class GroupNameSave
    {
        const string SAVE_KEY = "Save_QuestGroup";

        static System.Collections.Generic.List<string> curName;
        static System.Collections.Generic.List<string> loadName;

        static GroupNameSave()
        {
            curName = new System.Collections.Generic.List<string>();
            loadName = new System.Collections.Generic.List<string>();

            if (PlayerPrefs.HasKey(SAVE_KEY))
            {
                var saved = PlayerPrefs.GetString(SAVE_KEY);
                // A saved name containing '|' would come back as several names.
                loadName.AddRange(saved.Split('|'));
            }
        }

        public static void AddCurrentQuestName(string name)
        {
            if (!curName.Contains(name))
            {
                curName.Add(name);
            }
        }

        public static bool IsNew(string name)
        {
            if (!loadName.Contains(name))
            {
                return true;
            }

            return false;
        }

        public static void SeveName(string name)
        {
            if (!loadName.Contains(name))
            {
                loadName.Add(name);
                Save();
            }
        }

        /// <summary>
        /// Runs only right after SeveName adds a name, so loadName has at least one element; names
        /// A, B and C are stored as "A|B|C".
        /// </summary>
        static void Save()
        {
            string joined = loadName[0];

            for (int i = 1; i < loadName.Count; i++)
            {
                joined += string.Format("|{0}", loadName[i]);
            }

            PlayerPrefs.SetString(SAVE_KEY, joined);
        }
        public static int NowManyIsNew()
        {
            int counter = 0;
            foreach(var item in curName)
            {
                if(!loadName.Contains(item))
                {
                    counter++;
                }
            }

            return counter;
        }
    }
}
