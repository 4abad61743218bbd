/*
 * Holds the player's data parsed from server JSON. The constructor reads playerInfo, the units
 * split by race, a unit id-to-name map and per-race info. Later server answers replace or update
 * parts of it through UpdateUnit, UpdateRaceInfo, SetAllChest and AddChest. PlayerInfo, RaceInfo
 * and InfoUnit update only the fields whose keys arrive, so a partial answer keeps the older
 * values. PlayerInfo also reports drops in talismans, crystals and gold to QuestData as spending.
 * Each chest keeps a local countdown on Unity's Time.time; that countdown sets the crystal price
 * to open early and, once it hits zero, asks the server to check the chest.
 */
using UnityEngine;
using System.Collections.Generic;
using Boomlagoon.JSON;
using MainMenu.AdditionsToUser;

//Класс для хранения обо всех данных игрока, котоыре 
//на прямую не связиан с его ресурсами, выбраноё рассой 
//и глобальными знаннями таких как данные на всех обо всех юнитах
public class UserData
{
    /// <summary>
    /// Values match the server's raceId numbers; only Human, Nature and Naga have unit lists in
    /// this class.
    /// </summary>
    public enum RaceType
    {
        Human = 1, Nature = 2, Naga = 3, Undead = 4
    }

    /// <summary>
    /// The order of White 0 to Red 5 indexes LvlUnitGame's six-entry tables, so these values must
    /// stay in step with those tables.
    /// </summary>
    public enum ColorType
    {
        // No talisman colour; it indexes nothing.
        None = -1,
        White = 0, Green = 1, Blue = 2, Purple = 3, Orange = 4, Red = 5
    }

    public PlayerInfo playerInfo;

    //Human Race Infomation
    List<InfoUnit> unitsHuman;

    //Nature Race Infomation
    List<InfoUnit> unitsNature;

    //Naga Race Infomation
    List<InfoUnit> unitsNaga;

    /// <summary>
    /// Maps each unitId in playerUnits to its name, whatever its race. Only the constructor fills
    /// it, so units that arrive later through UpdateUnit are not added.
    /// </summary>
    Dictionary<int, string> idNameUnit;

    //Все рассы и информация по ним
    Dictionary<RaceType, RaceInfo> racesInfo;

    //Chest info
    public List<InfoChest> chestInfo;

    /// <summary>
    /// Expects a JSON object with playerInfo, playerUnits and playerRaces.
    /// </summary>
    public UserData(string strJson)
    {
        JSONObject jsonDataUser = JSONObject.Parse(strJson);

        playerInfo = new PlayerInfo();
        playerInfo.UpdatePlayerInfo(jsonDataUser.GetObject("playerInfo"));

        idNameUnit = new Dictionary<int, string>();

        unitsHuman = new List<InfoUnit>();
        unitsNature = new List<InfoUnit>();
        unitsNaga = new List<InfoUnit>();


        JSONArray units = jsonDataUser.GetArray("playerUnits");
        foreach (JSONValue val in units)
        {
            // Dictionary.Add throws on a repeated unitId, so the server list must not repeat ids.
            idNameUnit.Add((int)val.Obj.GetNumber("unitId"), val.Obj.GetString("name"));

            InfoUnit unit = new InfoUnit(val.Obj);
            // A unit whose raceId is Undead or any other value gets a name entry but lands in no
            // list.
            switch ((RaceType)(int)val.Obj.GetNumber("raceId"))
            {
                case RaceType.Human:
                    unitsHuman.Add(unit);
                    break;
                case RaceType.Nature:
                    unitsNature.Add(unit);
                    break;
                case RaceType.Naga:
                    unitsNaga.Add(unit);
                    break;
            }
        }
        racesInfo = new Dictionary<RaceType, RaceInfo>();
        units = jsonDataUser.GetArray("playerRaces");
        foreach (JSONValue val in units)
        {
            // A repeated raceId makes Add throw. A race missing here makes GetRaceInfo and
            // UpdateRaceInfo throw KeyNotFoundException for that race.
            RaceType race = (RaceType)(int)val.Obj.GetNumber("raceId");

            racesInfo.Add(race, new RaceInfo(val.Obj));
        }
    }

    public void SetAllChest(string strJson)
    {
        // A new list replaces the old one, so chests loaded earlier are dropped.
        chestInfo = new List<InfoChest>();
        // The server sends a bare JSON array, so it is wrapped in an object under lChest and
        // parsed as that object.
        strJson = "{\"lChest\":" + strJson + "}";
        JSONObject jsonC = JSONObject.Parse(strJson);
        JSONArray chestArray = jsonC.GetArray("lChest");
        foreach (JSONValue val in chestArray)
        {
            // Each array element holds its chest under chestInfo.
            chestInfo.Add(new InfoChest(val.Obj.GetObject("chestInfo")));
        }
    }

