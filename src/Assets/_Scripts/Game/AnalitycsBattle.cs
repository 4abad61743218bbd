using UnityEngine;

namespace Assets._Scripts.Game
{
    /// <summary>
    /// Collects a battle's analytics: the bot's quality and the battle time are kept until the end
    /// of the battle is set, which reports them together. No analytics service is part of the
    /// game's code, so the report goes to the log.
    /// </summary>
    public class AnalitycsBattle
    {
        public static readonly AnalitycsBattle Instance = new AnalitycsBattle();

        public enum LevelPlayState
        {
            Won,
            Lost,
            Skip
        }

        private int _battleTime;
        private string _botQuality;

        public int BattleTime { get { return _battleTime; } }

        public void SetBattleTime(int seconds)
        {
            _battleTime = seconds;
        }

        public void SetBotQuality(string quality)
        {
            _botQuality = quality;
        }

        public void SetLevelPlayState(LevelPlayState state)
        {
            Debug.Log(string.Format("Battle analytics: {0} after {1} s, bot quality {2}", state, _battleTime, _botQuality ?? "none"));
        }
    }
}
