/*
 * Shows one chest slot of the chest panel and routes taps on it. PanelСhestBox calls Clear on
 * every slot and then Init on the filled ones, so a slot is either an empty placeholder or shows
 * one InfoChest. Setinfo picks the labels, icon position and background from the chest status
 * "new", "wait" or "ready", and Update refreshes the countdown and open cost about once a second
 * while the status is "wait". A tap opens a ready chest right away, or else opens the chest window
 * for this slot.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ChestBoxElement : MonoBehaviour , IPointerUpHandler
{
    [SerializeField]
    PanelСhestBox panelСhestBox;

    [Space]
    [SerializeField]
    Image imageUIBox;

    [Space]
    [SerializeField]
    GameObject objPlaceChest;

    [Space]
    [SerializeField]
    Image iconСhest;
    [SerializeField]
    Transform TransformIconСhest;

    [Header("Top Panel")]
    [SerializeField]
    GameObject topPanel;
    [SerializeField]
    Text lebelTitle;

    [Space]
    [SerializeField]
    GameObject objOpenNow;
    [SerializeField]
    Text lebelOpenCost; // стоимость открытия кротра

    [Header("PanelLebel")]

    [SerializeField]
    GameObject pl_TapToUnlock;

    [SerializeField]
    GameObject pl_Locked;

    [SerializeField]
    GameObject pl_Open;

    [SerializeField]
    GameObject pl_OpeningTime;

    //pl_TapToUnlock, pl_Locked
    [Space]
    [SerializeField]
    List<Text> listLebelTimeUnlock;

    [Space]
    [SerializeField]
    Text lebelTimeOpen; // время открытия кротра

    /// <summary>
    /// Slot index from Init, passed to the chest window when the slot is tapped.
    /// </summary>
    int posElement;
    MainMenu.AdditionsToUser.InfoChest curChest ;

    /// <summary>
    /// isTime is true only for a "wait" chest; _timer counts down from timerDelay seconds, so
    /// Update rewrites the labels about once per second rather than every frame.
    /// </summary>
    bool isTime = false;
    float timerDelay = 1;
    float _timer = 1;

    /// <summary>
    /// Инициализация бокса сохнад.
    /// </summary>
    /// <param name="posBox">Его позиция.</param>
    /// <param name="info">Сам сундук</param>
    public void Init(int posBox, MainMenu.AdditionsToUser.InfoChest info)
    {             
        posElement = posBox;
        curChest = info;
        Setinfo();     
    }
    /// <summary>
    /// Returns the slot to its empty look: drops the chest so OnPointerUp ignores taps, hides every
    /// chest panel and label, shows the placeholder and sets background sprite 0.
    /// </summary>
    public void Clear()
    {
        curChest = null;
        isTime = false;
        topPanel.SetActive(false); 
        lebelTitle.gameObject.SetActive(false);    
        objOpenNow.SetActive(false);

        iconСhest.gameObject.SetActive(false);

        pl_TapToUnlock.SetActive(false); // зеленый
        pl_Locked.SetActive(false); // красный
        pl_Open.SetActive(false); // желтый
        pl_OpeningTime.SetActive(false); // желтый, красный

        objPlaceChest.SetActive(true);  // блокиратор
        imageUIBox.sprite = panelСhestBox.GetBeckBox(0);
    }    
    /// <summary>
    /// Only turns panels on, never off, so it relies on Clear having run first; a second Init
    /// without Clear would leave panels from the old status visible. A "new" chest keeps the
    /// background sprite that Clear set, "wait" uses sprite 1 and "ready" sprite 2; any other
    /// status shows just the icon.
    /// </summary>
    void Setinfo()
    {
        objPlaceChest.SetActive(false);
        isTime = false;
        iconСhest.gameObject.SetActive(true);
        //pl_TapToUnlock, pl_Locked // круга ничего нет "new"
        //pl_Open // Можно открыть "ready"
        //pl_OpeningTime // Время открытия "wait"
        iconСhest.sprite = CoreMenu.myAddress.GetSpriteChest(curChest.chestName);

        TransformIconСhest.localPosition = new Vector3(0, -5, 0);

        if (curChest.status == "new")
        {
            // When another chest is already opening, this one shows the locked panel instead of
            // tap-to-unlock.
            if(!CoreMenu.userData.OpeningChest()) // Есть ли уже открывающийся сундук
            {
                pl_TapToUnlock.SetActive(true);
            }
            else
            {
                pl_Locked.SetActive(true);
            }

            SetLebelUnlockTime();
            topPanel.SetActive(true); // верхняя цена 
            lebelTitle.gameObject.SetActive(true);
            // The lookup key is built from the chest title, e.g. a title of 3 looks up "Title_3";
            // a key missing from the table comes back unchanged.
            lebelTitle.text = Localizer.GetTextLocalize( "Title_" + curChest.title.ToString());
        }
        else if(curChest.status == "wait")
        {
            isTime = true;
            pl_OpeningTime.SetActive(true);
            lebelTimeOpen.text = curChest.GetUITime;
            lebelOpenCost.text = curChest.CostOpen.ToString();
            topPanel.SetActive(true); // верхняя цена 
            objOpenNow.SetActive(true);
            lebelOpenCost.text = curChest.CostOpen.ToString();

            imageUIBox.sprite = panelСhestBox.GetBeckBox(1);
        }
        else if (curChest.status == "ready")
        {
            // A ready chest raises its icon to y 10 from the default -5 set above.
            TransformIconСhest.localPosition = new Vector3(0, 10, 0);
            pl_Open.SetActive(true);
            imageUIBox.sprite = panelСhestBox.GetBeckBox(2);
        }


    }

    /// <summary>
    /// Writes the same unlock time text into every label in listLebelTimeUnlock.
    /// </summary>
    void SetLebelUnlockTime()
    {
        string str = curChest.GetUITime;
        
        foreach(var item in listLebelTimeUnlock)
        {
            item.text = str;
        }     
    }

    void Update()
    {
        if (isTime)
        {
            // At 60 frames per second _timer drops by about 0.0167 a frame, reaches zero after
            // about 60 frames and is reset to timerDelay.
            _timer -= Time.deltaTime;
            if (_timer <= 0)
            {
                _timer = timerDelay;
                lebelTimeOpen.text = curChest.GetUITime;
                lebelOpenCost.text = curChest.CostOpen.ToString();
            }
        }
    }


    /// <summary>
    /// Taps on an empty slot do nothing; a "ready" chest is opened at once, any other status opens
    /// the chest window with this slot index and chest.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        if (curChest != null)
        {
            if (curChest.status == "ready")
            {
                CoreMenu.myAddress.ChestOpen(curChest);
            }
            else
            {
                UIManager.myAddress.OpenWindow("СhestBox", posElement, curChest);
            }
        }

    }
}