    public void AddChest(JSONObject jsChest)
    {
        // Needs the list that SetAllChest creates. At most four chests are kept, and a fifth is
        // dropped without a message.
        if (chestInfo.Count < 4)
            chestInfo.Add(new InfoChest(jsChest));
    }

    public bool OpeningChest()
    {
        // True as soon as any chest is waiting out its opening timer.
        foreach (InfoChest chest in chestInfo)
            if (chest.status == "wait")
                return true;


        return false;
    }

    //Вернуть всех юнитов по расса
    public List<InfoUnit> GetUnits(RaceType race)
    {
        // Returns the stored list itself, not a copy. After UpdateUnit replaces a race's list,
        // references taken earlier still point at the old list. Undead and unknown races give
        // null.
        switch (race)
        {
            case RaceType.Human:
                return unitsHuman;
            case RaceType.Nature:
                return unitsNature;
            case RaceType.Naga:
                return unitsNaga;
            default:
                return null;
        }
    }

    //Обновить юнита по расса
    public void UpdateUnit(string strJson)
    {
        // Wrapped the same way as in SetAllChest.
        strJson = "{\"lUnit\":" + strJson + "}";

        JSONObject jsObj = JSONObject.Parse(strJson);
        JSONArray arrUnits = jsObj.GetArray("lUnit");
        List<InfoUnit> newUnit = new List<InfoUnit>();

        foreach (JSONValue val in arrUnits)
        {
            newUnit.Add(new InfoUnit(val.Obj));
        }

        // The new units go to CoreMenu.CurrentRace, not to each unit's own raceId. The whole race
        // list is replaced, so units missing from the answer disappear from it.
        UpdateUnit(CoreMenu.CurrentRace, newUnit);
    }

    //Вернуть данные о текущей рассе
    public RaceInfo GetRaceInfo()
    {
        // currentRace is stored as an int and cast to RaceType here.
        return GetRaceInfo((RaceType)playerInfo.currentRace);
    }

    //Вернуть данные о любое рассе рассе
    public RaceInfo GetRaceInfo(RaceType raceType)
    {
        return racesInfo[raceType];
    }

    //Обновить данные о расса
    public void UpdateRaceInfo(JSONObject jsRaceInfo)
    {
        RaceType raceType = (RaceType)(int)jsRaceInfo.GetNumber("raceId");
        // Changes only the keys present in jsRaceInfo. The race must already be in the dictionary
        // from the constructor.
        racesInfo[raceType].Update(jsRaceInfo);
    }

    public string IDUnitToName(int unitID)
    {
        // An unknown id logs an error and returns an empty string instead of throwing.
        if (idNameUnit.ContainsKey(unitID))
            return idNameUnit[unitID];
        else
        {
            Debug.LogErrorFormat("IDUnitToName: юнита с таким {0} ID нету", unitID);
            return string.Empty;
        }
    }

    //Обновить юнита по расса 
    private void UpdateUnit(RaceType race, List<InfoUnit> update)
    {
        switch (race)
        {
            case RaceType.Human:
                // Copies update into a new list, so the caller's list is not stored.
                unitsHuman = new List<InfoUnit>(update);
                break;
            case RaceType.Nature:
                unitsNature = new List<InfoUnit>(update);
                break;
            case RaceType.Naga:
                unitsNaga = new List<InfoUnit>(update);
                break;
        }
    }
}

namespace MainMenu.AdditionsToUser
{
    /// <summary>
    /// Fields keep their default zero or null until UpdatePlayerInfo receives their keys.
    /// </summary>
    [System.Serializable]
    public class PlayerInfo
    {
        //Информация об игроке        
        public string name;
        public int avatarId;
        public int lvl;
        ///Опыт игрока 
        public int experience;
        ///Минимальный опыт на текущий лвл
        public int minLvlExperience;
        ///Опыт, который нужен для следующего лвла
        public int nextLvlExperience;
        //Кол талисманов
        public int talismans;
        //Кол кристалов
        public int crystals;
        //Кол Монет
        public int golds;
        //Выбранная расса игрока
        public int currentRace;

        public PlayerInfo()
        {
        }

        //Текущий опыт
        public int GetCurrentExp
        {
            get
            {
                // Experience gained inside the current level, e.g. experience 1250 with
                // minLvlExperience 1000 gives 250.
                return experience - minLvlExperience;
            }
        }


