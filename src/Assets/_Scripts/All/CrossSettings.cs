/*
 * Static members keep battle setup, banners, names and opponent stats across scene loads, because
 * static state is not tied to any scene object. PlayerName and OpponentName start with fixed
 * defaults.
 */
using Assets._Scripts.Data;
using UnityEngine;

namespace Assets._Scripts.All
{
    public static class CrossSettings
    {
        public static GameSettings BattleSettings { get; set; }
        public static Sprite PlayerBanner { get; set; }
        public static Sprite OpponentBanner { get; set; }
        public static int OpponentLevel { get; set; }
        public static int OpponentWins { get; set; }
        public static int OpponrntBattleRate { get; set; }
        public static string PlayerName = "Player";
        public static string OpponentName = "Opponent";
        public static string RoomName { get; set; }
        public static bool isGameReturn = false;
    }
}
