/*
 * Drives the main menu scene. On the first load it checks the app version against a server, then
 * fetches player, chest, shop and quest data in a fixed chain of requests: each callback sends the
 * next request and advances the preloader, and the last one shows the menu. Later loads of the
 * scene skip the chain, because the static isLoadingGame flag stays false, and go straight to
 * StartScene. The loaded UserData, ShopData and QuestData sit in static fields, and the instance
 * is published through myAddress. Chest actions share one pending-chest field, so only one chest
 * request runs at a time.
 */
using System.Collections;
using System.Collections.Generic;
using Assets._Scripts.Data;
using UnityEngine;
using UnityEngine.UI;

using MainMenu.AdditionsToUser;
using MainMenu.UIOther;

using System.Text;
using Boomlagoon.JSON;
using System;

public class CoreMenu : MonoBehaviour
{
    #region 0 Variable ============================================
    /// <summary>
    /// Set in Awake to the latest instance; other code reaches the menu through it.
    /// </summary>
    public static CoreMenu myAddress;
    /// <summary>
    /// Static, so it survives scene reloads. It is true only until EndLoad finishes the first data
    /// chain; after that, Awake skips the preloader and Start goes straight to StartScene.
    /// </summary>
    private static bool isLoadingGame = true;

    // Player
    public static UserData userData;

    // Shop
    public static ShopData shopData;

    // Quest
    public static QuestData questData;

    #region Race manager

    [SerializeField]
    private PreloaderGame gamePreloader;


    [Header("Managers UnitsDatabase")]
    [SerializeField]
    private UnitsDatabase unitsHuman;
    [SerializeField]
    private UnitsDatabase unitsNature;
    [SerializeField]
    private UnitsDatabase unitsNaga;
    [SerializeField]
    private UnitsDatabase unitsUndead;

    [Header("Other")]
    [SerializeField]
    private List<UnitFrameColor> colorUnitFrame;
    [SerializeField]
    private List<CoatOfArmsRace> logaRace;
    [SerializeField]
    private List<RangGoblet> rangGoblet;
    [SerializeField]
    private List<UIChestSprite> spriteChest;


    /// <summary>
    /// Stored in userData as an int, so it needs userData loaded; reading it before LoadUserInfo
    /// has run throws a NullReferenceException.
    /// </summary>
    public static UserData.RaceType CurrentRace
    {
        get { return (UserData.RaceType)userData.playerInfo.currentRace; }

        private set { userData.playerInfo.currentRace = (int)value; }
    }

    [Space]
    [SerializeField]
    private TextAsset txtNickNames;
    /// <summary>
    /// Filled in Awake from txtNickNames, one entry per line, and read by GetRandomNick.
    /// </summary>
    private List<string> listNickNames;



    #endregion
    #endregion




    #region 1. Init and Start ======================================

    void Awake()
    {
        #region init Race manager

        myAddress = this;

        unitsHuman.Awake();
        unitsNaga.Awake();
        unitsNature.Awake();
        #endregion

        #region 1 Получаем никнеймы
        listNickNames = new List<string>();
        // Splits on '\n' only, so text saved with "\r\n" line endings keeps a trailing '\r' on
        // each name.
        listNickNames.AddRange(txtNickNames.text.Split('\n'));

        #endregion

        #region 2 // listUnitFrame
        // listUnitFrame is static and is copied only on the first Awake, so the static
        // GetColorFrameUnit keeps the first instance's frame colours across reloads.
        if (listUnitFrame == null)
        {
            listUnitFrame = new List<UnitFrameColor>();
            listUnitFrame.AddRange(colorUnitFrame);
        }
        #endregion

        #region 3 Game Preloader init
        // First load only: shows the preloader at 10% and saves the screen sleep timeout so that
        // later loads can restore it in Start.
        if (isLoadingGame)
        {
            gamePreloader.SetProgress(true);
            gamePreloader.SetProgress(0.1f);
            PlayerPrefs.SetInt("sleepTimeout", Screen.sleepTimeout);
        }
        #endregion
    }

    IEnumerator Start()
    {
        GoogleBillingManager.init();

        #region Check internet reachability
        // Only shows a popup; the version request below still runs.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.LogError("Нет доступа к интернету!!!!!!!");
            AN_PoupsProxy.showMessage(Localizer.GetTextLocalize("www_error_title"), Localizer.GetTextLocalize("www_error_message"));
        }
        #endregion