        /// <summary>
        /// Обновляем данные об игроке, при необходимоти
        /// </summary>
        /// <param name="objJson"></param>
        public void UpdatePlayerInfo(JSONObject objJson)
        {
            // A null object logs an error and leaves every field unchanged.
            if (objJson == null)
            {
                Debug.LogError("UpdatePlayerInfo: нету json объекта");
                return;
            }

            // Each key missing from objJson leaves its field as it was.
            if (objJson.ContainsKey("name"))
                name = objJson.GetString("name");

            if (objJson.ContainsKey("avatarId"))
                avatarId = (int)objJson.GetNumber("avatarId");

            if (objJson.ContainsKey("lvl"))
                lvl = (int)objJson.GetNumber("lvl");

            if (objJson.ContainsKey("experience"))
                experience = (int)objJson.GetNumber("experience");

            if (objJson.ContainsKey("minLvlExperience"))
                minLvlExperience = (int)objJson.GetNumber("minLvlExperience");

            if (objJson.ContainsKey("nextLvlExperience"))
                nextLvlExperience = (int)objJson.GetNumber("nextLvlExperience");

            if (objJson.ContainsKey("talismans"))
            {
                // A drop counts as spending, e.g. 50 then 30 reports 20 to QuestData. A rise or an
                // equal value reports nothing, so the first load up from the starting zero is not
                // counted.
                int newTalismans = (int)objJson.GetNumber("talismans");
                if (newTalismans < talismans)
                    QuestData.AddSpendTalisman(talismans - newTalismans);
                talismans = newTalismans;
            }

            // Crystals and gold follow the same spending rule as talismans.
            if (objJson.ContainsKey("crystals"))
            {
                int newCrystals = (int)objJson.GetNumber("crystals");
                if (newCrystals < crystals)
                    QuestData.AddSpendCrystal(crystals - newCrystals);
                crystals = newCrystals;
            }

            if (objJson.ContainsKey("golds"))
            {
                int newGold = (int)objJson.GetNumber("golds");
                if (newGold < golds)
                    QuestData.AddSpendGold(golds - newGold);
                golds = newGold;
            }

            // The JSON key is raceId, while the field is currentRace; GetRaceInfo() reads this
            // field.
            if (objJson.ContainsKey("raceId"))
                currentRace = (int)objJson.GetNumber("raceId");
        }
    }

    public class RaceInfo
    {
        //Информация о расе        
        ///id расы
        public UserData.RaceType GetType { get; private set; }
        ///Текущее звания
        public int title;
        ///Позиция в ранге
        public int rank;
        ///Минимальный ранг
        public int minTitleRank;
        ///Следующий ранг
        public int nextTitleRank;

        public RaceInfo(JSONObject objJson)
        {
            // The race is set only here; Update never changes it.
            this.GetType = (UserData.RaceType)(int)objJson.GetNumber("raceId");
            Update(objJson);
        }

        /// <summary>
        /// Текущий рнак
        /// </summary>
        public int GetCurrentRank
        {
            get
            {
                // Progress inside the current title, e.g. rank 340 with minTitleRank 300 gives 40.
                return rank - minTitleRank;
            }
        }

        /// <summary>
        /// Обновляем данные об расе, при необходимоти
        /// </summary>
        /// <param name="objJson"></param>
        public void Update(JSONObject objJson)
        {
            // Like PlayerInfo, only the keys that are present change.
            if (objJson.ContainsKey("title"))
                title = (int)objJson.GetNumber("title");

            if (objJson.ContainsKey("rank"))
                rank = (int)objJson.GetNumber("rank");

            if (objJson.ContainsKey("minTitleRank"))
                minTitleRank = (int)objJson.GetNumber("minTitleRank");

            if (objJson.ContainsKey("nextTitleRank"))
                nextTitleRank = (int)objJson.GetNumber("nextTitleRank");
        }
    }

    [System.Serializable]
    public class InfoUnit
    {
        public int unitId;
        public string name;
        public int lvl;
        public string color;
        public int talismanToNextLvl;
        public int goldToNextLvl;
        ///Character type
        public UserData.RaceType raceId;

        //Какой по счету активен ()
        public int active;

        public InfoUnit(JSONObject objJson)
        {
            // name, unitId and raceId are read only here. The other fields come through UpdateUnit
            // and keep their defaults if their keys are missing.
            name = objJson.GetString("name");
            unitId = (int)objJson.GetNumber("unitId");
            raceId = (UserData.RaceType)(int)objJson.GetNumber("raceId");
            UpdateUnit(objJson);
        }

