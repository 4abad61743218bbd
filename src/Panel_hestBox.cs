/*
 * Fills the chest slots from the user's chest list and supplies slot background sprites.
 */
using MainMenu.AdditionsToUser;
using System.Collections.Generic;
using UnityEngine;

public class PanelСhestBox : MonoBehaviour
{
    [SerializeField]
    List<Sprite> listBeckUIBox;

    [SerializeField]
    List<ChestBoxElement> listButtonChest;


    /// <summary>
    /// Clears every slot first, so slots beyond the chest count stay empty; the i-th chest goes to
    /// the i-th slot, and more chests than slots makes the indexer throw.
    /// </summary>
    public void SetСhest()
    {
        List<InfoChest> listInfoChest = CoreMenu.userData.chestInfo;

        foreach (var item in listButtonChest)
        {
            item.Clear();
        }

        if (listInfoChest.Count>0)
        {
            for (int i = 0; i< listInfoChest.Count; i++)
            {
                listButtonChest[i].Init(i, listInfoChest[i]);
            }
        }

    }

    public Sprite GetBeckBox(int index)
    {
        return listBeckUIBox[index];

    }


}
