/*
 * Post-battle result window. Show reads the rating change, gold award, chest name and limit flag
 * from its parameters, colours the rating by sign, and shows the chest panel only when a chest was
 * won. Button_Cancel refreshes user info and the page before hiding.
 */
using UnityEngine;
using UnityEngine.UI;

public class WindowEndTheFight : BasicWindow
{
	[SerializeField] Text lebelRating;

	[Header("Сheat")]
	[SerializeField] GameObject panelСheat;
	[SerializeField] Image iconСheat;
	[SerializeField] Text lebelСheatName;
	[SerializeField] GameObject limitCheast;

	[Header("Coin")]
	[SerializeField] GameObject panelСoin;
	[SerializeField] Text lebelCoin;

    public override void Show(object[] parm)
    {
		// Needs at least four parameters in the order int, int, string, bool; the casts throw on
		// other types.
		if(parm.Length < 4){
			Debug.LogError("Я не могу открыть это окно без параметра");
			return;
		}
        base.Show(new object[0]);

	    int ratingChange = (int)parm[0];
	    int awardGolds = (int)parm[1];
	    string nameChest = (string)parm[2];
	    bool isLimitChest = (bool)parm[3];

        if(ratingChange > 0){
            lebelRating.text = string.Format("<color=#97ED28FF>+{0}</color>", ratingChange);
        }else{
            print(ratingChange);
            lebelRating.text = string.Format("<color=#ED5D28FF>{0}</color>", ratingChange);
        }

		lebelCoin.text = string.Format("+{0}", awardGolds);

		// A chest name of "-" means no chest, so the coin panel moves to x 0; otherwise it sits at
		// x 110 beside the chest.
		if (nameChest == "-")
		{
			panelСheat.SetActive(false);
			panelСoin.transform.localPosition = new Vector3(0, 40, 0);
		}
		else
		{
			panelСheat.SetActive(true);
			panelСoin.transform.localPosition = new Vector3(110, 40, 0);

			iconСheat.sprite = CoreMenu.myAddress.GetSpriteChest(nameChest, false);
			lebelСheatName.text = Localizer.GetTextLocalize(nameChest);
			limitCheast.SetActive(isLimitChest);
		}
    }

	public void Button_Cancel()
	{
		UIManager.myAddress.UpdateUserInfo();
		UIManager.myAddress.UpdatePage();
		Hide();
	}
}
