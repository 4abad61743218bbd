/*
 * Runs the battle tab: it shows the player's race, rating and chest, searches for a match and
 * hands the chosen opponent to the battle scene. A search is tracked by curStatus, which moves
 * from Peace to Search to Found. Players with fewer than five wins go straight to a bot. The rest
 * join a server queue, and the Timer coroutine polls it every two seconds until a match is ready,
 * the queue breaks or the bot timeout hits. PreparationBattle then writes the room, names and both
 * unit sets to CrossSettings and loads the battle scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using MainMenu.AdditionsToUser;
using Assets._Scripts.Data;
using Assets._Scripts.Game.OfflineMod;

public class BattlePage : BasicPage
{


	#region LeftPanel
	[Header("Left Panel")]
	[SerializeField]
	private Image logoRaces;
	[SerializeField]
	private LocalUIText lebelNameRaces;
	[SerializeField]
	private Image previewRace;
	#endregion

	#region CenterPanel
	[Header("Center Panel")]

	[SerializeField]
	private UIPanelUserRating panelUserRating;
	[SerializeField]
	private UIButtonSearchGame buttonSearch;

	[Space(5)]

	[SerializeField]
	private GameObject panelStatusSearch;
	[SerializeField]
	private Text lebelStatusSearch;
	#endregion

	#region RightPanel

	[Header("Right Panel")]

	[SerializeField]
	PanelСhestBox panelСhestBox;

	#endregion

	#region Params
	/// <summary>
	/// The values double as indices into UIButtonSearchGame.listBack: Peace 0, Search 1, Found 2.
	/// </summary>
	private enum BPStatus {Peace, Search, Found}
	private BPStatus curStatus;
	/// <summary>
	/// Holds the latest queue status and room data. Timer reads the status each second, while
	/// WaitQueueResponse and ConnectBot write it.
	/// </summary>
	private WaitResponse waitResponse = new WaitResponse();

	/// <summary>
	/// Loop flag for Timer, cleared when the loop ends on a bot connection or a ready match.
	/// </summary>
	private bool isWait;
	/// <summary>
	/// Queue ticket from QueueAddResponse, sent back with every WaitQueue poll.
	/// </summary>
	private string turnKey;
	#endregion

	#region Tutorial
	[Header("Tutorial Settings")]
	[SerializeField]
	GameObject panelTutorial;
	#endregion

	public override void Show()
	{
		base.Show();

		panelUserRating.SetData();
		panelСhestBox.SetСhest();

		logoRaces.sprite = CoreMenu.myAddress.GetLogoRace(false);
		logoRaces.SetNativeSize();
		previewRace.sprite = CoreMenu.myAddress.GetLCharRace();
		previewRace.SetNativeSize();
		lebelNameRaces.Textlocalize = CoreMenu.CurrentRace.ToString();
		// The tutorial panel appears only for a player with fewer than two games and no wins, and
		// Button_Game hides it again.
		if (PlayerPrefs.GetInt("Statistic_GameCount", 0) < 2 && PlayerPrefs.GetInt("Statistic_CountOfWins", 0) < 1)
		{
			panelTutorial.SetActive(true);
		}
	}

	public override void Hide()
	{
		// Only an active Search is stopped; in Found the search state is left as it is.
		if (curStatus == BPStatus.Search)
			StopSearch();

		base.Hide();
	}

	public override void UIUpdate()
	{
		panelUserRating.SetData();
		panelСhestBox.SetСhest();
	}

	#region Search Game
	/// <summary>
	/// Toggles between starting and stopping a search. In Found the press changes nothing but the
	/// tutorial panel.
	/// </summary>
	public void Button_Game()
	{
		if (curStatus == BPStatus.Peace)
		{
			Search();
		}
		else if (curStatus == BPStatus.Search)
		{
			StopSearch();
		}
		if(panelTutorial.activeSelf)
		{
			panelTutorial.SetActive(false);
		}
	}

	void Search()
	{
		curStatus = BPStatus.Search;
		panelStatusSearch.SetActive(true);
		lebelStatusSearch.text = Localizer.GetTextLocalize("Wait...");
		// Clears the room and status left from an earlier search, so Timer starts from "wait".
		waitResponse.ResetResponseData();
		// Under five wins the queue is skipped and a bot room is requested at once, and ConnectBot
		// then starts the battle.
		if (PlayerPrefs.GetInt("Statistic_CountOfWins", 0) < 5)
		{
			RequestController.Send(RequestController.Request.ConnectBot, ConnectBot);
		}
		else
		{
			var race = new Parametr { Key = "raceId", Value = ((int)CoreMenu.CurrentRace).ToString() };
			// QueueAddResponse receives the turnKey and starts the polling Timer.
			RequestController.Send(RequestController.Request.QueueAdd, QueueAddResponse, race);
		}
		buttonSearch.SetStatus(curStatus);
	}

	void	StopSearch()
	{
        curStatus = BPStatus.Peace;
		panelStatusSearch.SetActive(false);
		// Stops the polling Timer; the server is not told, and a late reply is ignored.
		StopAllCoroutines();
		
		buttonSearch.SetStatus (curStatus);
	}

	public void QueueAddResponse(string strJson)
	{
		if (curStatus == BPStatus.Peace) return;
		var js = Boomlagoon.JSON.JSONObject.Parse(strJson);
		turnKey = js.GetString("turnKey");
		// Timer sends the first WaitQueue request on its second tick, so there is no poll until
		// then.
		StartCoroutine(Timer());
	}

	public void WaitQueueResponse(string strJson)
	{
		if (curStatus == BPStatus.Peace) return;
		var js = Boomlagoon.JSON.JSONObject.Parse(strJson);
        waitResponse.status = js.GetString("status");

        // Only "ready" carries the room, host flag and opponent. Other statuses are just stored
        // for Timer to act on at its next tick.
        if (waitResponse.status == "ready")
        {
            waitResponse.roomKey = js.GetString("room");
            waitResponse.isServer = js.GetBoolean("isServer");
            // OpponentData takes the opposite of isServer, so exactly one side of the pair is
            // main.
            OpponentData opponentData = new OpponentData(js);
            PreparationBattle(opponentData);
        }
    }

    /// <summary>
    /// Ticks once a second. It shows the elapsed time while the status is "wait", reacts to
    /// "prepare", "break" and "ready", and on every second tick polls the server with WaitQueue.
    /// The first poll goes out at tick 2, the next ones at 4, 6 and so on, and each reply updates
    /// waitResponse.status for the following tick.
    /// </summary>
    private IEnumerator Timer()
	{
        int timer_seconds = 0;
        int counter_reqest = 0;
        isWait = true;
		while(isWait)
		{
			timer_seconds++;
			counter_reqest++;
			if(waitResponse.status == "wait")
			{
				// Example: 75 seconds display as 01:15.
				TimeSpan time = TimeSpan.FromSeconds(timer_seconds);
				lebelStatusSearch.text = Localizer.GetTextLocalize("Search ...") + string.Format(" {0:D2}:{1:D2}",time.Minutes, time.Seconds);
				// After the bot timeout the queue is given up and a bot room is requested. The
				// coroutine ends, so no more polls are sent.
				if(MustConnectBot(timer_seconds))
				{
					lebelStatusSearch.text = Localizer.GetTextLocalize("Preparation battle...");
					RequestController.Send(RequestController.Request.ConnectBot, ConnectBot);
					isWait = false;
					yield break;
				}
			}
			else if(waitResponse.status == "prepare")
			{
				lebelStatusSearch.text = Localizer.GetTextLocalize("Preparation battle...");
				// A found opponent makes the button non-interactable, so the search can no longer
				// be stopped from it.
				curStatus = BPStatus.Found;
				buttonSearch.SetStatus(curStatus);
			}
			else if(waitResponse.status == "break")
			{
				// A "break" puts the player back into the queue. A fresh QueueAdd starts a new
				// Timer through QueueAddResponse, and this one ends.
				curStatus = BPStatus.Search;
				buttonSearch.SetStatus(curStatus);
				waitResponse.ResetResponseData();
				var race = new Parametr { Key = "raceId", Value = ((int)CoreMenu.CurrentRace).ToString() };
				RequestController.Send(RequestController.Request.QueueAdd, QueueAddResponse, race);
				yield break;
			}
			else if(waitResponse.status == "ready")
			{
				// WaitQueueResponse has already started the battle for "ready", so the loop only
				// has to stop.
				isWait = false;
				yield break;
			}
			if(counter_reqest == 2)
			{
				counter_reqest = 0;
				var turn = new Parametr { Key = "turnKey", Value = turnKey };
				RequestController.Send(RequestController.Request.WaitQueue, WaitQueueResponse, turn);
			}
			yield return new WaitForSeconds(1);
		}
	}

	/// <summary>
	/// Decides on each tick whether to give up on the queue, and under five wins it is always true.
	/// Otherwise the wait is compared with a fresh integer from 20 to 29 on every call. At 25
	/// seconds it is true only for draws 20 to 24, and from 30 seconds on it is always true.
	/// </summary>
	bool MustConnectBot(int waitingTime)
	{
		if (PlayerPrefs.GetInt("Statistic_CountOfWins", 0) < 5)
			return true;
		if (waitingTime > UnityEngine.Random.Range(20, 30))
			return true;
		return false;
	}

	private void ConnectBot(string strJson)
	{
		if (curStatus == BPStatus.Peace) return;
		var js = Boomlagoon.JSON.JSONObject.Parse (strJson);
		waitResponse.roomKey = js.GetString("roomKey");
		// The room key comes from the reply, while isServer stays as ResetResponseData left it.
		PreparationBattle (OpponentData.CreatesBot (),isBot: true);
	}

	private void PreparationBattle(OpponentData opponentData, bool isBot = false)
	{
		// Trainer names use the win count, so with 2 wins the bot is called "Trainer 3".
		if(isBot && PlayerPrefs.GetInt("Statistic_CountOfWins", 0) < 5)
		{
			int LvlTrainer = PlayerPrefs.GetInt("Statistic_CountOfWins", 0);
			opponentData.playerInfo.nickName = string.Format("{0} {1}",Localizer.GetTextLocalize("Trainer"),LvlTrainer+1);
		}
		else
		{
			// Any other opponent, a queue match included, gets a random nick that replaces the
			// name read from the server reply.
			opponentData.playerInfo.nickName = CoreMenu.myAddress.GetRandomNick();
		}
        // These static settings are what the battle scene receives, and BattleSettings carries
        // both unit sets.
        Assets._Scripts.All.CrossSettings.RoomName = waitResponse.roomKey;
		Assets._Scripts.All.CrossSettings.PlayerName = CoreMenu.userData.playerInfo.name;
		Assets._Scripts.All.CrossSettings.OpponentName = opponentData.playerInfo.nickName; 
		PlayerDescriptor main = new PlayerDescriptor
		{
			IsMain = waitResponse.isServer,
			Race = CoreMenu.CurrentRace,
			Units = GetMineUnits()
		};
		PlayerDescriptor opponent = PreparationOpponent(opponentData);
		Assets._Scripts.All.CrossSettings.BattleSettings = new GameSettings
		{
			Player = main,
			Opponent = opponent
		};
		// The loading view gets the opponent first and the player second.
		UIManager.myAddress.ShowLoadingBattel(new[] { opponentData.playerInfo, FighterInfo.GetCurrentPlayerInfo(waitResponse.isServer) });
        StartCoroutine(LoadScene(isBot));
    }

    /// <summary>
    /// Scene index 1 serves bot battles and 2 serves queue matches. The screen is kept from
    /// sleeping before the load starts.
    /// </summary>
    private IEnumerator LoadScene(bool loadSceneBot)
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        yield return new WaitForSeconds(0.4f);
        if (loadSceneBot)
        {
            SceneManager.LoadSceneAsync(1);
        }
        else
        {
            SceneManager.LoadSceneAsync(2);
        }
    }
    #endregion

    #region Load and create Data
    /// <summary>
    /// Builds the opponent's units. Each listed unit keeps its level and colour, and every unit of
    /// the race database that is not listed is added unlocked at level 1 with White. A listed id
    /// whose name is not in the database gets a null UnitData, since List.Find returns null. A
    /// repeated id makes Dictionary.Add throw.
    /// </summary>
    private PlayerDescriptor PreparationOpponent(OpponentData data)
    {
        PlayerDescriptor result = new PlayerDescriptor
        {
            IsMain = data.playerInfo.isServer,
            Race = data.playerInfo.raceID
        };
        List<UnitData> listUnitData = CoreMenu.myAddress.GetUnitsDatabase(result.Race).UnitsData;
        Dictionary<string, Unit> unitLoadData = new Dictionary<string, Unit>();

        foreach (OpponentData.OpponentUnit ou in data.listUnits)
        {
            string unitKey = CoreMenu.userData.IDUnitToName(ou.id);
            UnitData fullData = listUnitData.Find(u => u.key == unitKey);
            Unit unit = new Unit
            {
                key = unitKey,
                isUnlock = true,
                UnitData = fullData,
                level = ou.lvl,
                talismanType = ou.color
            };

            unitLoadData.Add(unitKey, unit);
        }

        foreach (var item in listUnitData)
        {
            if (!unitLoadData.ContainsKey(item.key))
            {
                var unit = new Unit
                {
                    key = item.key,
                    isUnlock = true,
                    UnitData = item,
                    level = 1,
                    talismanType = UserData.ColorType.White
                };

                unitLoadData.Add(item.key, unit);
            }
        }

        result.Units = unitLoadData;
        return result;
    }

    /// <summary>
    /// Covers every unit of the database, matching InfoUnit.name against UnitData.key. Units found
    /// in the player's current race list take its unlock state, level and colour. Units not found
    /// count as unlocked, level 1, White.
    /// </summary>
    private Dictionary<string, Unit> GetMineUnits()
    {
        List<UnitData> listUnitData = CoreMenu.myAddress.GetUnitsDatabase().UnitsData;
        List<InfoUnit> listInfoUnits = CoreMenu.userData.GetUnits(CoreMenu.CurrentRace);
        Dictionary<string, Unit> result = new Dictionary<string, Unit>();

        foreach (var unitData in listUnitData)
        {
            InfoUnit inf = listInfoUnits.Find(x => x.name == unitData.key);
            Unit unit = new Unit
            {
                key = unitData.key,
                isUnlock = inf != null ? inf.IsActive : true,
                UnitData = unitData,
                level = inf != null ? inf.lvl : 1,
                talismanType = inf != null ? inf.GetColor : UserData.ColorType.White
            };
            result.Add(unit.key, unit);
        }
        return result;
    } 
    #endregion

    #region Private class
    /// <summary>
    /// Reset values are status "wait", roomKey "Bot" and isServer true. They hold until a reply
    /// overwrites them: a bot match uses roomKey and isServer from here, and Timer shows its clock
    /// on "wait" before the first poll returns.
    /// </summary>
    private class WaitResponse
    {
        public string status;
        public string roomKey;
        public bool isServer;

        public WaitResponse()
        {
            ResetResponseData();
        }

        public void ResetResponseData()
        {
            status = "wait";
            roomKey = "Bot";
            isServer = true;
        }
    }

    /// <summary>
    /// Opponent data, either parsed from a ready queue reply or generated for a bot. The
    /// parameterless constructor is private and used here only by CreatesBot.
    /// </summary>
    private class OpponentData
    {
        public FighterInfo playerInfo;
        public List<OpponentUnit> listUnits;

        private OpponentData() { }

        public OpponentData(Boomlagoon.JSON.JSONObject js)
        {
            string nick = js.GetString("opponentName");
            UserData.RaceType race = (UserData.RaceType)(int)js.GetNumber("opponentRaceId");
            int title = (int)js.GetNumber("opponentTitle");
            int rank = (int)js.GetNumber("opponentRank");
            bool isServer = !js.GetBoolean("isServer");
            playerInfo = new FighterInfo(nick, race, title, rank, isServer);
            listUnits = new List<OpponentUnit>();
            var list = js.GetArray("opponentUnits");
            foreach (var item in list)
            {
                listUnits.Add(new OpponentUnit(item.Obj));
            }
        }

        public static OpponentData CreatesBot()
        {
            OpponentData opponentData = new OpponentData
            {
                playerInfo = FighterInfo.GetGenerateBotInfo()
            };
            opponentData.listUnits = CreatesBotUnits(opponentData.playerInfo.raceID);

            return opponentData;
        }

        /// <summary>
        /// Gives the bot one unit per entry of the player's stored list for the bot race. Every
        /// unit gets a level drawn near the player's strongest unit in the current race.
        /// </summary>
        private static List<OpponentUnit> CreatesBotUnits(UserData.RaceType race)
        {
            List<OpponentUnit> opponentUnits = new List<OpponentUnit>();
            List<InfoUnit> InfoUnitList = CoreMenu.userData.GetUnits(race);

            foreach (var info in InfoUnitList)
            {
                opponentUnits.Add(new OpponentUnit(info.unitId));
            }

            int botQuality = (int)GameBot.GetBotQuality();
            int maxLvlGame = 0;

            InfoUnitList = CoreMenu.userData.GetUnits(CoreMenu.CurrentRace);
            foreach (var unit in InfoUnitList)
            {
                if (unit.GameLevel > maxLvlGame)
                {
                    maxLvlGame = unit.GameLevel;
                }
            }

            // A negative quality lowers the base by its size, e.g. quality -2 with max 6 gives 4.
            if (botQuality < 0)
                maxLvlGame += botQuality;

            foreach (OpponentUnit ou in opponentUnits)
            {
                // Example: max 6 and quality 3 give 6, 7 or 8, since the integer Range excludes
                // its upper bound. Results of 0 or less become 1 before the level is passed to
                // LvlUnitGame for lvl and color.
                int newLvlUnit = maxLvlGame + UnityEngine.Random.Range(0, botQuality);
                if (newLvlUnit <= 0)
                    newLvlUnit = 1;
                ou.lvl = LvlUnitGame.ConvertLvlToLvl(newLvlUnit);
                ou.color = LvlUnitGame.ConvertLvlToColor(newLvlUnit);
            }

            return opponentUnits;
        }


        public class OpponentUnit
        {
            public int id;
            public int lvl;
            public UserData.ColorType color;

            /// <summary>
            /// Reads unit_id, lvl and color from one entry of opponentUnits.
            /// </summary>
            public OpponentUnit(Boomlagoon.JSON.JSONObject js)
            {
                id = (int)js.GetNumber("unit_id");
                lvl = (int)js.GetNumber("lvl");
                color = CoreMenu.StringToColorType(js.GetString("color"));
            }

            /// <summary>
            /// Base version of a unit at level 1 and White, as used before CreatesBotUnits sets the
            /// real values.
            /// </summary>
            public OpponentUnit(int unitId)
            {
                id = unitId;
                lvl = 1;
                color = UserData.ColorType.White;
            }

            public OpponentUnit(int id, int lvl, UserData.ColorType color)
            {
                this.id = id;
                this.lvl = lvl;
                this.color = color;
            }
        }
    }

    public class FighterInfo
    {
        public string nickName;
        public UserData.RaceType raceID;
        public int title;
        public int rank;
        public bool isServer;

        public FighterInfo(string nickName, UserData.RaceType raceID, int title, int rank, bool isServer)
        {
            this.nickName = nickName;
            this.raceID = raceID;
            this.title = title;
            this.rank = rank;
            this.isServer = isServer;
        }

        /// <summary>
        /// isMain is passed straight through as the isServer flag.
        /// </summary>
        public static FighterInfo GetCurrentPlayerInfo(bool isMain)
        {
            var user = CoreMenu.userData;
            var info = user.GetRaceInfo(CoreMenu.CurrentRace);
            return new FighterInfo(user.playerInfo.name, CoreMenu.CurrentRace, info.title, info.rank, isMain);
        }


        /// <summary>
        /// Picks the bot's race by win count. Under three wins, the first random race other than
        /// the player's is stored under trainer_bot and reused. With three or four wins, the bot
        /// takes the first of Human, Naga and Nature that is neither the trainer race nor the
        /// player's. From five wins on, the race is random and may match the player's.
        /// </summary>
        public static FighterInfo GetGenerateBotInfo()
        {
            string nick = CoreMenu.myAddress.GetRandomNick();
            UserData.RaceType race;
            var count = PlayerPrefs.GetInt("Statistic_CountOfWins", 0);
            if (count < 3)
            {
                if (PlayerPrefs.HasKey("trainer_bot"))
                    race = (UserData.RaceType)PlayerPrefs.GetInt("trainer_bot");
                else
                {
                    do
                    {
                        // The int Range returns 1, 2 or 3, and the loop redraws until the race
                        // differs from the current one.
                        race = (UserData.RaceType)UnityEngine.Random.Range(1, 4);
                    }
                    while (race == CoreMenu.CurrentRace);
                    PlayerPrefs.SetInt("trainer_bot", (int)race);
                }
            }
            else if(count < 5)
            {
                var listRace = new List<UserData.RaceType>() { UserData.RaceType.Human, UserData.RaceType.Naga, UserData.RaceType.Nature };
                // If trainer_bot was never stored, GetInt gives 0 and this Remove changes nothing.
                listRace.Remove((UserData.RaceType)PlayerPrefs.GetInt("trainer_bot"));
                listRace.Remove(CoreMenu.CurrentRace);
                race = listRace[0];
            }
            else
            {
                race = (UserData.RaceType)UnityEngine.Random.Range(1, 4);
            }
            int title = CoreMenu.userData.GetRaceInfo().title;
            // The offset runs from -10 to 9, so a rank of 5 with offset -8 gives -3, which is
            // clamped to 0.
            int rank = CoreMenu.userData.GetRaceInfo().rank + UnityEngine.Random.Range(-10,10);
            if (rank < 0)
                rank = 0;
            return new FighterInfo(nick, race, title, rank, false);
        }
    }
    #endregion

    #region UI Class

    [System.Serializable]
	class UIButtonSearchGame
	{
		[SerializeField]
		private Button button;
		[SerializeField]
		private Image background;
		[SerializeField]
		private LocalUIText lebel;
		
		[Space]
		[SerializeField]
		private List<Sprite> listBack;

		/// <summary>
		/// listBack needs one sprite per BPStatus, in enum order.
		/// </summary>
		public void SetStatus(BPStatus status)
		{
			background.sprite = listBack[(int)status];

			switch(status)
			{
			case BPStatus.Peace:
				button.interactable = true;
				lebel.Textlocalize = "START";
				break;
			// Search makes the button interactable again, as after Found a "break" returns here.
			case BPStatus.Search:
				button.interactable = true;
				lebel.Textlocalize = "STOP";
				break;
			case BPStatus.Found:
				button.interactable = false;
				// Found empties the label through text, not through a localization key.
				lebel.text = string.Empty;
				break;
			}
		}
	}

	[System.Serializable]
	private class UIPanelUserRating
	{
		[SerializeField]
		private Image logoRang;
		[SerializeField]
		private Text lebelTitle;
		[SerializeField]
		private Text lebelRating;

		[SerializeField]
		private Image progress;

		public void SetData()
		{
			RaceInfo race = CoreMenu.userData.GetRaceInfo(CoreMenu.CurrentRace);
			logoRang.sprite = CoreMenu.myAddress.GetRangLogo(race.title);
			lebelTitle.text = Localizer.GetTextLocalize($"Title_{race.title}");
			lebelRating.text = race.rank.ToString();
			SetProgress(race.GetCurrentRank, race.nextTitleRank);
		}

		/// <summary>
		/// Rounds down to a whole percent before filling. For example, cur 37 of next 120 gives
		/// 3700 / 120 = 30 in integer division, so the fill is 0.30. With cur at 0 or less the
		/// division is skipped and the fill is cur itself, so next may be 0 then.
		/// </summary>
		private void SetProgress(int cur, int next)
		{
			float fill = cur;

			if (fill > 0f)
			{
				fill = (cur * 100 / next) / 100f;
			}

			progress.fillAmount = fill;
		}
	}

	#endregion
}
