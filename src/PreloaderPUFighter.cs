/*
 * Fills one fighter's card on the battle loading screen. The avatar and nickname come straight
 * from the arguments, while the race logo, race colour, rank icon and rank colour are looked up
 * through CoreMenu.myAddress.
 */
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// При загрузки боя, показ игрока который присоединился к бою.
/// </summary>
public class PreloaderPUFighter : MonoBehaviour
{
    [Header("User")]
    [SerializeField] private Image avatar;
    [SerializeField] private Text lebelNickName;

    [Header("Race")]
    [SerializeField] private Image raceLogo;
    [SerializeField] private Text lebelNameRace;

    [Header("Rang")]
    [SerializeField] private Image rangIcon;
    [SerializeField] private Text lebelRang;

    /// <summary>
    /// Инициализация игрока.
    /// </summary>
    public void Init(Sprite ava, string nick, UserData.RaceType race, int title, int rank)
    {
        avatar.sprite = ava;
        lebelNickName.text = nick;

        raceLogo.sprite = CoreMenu.myAddress.GetLogoRace(race, true);
        lebelNameRace.text = Localizer.GetTextLocalize(race.ToString());
        lebelNameRace.color = CoreMenu.myAddress.GetColorRace(race);

        rangIcon.sprite = CoreMenu.myAddress.GetRangLogo(title);
        // The label shows the rank number, while the icon and colour are chosen by title.
        lebelRang.text = rank.ToString();
        lebelRang.color = CoreMenu.myAddress.GetRangColor(title);
    }
}
