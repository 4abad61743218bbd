/*
 * One clickable country outline on the map for a race. Start hooks a click handler to the border's
 * Button and disables Update. Selecting the country shows the highlight and enables Update, which
 * fades the highlight's alpha along MapCore.selectAnimation starting from time zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMapCountries : MonoBehaviour
{
    [SerializeField] private UserData.RaceType race;

    [Header("Borders")]
    [SerializeField] private Image border;
    [SerializeField] public Image borderSelect;

    public MapPage MapCore { private get; set; }
    public UserData.RaceType GetRace { get { return race; } }

    private float curAnimTime = 0;

    private void Start()
    {
        // Pixels with alpha below 0.1 do not register hits, so clicks on transparent parts of the
        // sprite are ignored.
        border.alphaHitTestMinimumThreshold = 0.1f;

        var button = border.GetComponent<Button>();
        button.onClick.AddListener(ClickBorder);

        enabled = false;
    }

    private void Update()
    {
        SetAlpha(MapCore.selectAnimation.Evaluate(curAnimTime));
        curAnimTime += Time.deltaTime;
    }

    public void ClickBorder()
    {
        Debug.LogFormat("ClickBorder: {0}", GetRace);
        MapCore.ClickCountriesBorder(GetRace);
        SelectCountries(true);
    }

    public void SelectCountries(bool select)
    {
        borderSelect.gameObject.SetActive(select);
        curAnimTime = 0;
        SetAlpha(0);
        enabled = select;
    }

    private void SetAlpha(float a)
    {
        var c = borderSelect.color;
        c.a = a;
        borderSelect.color = c;
    }
}
