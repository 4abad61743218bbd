/*
 * Central menu UI controller, reachable through the static myAddress set in Awake. Awake turns the
 * inspector lists of named pages and windows into lookup dictionaries, so a name that appears
 * twice makes Dictionary.Add throw there. Tab_Press closes every open window, opens the page for a
 * tab index from 0 to 4 through OpenPage, which hides the previously shown page, and then moves
 * the active tab highlight. The other methods refresh the user panels, the event-tab counter and
 * the current page or window, and hand off to the chest-opening and battle-loading screens.
 */
using System.Collections.Generic;
using UnityEngine;
using MainMenu.UIOther;

public class UIManager : MonoBehaviour
{
    public static UIManager myAddress;

    [System.Serializable]
    private struct STLPage
    {
        public string name;
        public BasicPage page;
    }
    [System.Serializable]
    private struct STLWindow
    {
        public string name;
        public BasicWindow window;
    }

    [Header("Managers OnAllPages")]
    [SerializeField] private UIUserInfo panelUserInfo;
    [SerializeField] private UIPanelAccount panelAccount;

    [Space]
    [SerializeField] private List<GameObject> listTabActive;
    [SerializeField] private UILebelNotification eventTabLBN;
    [SerializeField] private List<GameObject> TabClosedTutorial;
    [SerializeField] private GameObject LockClosedTutorial;

    [Header("Managers Page")]
    [SerializeField] private List<STLPage> pageList;
    private Dictionary<string, BasicPage> dbPage;

    [Header("Managers Window")]
    [SerializeField] private List<STLWindow> windowList;
    private Dictionary<string, BasicWindow> dbWindow;

    [Header("Managers Between Page")]
    [SerializeField] private ChestOpeningBetween chestOpening;
    [SerializeField] private LoadingBattel loadBattel;


    private BasicPage currentOpenPage;
    private BasicWindow currentWindow;

    private int currentTab = -1;

    private void Awake()
    {
        myAddress = this;

        dbPage = new Dictionary<string, BasicPage>();
        foreach (STLPage stl in pageList)
        {
            dbPage.Add(stl.name, stl.page);
        }

        dbWindow = new Dictionary<string, BasicWindow>();
        foreach (STLWindow stl in windowList)
        {
            dbWindow.Add(stl.name, stl.window);
        }
    }

    private void Start()
    {
        // The loading screen is optional, and Init runs only when one is assigned.
        if (loadBattel != null)
        {
            loadBattel.Init();
        }

        SetInTutorial();
    }

    public void SetUserInfo()
    {
        // Refreshes the user info panel first, then the account panel through UpdateUserInfo.
        panelUserInfo.SetDataInfo();
        UpdateUserInfo();
    }

    public void UpdateUserInfo()
    {
        panelAccount.UpdateData();
    }

    public void UpdateBottom()
    {
        eventTabLBN.SetCount(QuestData.GetNewNotification());
    }

    public void UpdatePage()
    {
        if (currentOpenPage != null)
        {
            currentOpenPage.UIUpdate();
        }
    }

    public void UpdateWindow()
    {
        // Only a window that is still open gets refreshed; a closed one stays remembered but is
        // left untouched.
        if (currentWindow != null && currentWindow.IsOpen)
        {
            currentWindow.UIUpdate();
        }
    }

    public void OpenPage(string namePage)
    {
        // An unknown name is logged and ignored, so the current page stays shown.
        if (!dbPage.ContainsKey(namePage))
        {
            Debug.LogError(namePage + " нету такой страницы");
            return;
        }

        if (currentOpenPage != null)
            currentOpenPage.Hide();

        // Opening the page that is already current hides it and then shows it again.
        dbPage[namePage].Show();
        currentOpenPage = dbPage[namePage];
    }

    public void OpenWindow(string nameWindow, params object[] parm)
    {
        if (!dbWindow.ContainsKey(nameWindow))
        {
            Debug.LogError(nameWindow + " нету такого окна");
            return;
        }

        // Opening a window does not close the others; currentWindow only tracks the one opened
        // last.
        dbWindow[nameWindow].Show(parm);
        currentWindow = dbWindow[nameWindow];
    }

    private void CloseWindow()
    {
        foreach (KeyValuePair<string, BasicWindow> window in dbWindow)
        {
            // Every open window is finished, not only currentWindow.
            if (window.Value.IsOpen)
                window.Value.CloseAnimationFinish();
        }
    }

    public void OpenShop(int tpShop)
    {
        // The page registered as "Shop" must be a ShopPage. The start position is set and tab 1 is
        // pressed only when the shop is not already active; a shop that is already showing is left
        // as it is.
        if (!dbPage["Shop"].IsActive)
        {
            (dbPage["Shop"] as ShopPage).SetOpenPos(tpShop);
            Tab_Press(1);
        }
    }

    public void OpenAwardsChest(string nameChest, string awardsJson)
    {
        chestOpening.Show(nameChest, awardsJson);
    }

    public void ShowLoadingBattel(params BattlePage.FighterInfo[] fighters)
    {
        // Uses LoadingBattel.myAddress, not the loadBattel field.
        LoadingBattel.myAddress.Show(fighters);
    }

    public void Tab_Press(int idTab)
    {
        CloseWindow();
        switch (idTab)
        {
            case 0:
                {
                    OpenPage("Event");
                    break;
                }
            case 1:
                {
                    OpenPage("Shop");
                    break;
                }
            case 2:
                {
                    OpenPage("Battle");
                    break;
                }
            case 3:
                {
                    OpenPage("Map");
                    break;
                }
            case 4:
                {
                    OpenPage("Barrack");
                    break;
                }
            // listTabActive is indexed by the same id, so it needs one highlight object per tab,
            // in this order.
            default:
                {
                    Debug.LogError("нету страницы");
                    break;
                }
        }

        // currentTab starts at -1, so the first press has no previous highlight to turn off.
        if (currentTab != -1)
        {
            listTabActive[currentTab].SetActive(false);
        }

        listTabActive[idTab].SetActive(true);
        currentTab = idTab;
    }

    private void SetInTutorial()
    {
        // Fewer than 4 recorded wins keeps the tutorial lock, and a missing key counts as 0. Under
        // the lock, the TabClosedTutorial objects are hidden and LockClosedTutorial is shown; from
        // 4 wins on it is the reverse.
        bool inTutorial = PlayerPrefs.GetInt("Statistic_CountOfWins", 0) < 4;

        foreach (GameObject g in TabClosedTutorial)
        {
            g.SetActive(!inTutorial);
        }
        LockClosedTutorial.SetActive(inTutorial);
    }
}
