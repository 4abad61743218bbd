/*
 * Offline opponent that spends its own coins and battle points on buildings and answers the
 * player's buildings with counters. Init picks the opponent race's build list; after a one-second
 * delay it sorts that list by gold and subscribes to coin updates. Each bot coin update rebuilds
 * the affordable list. Once there are enough options or a queued counter, Build deducts the price
 * and places a building. Every player building that spawns may queue a counter taken from the
 * inspector tables. Difficulty comes from stored win statistics: it limits what the bot may buy
 * and, at the lowest level, cuts the HP of the bot's spawned units.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets._Scripts.All;
using UnityEngine;
using Assets._Scripts.Game.ControllComponents;
using Assets._Scripts.Game.GamePlayer;
using Assets._Scripts.Game.HexPathfinding;
using Assets._Scripts.Data;
using Assets._Scripts.Game;
using Assets._Scripts.Game.Ui;

namespace Assets._Scripts.Game.OfflineMod
{

	/// <summary>
	/// One string per race, holding comma-separated indices into that race's ContrUnits list.
	/// </summary>
	[Serializable]
	public class V5Race
	{
		public string		human;
		public string		naga;
		public string		nature;
		public string		undead;
		public string		orc;
	}

	[Serializable]
	public class ContrUnits
	{

		public string		keyUnit;
		public string		nameUnit;
		public V5Race		contrUnits;

		/// <summary>
		/// Orc, and any race not listed, fall through to an empty string, which OnSpawnObjectInGame
		/// treats as having no counter.
		/// </summary>
		public string GetContrUnitsId (UserData.RaceType _raceType) {

			switch(_raceType){

			case UserData.RaceType.Human:
				return contrUnits.human;
			case UserData.RaceType.Nature:
				return contrUnits.nature;
			case UserData.RaceType.Naga:
				return contrUnits.naga;
			case UserData.RaceType.Undead:
				return contrUnits.undead;
			}

			return string.Empty;
		}
	}

	public class GameBot : Bot
    {
        #region Init Data
        /// <summary>
        /// Command ids: coin updates for 0 are ignored, and every purchase and spawn uses 1.
        /// </summary>
        private const byte PlayerId = 0;
        private const byte BotId = 1;

        private BotQuality current_quality;

        [Header ("Human")]
        public List<ContrUnits>	listHumanContrUnits = new List<ContrUnits>();
		
		[Header ("Naga")]
		public List<ContrUnits>	listNagaContrUnits = new List<ContrUnits>();

		[Header ("Nature")]
		public List<ContrUnits>	listNatureContrUnits = new List<ContrUnits>();

		/// <summary>
		/// Counter table for the player's race, searched by building name when a player building
		/// appears.
		/// </summary>
		private List<ContrUnits>listContrUnits_player = new List<ContrUnits>();
		/// <summary>
		/// Counter table for the bot's race; the indices in counter strings point into this list.
		/// </summary>
		private List<ContrUnits>listContrUnits_bot = new List<ContrUnits>();

		[Space(15)]
        public AnimationCurve BuildCountIncrease;
        public string[] HumanRace;
        public string[] NatureRace;
        public string[] NagaRace;

        /// <summary>
        /// Opponent units for the race's names, sorted by ascending gold once the delayed setup
        /// runs.
        /// </summary>
        private Unit[] _buildList;
        private Economic _economic;
        #endregion

        #region CoinSpawnData

        private float startTime;
        /// <summary>
        /// Index into the sorted _buildList whose price is the coin threshold; it also sets how
        /// many affordable options are needed before buying.
        /// </summary>
        private int _nextCount = 4;

        /// <summary>
        /// Units that are unlocked and affordable right now, rebuilt on each qualifying coin
        /// update.
        /// </summary>
        private List<Unit> _availableBuildList = new List<Unit>();
        /// <summary>
        /// Counters queued in response to player buildings; they are tried before regular
        /// purchases.
        /// </summary>
        private List<Unit> availablePriorityBuildList = new List<Unit>();
        /// <summary>
        /// Set during Build so that coin changes caused by the purchase itself do not start another
        /// purchase.
        /// </summary>
        private bool isLock;
        #endregion

        /// <summary>
        /// Fewer than 6 recorded wins (or no record, which counts as 1) gives AbsoluteEasy.
        /// Otherwise WinRate is clamped to -4..4 and cast, so a rate of 7 gives AbsoluteHard (4)
        /// and 0 gives Normal.
        /// </summary>
        public static BotQuality GetBotQuality()
        {
            if (PlayerPrefs.GetInt("Statistic_CountOfWins", 1) < 6)
            {
                return BotQuality.AbsoluteEasy;
            }

            var rate = PlayerPrefs.GetInt("WinRate", 0);

            if (rate > 4)
            {
                rate = 4;
            }

            if (rate < -4)
            {
                rate = -4;
            }

            return (BotQuality ) rate;
        }

        #region Sort building
        private DataSortRule _sortRule = new DataSortRule();

        /// <summary>
        /// Orders units by ascending gold price; equal prices compare as 0.
        /// </summary>
        private class DataSortRule : IComparer<Unit>
        {
            public int Compare(Unit x, Unit y)
            {
                if (x.UnitData.gold < y.UnitData.gold) return -1;
                if (x.UnitData.gold > y.UnitData.gold) return 1;
                return 0;
            }
        }
        #endregion

        /// <summary>
        /// Tied to MonoBehaviour.enabled, so pausing also stops Unity's per-frame callbacks on this
        /// component.
        /// </summary>
        public override bool IsPlay
        {
            get { return enabled; }
            protected set { enabled = value; }
        }

        public override void Play()
        {
            enabled = true;
        }

        public override void Pause()
        {
            enabled = false;
        }

        #region magic
        /// <summary>
        /// Any opponent race other than Human, Nature or Naga throws here, before any subscription
        /// is made.
        /// </summary>
        public override void Init()
        {
            base.Init();

            startTime = Time.time;

            string[] unitsNamesInRace = null;

            switch (CrossSettings.BattleSettings.Opponent.Race)
            {
                case UserData.RaceType.Human:
                    unitsNamesInRace = HumanRace;
                    break;
                case UserData.RaceType.Nature:
                    unitsNamesInRace = NatureRace;
                    break;
                case UserData.RaceType.Naga:
                    unitsNamesInRace = NagaRace;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

			// Установка контр юнитов

			listContrUnits_player = GetContrUnitsAtRace(CrossSettings.BattleSettings.Player.Race);
			// Either list is null for races that have no inspector table.
			listContrUnits_bot = GetContrUnitsAtRace(CrossSettings.BattleSettings.Opponent.Race);

            // The array is sized now but filled only by the delayed callback. Coin handling reads
            // it, and that handling is subscribed in the same callback, so it never sees the
            // unfilled array.
            _buildList = new Unit[unitsNamesInRace.Length];

            // Магия
            Feature.Invoke(1f, () =>
            {
                //генерацция билдов
                for (int i = 0; i < unitsNamesInRace.Length; i++)
                {
                    // Throws if a race name is missing from the opponent's unit dictionary.
                    _buildList[i] = CrossSettings.BattleSettings.Opponent.Units[unitsNamesInRace[i]];
                }

                //сортировка
                Array.Sort(_buildList, _sortRule);

                //экономка
                _economic = FindObjectOfType<Economic>();
                // Subscribed only after the sort, so OnCoinCountUpdate can rely on _buildList
                // being ordered by gold.
                _economic.OnCoinCountUpdate += OnCoinCountUpdate;
            });

            // Subscribed immediately, so the bot's own spawns and the player's spawns are handled
            // from the start.
            NetServices.Instance.OnSpavnObject += OnSpawnObjectInGame;

            current_quality = GetBotQuality();

            AnalitycsBattle.Instance.SetBotQuality(current_quality.ToString());
        }

        /// <summary>
        /// Only at AbsoluteEasy. With a win count of 1, or no record at all, HP becomes 20%; with 2
        /// wins, 50%; with 3, 80%; with 4, 90%; with 5 or more, HP is unchanged. Target.Hp is set
        /// to the same value so that both components agree.
        /// </summary>
        private void QualitySpawnObject(GameObject _go)
        {
            if (current_quality != BotQuality.AbsoluteEasy) { return; }


            var _target = _go.GetComponent <Target> ();
            var _objectStats = _go.GetComponent <ObjectStats> ();

            // Each test reads the stored count again. Once the key exists its value ignores the
            // different defaults, so with 3 stored wins the first two tests fail and the third
            // applies 0.8.
            if (PlayerPrefs.GetInt("Statistic_CountOfWins", 1) == 1)
            {
                // чем ниже процент тем слабее бот
                _objectStats.Hp = _objectStats.Hp * 0.20f;
                _target.Hp = _objectStats.Hp;

            }else if (PlayerPrefs.GetInt("Statistic_CountOfWins", 2) == 2)
            {
                _objectStats.Hp = _objectStats.Hp * 0.5f;
                _target.Hp = _objectStats.Hp;
            }else if (PlayerPrefs.GetInt("Statistic_CountOfWins", 3) == 3)
            {
                _objectStats.Hp = _objectStats.Hp * 0.8f;
                _target.Hp = _objectStats.Hp;
            }else if (PlayerPrefs.GetInt("Statistic_CountOfWins", 4) == 4)
            {
                _objectStats.Hp = _objectStats.Hp * 0.9f;
                _target.Hp = _objectStats.Hp;
            }
        }

        private void OnSpawnObjectInGame(GameObject _go)
        {
			var _target = _go.GetComponent<Target>();

            if (_target == null) {
				return;
			}


            // The bot's own non-building spawns are weakened; its buildings and everything else it
            // spawns are left alone.
            if (_target.CommandId == BotId)
			{
			    if (!_target.IsBuilding)
			    {
                    QualitySpawnObject(_go);
                }
				return;
			}


			if (!_target.IsBuilding) {
				return;
			}
            // Unity appends "(Clone)" to instantiated names, so it is stripped to get the key for
            // the player's unit dictionary.
            var _objectStats_player = CrossSettings.BattleSettings.Player.Units[_target.name.Replace("(Clone)", string.Empty)];
            // The player unit's linkedKey is compared against nameUnit in the player's counter
            // table.
            var _contrUnit = FindContrUnitsAtPlayer(_objectStats_player.UnitData.linkedKey);

            if (_contrUnit == null)
            {
                return;
            }

            var counterIds = _contrUnit.GetContrUnitsId(CrossSettings.BattleSettings.Opponent.Race);

            if (string.IsNullOrEmpty(counterIds)) {
                return;
            }
			 
            var unitsId = ConvertContrUnitsId_ToUnitsName (counterIds, CrossSettings.BattleSettings.Opponent.Units, listContrUnits_bot);

            if (unitsId.Length == 0)
                return;

			// One counter is picked uniformly from the converted keys and queued; repeated player
			// buildings can queue duplicates.
			availablePriorityBuildList.Add (CrossSettings.BattleSettings.Opponent.Units[unitsId[UnityEngine.Random.Range(0, unitsId.Length)]]);

			OnUpdateAvailableList ();
        }

        /// <summary>
        /// Reacts only to the bot's coins and not during a purchase. It exits early when the coins
        /// are below the price of the _nextCount-th cheapest unit and no counter is queued.
        /// </summary>
        private void OnCoinCountUpdate(byte commandId, float coin)
        {
            if (commandId == PlayerId || isLock)
                return;

            

            if (coin < _buildList[_nextCount].UnitData.gold && availablePriorityBuildList.Count == 0)
                return;

            GenerateBuildList();

            OnUpdateAvailableList();
        }

        /// <summary>
        /// A unit is kept only when it is unlocked and both its battle-point and gold costs fit the
        /// bot's current totals.
        /// </summary>
        private void GenerateBuildList()
        {
            _availableBuildList.Clear();

            for (int i = 0; i < _buildList.Length; i++)
            {
                if (!_buildList[i].isUnlock || _buildList[i].UnitData.battlePoint > _economic.CommandBattlePoints[BotId] ||
                    _buildList[i].UnitData.gold > _economic.CommandCoins[BotId])
                    continue;

                _availableBuildList.Add(_buildList[i]);
            }
        }

        /// <summary>
        /// Waits until at least _nextCount options are affordable, unless a counter is queued; a
        /// queued counter is tried first.
        /// </summary>
        private void OnUpdateAvailableList()
        {
            if (isLock)
                return;

            if (_availableBuildList.Count < _nextCount && availablePriorityBuildList.Count == 0)
                return;
            

            // Example: at 2 minutes, if the curve gives 1, Random.Range(3, 5) yields 3 or 4. The
            // result is clamped to 1..length-1, so it stays a valid _buildList index for the coin
            // check.
            _nextCount = Mathf.Clamp(UnityEngine.Random.Range(3, 4 + (int) BuildCountIncrease.Evaluate((Time.time - startTime) / 60)), 1, _buildList.Length - 1);

            bool waitForCounter = false;
            Unit spawnBuild = null;

            if (availablePriorityBuildList.Count > 0)
            {
                spawnBuild = availablePriorityBuildList.Some();

                if (!IsCostAccess(spawnBuild))
                {
                    // An unaffordable counter that passes the quality filter and already fits the
                    // battle points sets waitForCounter. The regular purchase is then skipped, so
                    // gold is saved for the counter.
                    if (IsBotQualityAccess(spawnBuild))
                    {
                        waitForCounter = IsBPPriorityAccess(spawnBuild);
                    }

                    spawnBuild = null;
                }
            }

            if (spawnBuild == null && _availableBuildList.Count > 0 && !waitForCounter)
            {
                spawnBuild = _availableBuildList.Some();
                
                if (!IsCostAccess(spawnBuild))
                {
                    spawnBuild = null;
                }
            }

            if (spawnBuild == null)
                return;

            Build(spawnBuild);
        }

        /// <summary>
        /// Removes the unit from both lists, writes the reduced coin and battle-point totals, then
        /// places the building at a cell from the grid.
        /// </summary>
        private void Build(Unit _spawnBuild)
        {
            isLock = true;

            RemoveAvailableUnit(_spawnBuild);

            // The new total is truncated to int before it is stored.
            _economic.ChangeCommandCoins(BotId, (int)(_economic.CommandCoins[BotId] - _spawnBuild.UnitData.gold));
            _economic.ChangeCommandBattlePoints(BotId, (int)(_economic.CommandBattlePoints[BotId] - _spawnBuild.UnitData.battlePoint));

            BuildingSpawnInRandomePlace(_spawnBuild.UnitData, BotId);

            isLock = false;
        }
		
		/// <summary>
		/// Linear search that returns the first entry with a matching name, or null.
		/// </summary>
		private ContrUnits FindContrUnitsAtPlayer(string _nameBuilding) {

			foreach (ContrUnits _data in listContrUnits_player) {
				if (_data.nameUnit == _nameBuilding) {
					return _data;
				}
			}
			return null;
		}
		
		
		/// <summary>
		/// Returns the inspector list for Human, Nature or Naga, and null for any other race.
		/// </summary>
		private List<ContrUnits> GetContrUnitsAtRace(UserData.RaceType _race){

			switch(_race){
			case UserData.RaceType.Human:
				return listHumanContrUnits;
			case UserData.RaceType.Nature:
				return listNatureContrUnits;
			case UserData.RaceType.Naga:
				return listNagaContrUnits;
			}
			return null;
		}

		// Конвертирование контр id в имя юнита

		private string[] ConvertContrUnitsId_ToUnitsName (string _ids, Dictionary<string, Unit> _unitsDatabase, List<ContrUnits> _listContrUnits) {

			// Example: "2,5" gives indices 2 and 5 into the bot's table. Each entry's nameUnit is
			// looked up in the opponent units and its linkedKey is returned. A non-numeric part
			// throws in Parse.
			string[] split = _ids.Split(new char[] { ',' });

			string[] units = new string[split.Length];

			for(int i = 0; i < split.Length; i++){

				ContrUnits _contr = _listContrUnits[System.Int32.Parse(split[i])];
				
				units[i] = _unitsDatabase[_contr.nameUnit].UnitData.linkedKey;
			}

			return units;
		}


        /// <summary>
        /// Drops entries whose UnitData.key matches the bought unit from both the priority and the
        /// regular lists.
        /// </summary>
        private void RemoveAvailableUnit (Unit _unit) {

            for (int i = 0; i < availablePriorityBuildList.Count; i++)
            {
                if (availablePriorityBuildList[i].UnitData.key == _unit.key)
                {
                    availablePriorityBuildList.RemoveAt(i);
                }
            }

            for (int i = 0; i < _availableBuildList.Count; i++)
            {
                if (_availableBuildList[i].UnitData.key == _unit.key)
                {
                    _availableBuildList.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// True only when the quality filter allows the unit and both its gold and its battle
        /// points fit the bot's current totals.
        /// </summary>
        private bool IsCostAccess(Unit _unit)
        {
            if (!IsBotQualityAccess (_unit))
                return false;

            if (_unit.UnitData.gold > _economic.CommandCoins[BotId])
                return false;

            if (_unit.UnitData.battlePoint > _economic.CommandBattlePoints[BotId])
                return false;

            return true;
        }

        /// <summary>
        /// Checks battle points alone, so a counter that is short only of gold can be waited for.
        /// </summary>
        private bool IsBPPriorityAccess(Unit _unit)
        {
            if (_unit.UnitData.battlePoint > _economic.CommandBattlePoints[BotId])
                return false;

            return true;
        }

        /// <summary>
        /// AbsoluteEasy allows only units with no battle-point cost and under 450 gold; a 500-gold,
        /// 0-point unit reaches the final false. UltraEasy allows any unit with no battle-point
        /// cost, and every other level allows all units.
        /// </summary>
        private bool IsBotQualityAccess(Unit _unit)
        {
            if (current_quality == BotQuality.AbsoluteEasy)
            {
                if (_unit.UnitData.battlePoint > 0)
                {
                    return false;
                }
                if (_unit.UnitData.gold < 450)
                {
                    return true;
                }
            }
            else if (current_quality == BotQuality.UltraEasy)
            {
                if (_unit.UnitData.battlePoint > 0)
                {
                    return false;
                }
                return true;
            } else
            {
                return true;
            }
            return false;

        }
        #endregion

        /// <summary>
        /// The values match the clamped WinRate range, so GetBotQuality can cast the integer
        /// directly.
        /// </summary>
        public enum BotQuality
        {
            AbsoluteEasy = -4,
            UltraEasy= -3,
            VeryEasy= -2,
            Easy = -1,
            Normal = 0,
            Hard = 1,
            VeryHard = 2,
            UltraHard = 3,
            AbsoluteHard = 4
        }
    }
}