        public UserData.ColorType GetColor
        {
            get
            {
                // The colour string from the server is converted on every read.
                return CoreMenu.StringToColorType(color);
            }
        }

        public bool IsActive
        {
            get
            {
                return active == 1;
            }
        }

        public bool IsNextLelel
        {
            get
            {
                // False only for a Red unit whose lvl equals lvlToNextColor. A unit whose
                // lvlToNextColor never arrived keeps 0 there.
                if (this.GetColor == UserData.ColorType.Red && this.lvl == this.lvlToNextColor)
                    return false;
                else
                    return true;
            }
        }

        public int lvlToNextColor;

        /// <summary>
        /// Adds the level counts of all lower colours to lvl, e.g. Blue at lvl 2 gives 3 + 4 + 2 =
        /// 9, and White at lvl 2 stays 2.
        /// </summary>
        public int GameLevel { get { return LvlUnitGame.ConvertLevel(this.GetColor, this.lvl); } }

        /// <summary>
        /// Because missing keys keep their values, this method serves both the first load and later
        /// server updates.
        /// </summary>
        public void UpdateUnit(JSONObject objJson)
        {
            if (objJson.ContainsKey("lvl"))
                lvl = (int)objJson.GetNumber("lvl");

            if (objJson.ContainsKey("color"))
                color = objJson.GetString("color");

            if (objJson.ContainsKey("talismanToNextLvl"))
                talismanToNextLvl = (int)objJson.GetNumber("talismanToNextLvl");

            if (objJson.ContainsKey("goldToNextLvl"))
                goldToNextLvl = (int)objJson.GetNumber("goldToNextLvl");

            if (objJson.ContainsKey("lvlToNextColor"))
                lvlToNextColor = (int)objJson.GetNumber("lvlToNextColor");

            if (objJson.ContainsKey("active"))
                active = (int)objJson.GetNumber("active");
        }

        public override string ToString()
        {
            return string.Format("{0}|ID:{7} Name:{1} Lvl:{2} Color:{3} NextLvl:{4}/{5} Talisman/gold  Active:{6}", raceId, name, lvl, color, talismanToNextLvl, goldToNextLvl, active, unitId);
        }
    }

    [System.Serializable]
    public class InfoChest
    {
        public string chestName;
        public string status;
        public string hashKey;
        //Тема сундука
        public int title;
        //Таймер открытия сундука
        TimeOfCostOpen timeOfOpen;

        //Содержимое сундука
        public ContentsUIInfo chanceInfo;

        public InfoChest(JSONObject objJson)
        {
            chestName = objJson.GetString("chestName");
            status = objJson.GetString("status");
            hashKey = objJson.GetString("hashKey");
            title = (int)objJson.GetNumber("title");

            // leftTime counts from when this object is built. The timer starts here only for a
            // chest already waiting. Any other chest shows the full leftTime until Unlocked starts
            // it.
            timeOfOpen = new TimeOfCostOpen((int)objJson.GetNumber("crystals"), (int)objJson.GetNumber("leftTime"));

            if (status == "wait")
                timeOfOpen.StartTimer();

            chanceInfo = new ContentsUIInfo(objJson.GetObject("chanceInfo"));
        }

        public int CostOpen
        {
            get
            {
                // The price falls as time runs out and is 0 once no time is left.
                return timeOfOpen.GetCostCrystals;
            }
        }

        //Время во human знаков
        public string GetUITime
        {
            get
            {
                string time = string.Empty;

                string abbHours = Localizer.GetTextLocalize("h."); // "ч.";
                string abbMinutes = Localizer.GetTextLocalize("m."); // "м.";
                string abbSeconds = Localizer.GetTextLocalize("sec."); // "сек.";

                int secondsLeft = this.timeOfOpen.HowMuchSecondsLeft;

                // Each read while no time is left sends a checkTimeAward request. A UI that
                // refreshes this text keeps sending requests until the status changes.
                if (secondsLeft == 0)
                {
                    RequestController.Send(
                               RequestController.Request.checkTimeAward,
                               CheckTimeAward,
                               new Parametr[] { new Parametr() { Key = "hashKey", Value = this.hashKey } });
                }

                // Up to a minute, only seconds are shown, e.g. 45 gives 45 plus the seconds
                // abbreviation.
                if (secondsLeft <= 60)
                    return string.Format("{0}{1}", secondsLeft, abbSeconds);

                // e.g. 3725 seconds gives minutes 62, hours 1, then minutes 2, shown as hours and
                // minutes. Leftover seconds are dropped, and exactly 3600 shows only the hours
                // part with a trailing space.
                int minutes = secondsLeft / 60;
                int hours = minutes / 60;
                //Заменяем минуты, так как часы 
                //уже вычислены
                minutes = minutes % 60;


                if (hours > 0)
                    time += string.Format("{0}{1} ", hours, abbHours);
                if (minutes != 0)
                    time += string.Format("{0}{1}", minutes, abbMinutes);

                return time;
            }
        }

