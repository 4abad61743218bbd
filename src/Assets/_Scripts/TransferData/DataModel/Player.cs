/*
 * Declares serializable data shapes for a player record: identity fields, two currencies, and
 * arrays of skills, talismans and races. Each race holds barracks and a castle. Barrack, Castle
 * and Skill declare no fields.
 */
using System;
using static UserData;

namespace Assets._Scripts.TransferData.DataModel
{
    [Serializable]
    class Player
    {
        public string Id;
        public int Lvl;
        public string Name;
        public string Device_id;
        public string Google_accaunt;
        public int Crystal;
        public int Gold;
        public Skill[] Skills;
        public Talisman[] Talismans;
        public Race[] Races;
    }

    [Serializable]
    class Race
    {
        public Barrack[] Barracks;
        public Castle Castle;
    }

    [Serializable]
    class Barrack
    {

    }

    [Serializable]
    class Castle
    {

    }

    [Serializable]
    class Talisman
    {
        /// <summary>
        /// ColorType resolves through the statically imported UserData.
        /// </summary>
        public ColorType TalismanType;
        public int Count;
    }

    class Skill
    {
        

    }
}
