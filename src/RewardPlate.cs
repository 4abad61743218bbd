/*
 * Shows a reward amount as "+N" with an icon picked by amount tier, and activates the plate; Clear
 * hides it again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RewardPlate : MonoBehaviour
{
    [Header("UI Managers")]
    [SerializeField] private Image image;
    [SerializeField] private Text lebel;

    [Header("Settings")]
    [SerializeField] private List<Sprite> listIcon;
    [SerializeField] private List<int> listFromSum;

    public void Init(int sumReward)
    {
        if (listIcon.Count > 0)
        {
            image.sprite = GetIcon(sumReward);
            image.SetNativeSize();
        }
        lebel.text = string.Format("+{0}", sumReward);
        gameObject.SetActive(true);
    }

    public void Clear()
    {
        if (gameObject.activeSelf)
            gameObject.SetActive(false);
    }

    private Sprite GetIcon(int sum)
    {
        // Walks the thresholds from last to first and takes the icon at the first index whose
        // threshold the sum strictly exceeds. With thresholds 0, 100, 500, a sum of 100 gets icon
        // 0.
        for (int i = listFromSum.Count - 1; i > -1; i--)
        {
            if (sum > listFromSum[i])
            {
                return listIcon[i];
            }
        }
        Debug.LogError(string.Format("в {0} при вызове GetIcon что то пошло не так ", gameObject.name));
        return null;
    }
}