        // The server's answer tells whether the wait is over; a ready chest opens from its slot.
        void CheckTimeAward(string strJson)
        {
            JSONObject js = JSONObject.Parse(strJson);
            // An answer that arrives after the status has left wait, or one without chestInfo, is
            // ignored. Otherwise the new status is stored and the page is redrawn.
            if (status != "wait" || !js.ContainsKey("chestInfo")) return;
            status = js.GetObject("chestInfo").GetString("status");
            UIManager.myAddress.UpdatePage();
        }

        public void Unlocked(string strJson)
        {
            // The countdown starts now and runs the full timeSeconds from this moment.
            this.status = "wait";
            timeOfOpen.StartTimer();
        }

        /// <summary>
        /// Contents stay as display strings; each missing key becomes an empty string.
        /// </summary>
        [System.Serializable]
        public struct ContentsUIInfo
        {
            //талисман
            public string talismans;
            //золото
            public string golds;
            //опыт игрока
            public string experience;
            //камень
            public string stones;
            //Карта юнита белая  1-3
            public string cardUnitWhite;
            //Карта юнита всех остольных  3-7
            public string cardUnit;

            public ContentsUIInfo(JSONObject objJson)
            {
                talismans = objJson.ContainsKey("talismans") ? objJson.GetString("talismans") : string.Empty;
                golds = objJson.ContainsKey("golds") ? objJson.GetString("golds") : string.Empty;
                experience = objJson.ContainsKey("experience") ? objJson.GetString("experience") : string.Empty;
                stones = objJson.ContainsKey("stones") ? objJson.GetString("stones") : string.Empty;
                cardUnitWhite = objJson.ContainsKey("cardUnitWhite") ? objJson.GetString("cardUnitWhite") : string.Empty;
                cardUnit = objJson.ContainsKey("cardUnit") ? objJson.GetString("cardUnit") : string.Empty;

            }
        }

        /// <summary>
        /// Stored by value in InfoChest. StartTimer takes effect because it is called on the field
        /// itself; calling it on a copy would leave the stored timer unstarted.
        /// </summary>
        [System.Serializable]
        public struct TimeOfCostOpen
        {
            //Цена открытия
            int fullCostCrystals;
            //время ожидания
            public int timeSeconds;
            //начальное время 
            int startSeconds;
            //Seed 1%
            float secondsPerPercent;

            public TimeOfCostOpen(int cost, int time)
            {
                this.fullCostCrystals = cost;
                this.timeSeconds = time;

                // -1 marks a timer that has not started, and PassedTime then reports 0.
                this.startSeconds = -1;
                // Seconds per one percent of the wait, e.g. 300 seconds gives 3.
                this.secondsPerPercent = timeSeconds / 100f;
            }

            //Цена по времени
            public int GetCostCrystals
            {
                get
                {
                    int sec = this.HowMuchSecondsLeft;

                    //Скока процент 
                    if (sec != 0)
                    {
                        // e.g. full cost 10 with a 300-second wait: 100 seconds left is 33.33
                        // percent, and 0.1 × 33.33 = 3.33 rounds up to 4. With a zero wait no time
                        // is ever left, so this division never runs.
                        float persent = sec / this.secondsPerPercent;
                        //Скока цены
                        float cost = (this.fullCostCrystals / 100f) * persent;
                        return (int)System.Math.Ceiling(cost);
                    }
                    return 0;
                }
            }

            //Пройденное время в секундах
            int PassedTime
            {
                get
                {
                    if (startSeconds != -1)
                        return (int)Time.time - startSeconds;
                    else
                        return 0;
                }
            }

            public int HowMuchSecondsLeft
            {
                get
                {
                    int time = this.timeSeconds - this.PassedTime;

                    // Clamped so a finished timer reads 0 rather than a negative number.
                    if (time < 0)
                        time = 0;

                    return time;
                }
            }

            //Start Up Timeer
            public void StartTimer()
            {
                startSeconds = (int)Time.time;
            }
        }
    }
}