        // First load: fetch the published version string and start the data chain only if it
        // equals Application.version exactly. Any other text shows the update dialog instead.
        if (isLoadingGame)
        {
            WWW www = new WWW("http://version-server.example/LepricaVersion");
            yield return www;
            if (www.text == Application.version)
            {
                StartLoad();
            }
            else
            {
                string title = Localizer.GetTextLocalize("Popup_OldV_Title");
                string message = Localizer.GetTextLocalize("Popup_OldV_Message");
                string okbtn = Localizer.GetTextLocalize("Popup_OldV_Button");
                AndroidMessage dialog = AndroidMessage.Create(title, message, okbtn);
                // The dialog button opens the store page through Dialog_ActionComplete; the data
                // chain is not started on this path.
                dialog.ActionComplete += Dialog_ActionComplete;
            }

        }
        else
        {
            StartScene();
            // Restores the sleep timeout that Awake saved on the first load.
            if (PlayerPrefs.HasKey("sleepTimeout"))
                Screen.sleepTimeout = PlayerPrefs.GetInt("sleepTimeout");
        }
        

        // On the first-load path this runs only after the version request returns; on later loads
        // it runs at once.
        if (PhotonNetwork.connectionState == ConnectionState.Connected)
            PhotonNetwork.Disconnect();
    }




    private void Dialog_ActionComplete(AndroidDialogResult obj)
    {
        Application.OpenURL("market://details?id=com.SyviTo.Leprica");
    }

    void StartLoad()
    {
        // Starts the chain PlayerInit, then GetAllChest, then GetShopInfo, then GetListQuest. Each
        // callback sends the next request, so userData exists before chests are added to it.
        // Progress goes 0.1 + 0.3 + 0.2 + 0.2 + 0.2 = 1.0.
        RequestController.Send(RequestController.Request.PlayerInit, LoadUserInfo);

        gamePreloader.SetAddProgress(0.3f);
    }

    void LoadUserInfo(string strJson)
    {
        userData = new UserData(strJson);
        gamePreloader.SetAddProgress(0.2f);

        RequestController.Send(RequestController.Request.GetAllChest, LoadChestInfo);
     }

    void LoadChestInfo(string strJson)
    {
        userData.SetAllChest(strJson);
        gamePreloader.SetAddProgress(0.2f);

        RequestController.Send(RequestController.Request.GetShopInfo, LoadDataShop);
    }

    void LoadDataShop(string strJson)
    {
        shopData = new ShopData(strJson);
        gamePreloader.SetAddProgress(0.2f);

        RequestController.Send(RequestController.Request.GetListQuest, LoadDataQuest);
    }

    void LoadDataQuest(string strJson)
    {
        questData = new QuestData(strJson);

        // The quest step adds no progress of its own; EndLoad sets the bar to 1.0 directly.
        EndLoad();
    }

    void EndLoad()
    {
        gamePreloader.SetProgress(1.0f);
        isLoadingGame = false;
        StartScene();
    }

    void GetChest()
    {
        string hash = PlayerPrefs.GetString("HashRoomKey");
        RequestController.Send(RequestController.Request.GetChest, CallBack_GetChest, new Parametr { Key = "roomKey", Value = hash });

        // The key is deleted as soon as the request is sent, not in the callback, so the chest for
        // that room key is asked for at most once, even if the menu reloads before the reply.
        PlayerPrefs.DeleteKey("HashRoomKey");
    }

    // Статистика - сколько сбойщик получил наград
    // это отдельный метод, чтобы случись экстренный выход из игры, оно уже было отправлено
    void CallBack_GetChest(string strJson)
    {
        JSONObject js = JSONObject.Parse(strJson);
        // A "message" reply means the server refused; nothing is updated and no end-of-fight
        // window opens.
        if (js.ContainsKey("message"))
        {
            return;
        }
        string nameChest = "-";
        bool limitChest = false;

        userData.playerInfo.UpdatePlayerInfo(js.GetObject("playerInfo"));
        if (js.ContainsKey("chestInfo"))
        {
            JSONObject chestInfo = js.GetObject("chestInfo");
            nameChest = chestInfo.GetString("chestName");
            string status = chestInfo.GetString("status");
            // A "limit" status means no chest is added to the list; limitChest passes that to the
            // end-of-fight window.
            if (status != "limit")
                userData.AddChest(chestInfo);
            else
                limitChest = true;
            
            // Every reply that carries chestInfo counts as a win, limited chests included.
            int CountOfWins = PlayerPrefs.GetInt("Statistic_CountOfWins",0);
            CountOfWins++;
            PlayerPrefs.SetInt("Statistic_CountOfWins", CountOfWins);

        }
        if (js.ContainsKey("raceInfo"))
        {
            userData.UpdateRaceInfo(js.GetObject("raceInfo"));
        }
        // The battle's end goes to the battle quests; as for the wins above, a reward with a chest is a win.
        // Nothing in the battle counts the player's buildings, so the Builder quests get 0.
        GameSettings battle = Assets._Scripts.All.CrossSettings.BattleSettings;
        // BattleSettings may be null; then quest progress is skipped, but the window still opens.
        // A reply with chestInfo gives whoHasWon 1 and one without gives 2, so a draw (0) is never
        // reported from here.
        if (battle != null)
            QuestData.EndOfBattles(battle.Player.Race, battle.Opponent.Race, Assets._Scripts.Game.AnalitycsBattle.Instance.BattleTime, (byte)(js.ContainsKey("chestInfo") ? 1 : 2), 0);
        // rank and golds arrive as JSON numbers and are cast to int for the window.
        UIManager.myAddress.OpenWindow("EndTheFight", (int)js.GetNumber("rank"), (int)js.GetNumber("golds"), nameChest,limitChest);
    }

    #endregion

    #region 3 Chest open, ChestUnlocked

    /// <summary>
    /// The chest whose request is in flight. While it is non-null, ChestUnlocked, ChestOpenNow and
    /// ChestOpen do nothing; each callback sets it back to null.
    /// </summary>
    private MainMenu.AdditionsToUser.InfoChest workWithChest;


    public void ChestUnlocked(MainMenu.AdditionsToUser.InfoChest chest)
    {
        // A second tap while a request is pending is ignored, not queued.
        if (workWithChest != null) return;

        workWithChest = chest;
        Parametr hs = new Parametr { Key = "hashKey", Value = chest.hashKey };
        RequestController.Send(RequestController.Request.GetAward, CallBack_ChestUnlocked, hs);
    }

    private void CallBack_ChestUnlocked(string strJson)
    {
        JSONObject js = JSONObject.Parse(strJson);

        if (!js.ContainsKey("message"))
        {
            // Unlike CallBack_ChestOpen, this keeps the chest in the list and only updates it from
            // the reply.
            workWithChest.Unlocked(strJson);

            UIManager.myAddress.UpdateWindow();
            UIManager.myAddress.UpdatePage();
        }

        workWithChest = null;
    }

    /// <summary>
    /// Открыть сундук за Кристалы
    /// </summary>
    public void ChestOpenNow(MainMenu.AdditionsToUser.InfoChest chest)
    {
        if (workWithChest != null) return;

        workWithChest = chest;
        Parametr hs = new Parametr { Key = "hashKey", Value = chest.hashKey };
        // Same flow as ChestOpen but a different request; both replies go to CallBack_ChestOpen.
        RequestController.Send(RequestController.Request.GetAwardByCrystals, CallBack_ChestOpen, hs);
    }

    /// <summary>
    /// Открыть сундук
    /// </summary>
    public void ChestOpen(MainMenu.AdditionsToUser.InfoChest chest)
    {
        if (workWithChest != null) return;

        workWithChest = chest;
        Parametr hs = new Parametr { Key = "hashKey", Value = chest.hashKey };
        RequestController.Send(RequestController.Request.GetAward, CallBack_ChestOpen, hs);
    }

    /// <summary>
    /// A "message" means the server refused, e.g. too few crystals: the chest stays and can be tried
    /// again. workWithChest is removed from the local chest list after the award is shown.
    /// </summary>
    private void CallBack_ChestOpen(string strJson)
    {
        JSONObject js = JSONObject.Parse(strJson);
        if (js.ContainsKey("message"))
        {
            workWithChest = null;
            return;
        }
        userData.playerInfo.UpdatePlayerInfo(js.GetObject("playerInfo"));
        UIManager.myAddress.OpenAwardsChest(js.GetString("name"), js.GetObject("awards").ToString());

        // уведомление в квесте, что сундук открыт
        QuestData.OpenChest( js.GetString("name"));

        userData.chestInfo.Remove(workWithChest);
        UIManager.myAddress.UpdateUserInfo();
        UIManager.myAddress.UpdatePage();
        workWithChest = null;

    }

    #endregion

    #region 4 Other method
    /// <summary>
    /// The shared end of both paths in Start: it runs after EndLoad on the first load and directly
    /// on later loads.
    /// </summary>
    private void StartScene()
    {
        UIManager.myAddress.SetUserInfo();
        UIManager.myAddress.UpdateBottom();


        // Before the increment below, a count of 0 means the first launch, which opens tab 3
        // (the Map). Otherwise tab 2 (Battle) opens.
        if (PlayerPrefs.GetInt("Statistic_GameCount", 0) < 1)
            UIManager.myAddress.Tab_Press(3);   // Если первый раз, то открывае сразу квесты
        else
            UIManager.myAddress.Tab_Press(2);

        // Raised on every StartScene, so each return to the menu counts as a game.
        PlayerPrefs.SetInt("Statistic_GameCount", PlayerPrefs.GetInt("Statistic_GameCount", 0)+1);


        // A stored room key makes GetChest request that room's chest and then remove the key.
        if (PlayerPrefs.HasKey("HashRoomKey"))
        {
            GetChest();
        }
    }

    public void SetRace(UserData.RaceType race)
    {
        // Set locally before the request. The request has no callback, so a refusal from the
        // server does not change the local race.
        CurrentRace = race;

        Parametr pr = new Parametr { Key = "raceId", Value = ((int) CurrentRace).ToString() };
        RequestController.Send(RequestController.Request.SetRace, null, pr);
    }

    #region Other

    #region UnitsDatabase
    public UnitsDatabase GetUnitsDatabase()
    {
        return GetUnitsDatabase(CurrentRace);
    }


    public UnitsDatabase GetUnitsDatabase(UserData.RaceType race)
    {

        // Any RaceType without a case here logs an error and returns null.
        switch (race)
        {
            case UserData.RaceType.Human:
                return unitsHuman;
            case UserData.RaceType.Nature:
                return unitsNature;
            case UserData.RaceType.Naga:
                return unitsNaga;
            case UserData.RaceType.Undead:
                return unitsUndead;

            default:
                Debug.LogError("нету такой расы");
                return null;
        }
    }

    /// <summary>
    /// Текущая раса
    /// </summary>
    public UnitData GetUnitData(string unitName)
    {
        return GetUnitData(CurrentRace,unitName);

    }
    /// <summary>
    /// сказанная раса
    /// </summary>
    public UnitData GetUnitData(UserData.RaceType race, string unitName)
    {
        UnitsDatabase unitsData= GetUnitsDatabase(race);

        // A missing unit name logs and returns null instead of throwing.
        if (unitsData.UnitsDataDictionary.ContainsKey(unitName))
            return unitsData.UnitsDataDictionary[unitName];

        Debug.LogErrorFormat("GetUnitData: у {0}, такого бойца \"{1}\" нету ", CurrentRace, unitName);
        return null;
    }
        /// <summary> Выдаёт полный список данных о всех юнитах </summary>
    public List<UnitData> GetAllUnitData()
    {
        // Concatenates the Human, then Nature, then Naga units; the Undead database is not
        // included.
        var listUnitData = new List<UnitData>();

        // добавляем сразу всё
        listUnitData.AddRange(unitsHuman.UnitsData);
        listUnitData.AddRange(unitsNature.UnitsData);
        listUnitData.AddRange(unitsNaga.UnitsData);

        return listUnitData;
    }
    /// <summary>
    /// Получить спрайт рамки юнита
    /// </summary>
    public Sprite GetCFrameUnitSprite(UserData.ColorType colorType)
    {
        // The first entry with a matching colorType wins; if none matches, it logs and returns
        // null.
        foreach (UnitFrameColor c in colorUnitFrame)
        {
            if (c.colorType == colorType)
                return c.frame;
        }

        Debug.LogError("GetUnitFrameColor: нету рамки такого цвета!!!");
        return null;
    }
    /// <summary>
    /// Получить цвет рамки юнита
    /// </summary>
    public Color GetCFrameUnitColor(UserData.ColorType colorType)
    {
        // Same search as GetCFrameUnitSprite, but falls back to Color.white.
        foreach (UnitFrameColor c in colorUnitFrame)
        {
            if (c.colorType == colorType)
                return c.color;
        }

        Debug.LogError("GetUnitFrameColor: нету рамки такого цвета!!!");
        return Color.white;
    }
    /// <summary>
    /// Получить LogoRace в зависимости от твоей расы
    /// </summary>
    /// <param name="small">маленький размер</param>
    public Sprite GetLogoRace(bool small = false)
    {
        return GetLogoRace(CurrentRace, small);
    }
    /// <summary>
    /// Получить LogoRace
    /// </summary>
    public Sprite GetLogoRace(UserData.RaceType raceType, bool small = false)
    {
        // One CoatOfArmsRace entry holds both logo sizes; small picks logoSmall.
        foreach (CoatOfArmsRace c in logaRace)
        {
            if (c.race == raceType)
            {
                if (small)
                    return c.logoSmall;
                else
                    return c.logo;
            }
        }

        Debug.LogError("GetLogoRace: что то пошло не так");
        return null;
    }
    /// <summary>
    /// Получить цвет фона в зависимости от твоей расы
    /// </summary>
    public Color GetColorRace()
    {
        return GetColorRace(CurrentRace);
    }
    /// <summary>
    /// Получить цвет фона
    /// </summary>
    public Color GetColorRace(UserData.RaceType raceType)
    {
        foreach (CoatOfArmsRace c in logaRace)
        {
            if (c.race == raceType)
            {
                return c.color;
            }
        }

        Debug.LogError("GetColorRace: что то пошло не так");
        return Color.white;
    }
    /// <summary>
    /// Получить LogoChar в зависимости от твоей расы
    /// </summary>
    public Sprite GetLCharRace()
    {
        return GetLCharRace(CurrentRace);
    }
    /// <summary>
    /// Получить LogoChar
    /// </summary>
    public Sprite GetLCharRace(UserData.RaceType raceType)
    {

        foreach (CoatOfArmsRace c in logaRace)
        {
            if (c.race == raceType)
            {
                return c.charLogo;
            }
        }

        Debug.LogError("GetLogoRace: что то пошло не так");
        return null;
    }  

    #endregion

    /// <summary> Получить логотип ранга </summary>
    public Sprite GetRangLogo(int title)
    {
        // title is used as a direct list index, so it must be from 0 to rangGoblet.Count - 1, or
        // an ArgumentOutOfRangeException is thrown.
        return rangGoblet[title].iconGoblet;
    }  
    /// <summary> Получить  цвет ранга </summary>
    public Color GetRangColor(int title)
    {
        return rangGoblet[title].color;
    }

    

    /// <summary> Получить спрайт сундука </summary>
    public Sprite GetSpriteChest(string chestName, bool isOpen = false)
    {
        // Matches the exact chest name; isOpen picks the open or the closed sprite.
        foreach (UIChestSprite c in spriteChest)
        {
            if (c.name == chestName)
            {
                if (!isOpen)
                {
                    return c.chestClose;
                }
                return c.chestOpen;
            }
        }

        Debug.LogErrorFormat("GetSpriteChest: такого '{0}' сундука нету", chestName);
        return null;
    }

    public string GetRandomNick()
    {
        // Falls back to a fixed name when the list is missing or empty.
        if (listNickNames == null || listNickNames.Count == 0)
        {
            return "НеБот";
        }

        return listNickNames[UnityEngine.Random.Range(0, listNickNames.Count - 1)];
    }


    /// <summary> Переводит string в цвет</summary>
    public static UserData.ColorType StringToColorType(string strColor)
    {
        // Exact, case-sensitive names; anything else logs and falls back to White.
        switch (strColor)
        {
            case "White":
                return UserData.ColorType.White;
            case "Green":
                return UserData.ColorType.Green;
            case "Blue":
                return UserData.ColorType.Blue;
            case "Purple":
                return UserData.ColorType.Purple;
            case "Orange":
                return UserData.ColorType.Orange;
            case "Red":
                return UserData.ColorType.Red;
        }

        Debug.LogErrorFormat("StringToColorType: {0} нету такого цвета =(", strColor);
        return UserData.ColorType.White;
    }


    /// <summary>
    /// Static copy of colorUnitFrame made in Awake, so frame colours can be read without an
    /// instance.
    /// </summary>
    private static List<UnitFrameColor> listUnitFrame;
    public static Color GetColorFrameUnit(UserData.ColorType colorType)
    {
        // Until an Awake has filled the list, every colour comes back white.
        if (listUnitFrame == null)
            return Color.white;
        foreach (UnitFrameColor c in listUnitFrame)
        {
            if (c.colorType == colorType)
                return c.color;

        }

        Debug.LogError("Error: static Color GetColorFrameUnit");
        return Color.white;
    }



    public string TestText;

    /// <summary>
    /// ContextMenu entries run from the inspector; this one sends GetListQuest and ignores the
    /// reply.
    /// </summary>
    [ContextMenu("GetQwest")]
    public void Test_GetChest()
    {
        RequestController.Send(RequestController.Request.GetListQuest, null);
    }

    [ContextMenu("SetQuestProgress")]
    public void Test_SetQuestProgress()
    {
    }

    [ContextMenu("SetWinBattles")]
    public void Test_SetWinBattles()
    {
        

    }


    #endregion

    #endregion
}
