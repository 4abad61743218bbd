/*
 * Displays one stat row made of an icon, a name and a value; the write-only properties each set
 * one part, and SetData sets all three at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIUintProperties : MonoBehaviour
{
    [SerializeField] private Image icon;
    [SerializeField] private Text lebelName;
    [SerializeField] private Text lebelValues;

    public Sprite SetIcon { set { icon.sprite = value; } }

    public string SetTitle { set { lebelName.text = value; } }

    public string SetValues { set { lebelValues.text = value; } }

    public void SetData(Sprite spriteIcon, string title, string values)
    {
        icon.sprite = spriteIcon;
        lebelName.text = title;
        lebelValues.text = values;
    }
}
