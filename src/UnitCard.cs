/*
 * Shows a unit card. SetData activates the card and sets the unit's view sprite and its colour
 * frame, while SetNotActive hides both layers and shows the placeholder.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnitCard : MonoBehaviour
{
    [SerializeField] private Image layerUnit;
    [SerializeField] private Image layerFrameColor;

    [Space]
    [SerializeField] private GameObject objectNotActive;

    public void SetData(UserData.RaceType race, string unitName, UserData.ColorType colorType)
    {
        SwitchActive(true);
        layerUnit.sprite = CoreMenu.myAddress.GetUnitData(race, unitName).view;

        // White units get no frame, so the frame layer that SwitchActive just turned on is hidden
        // again.
        if (colorType != UserData.ColorType.White)
        {
            layerFrameColor.gameObject.SetActive(true);
            layerFrameColor.sprite = CoreMenu.myAddress.GetCFrameUnitSprite(colorType);
        }
        else
        {
            layerFrameColor.gameObject.SetActive(false);
        }
    }

    public void SetNotActive()
    {
        SwitchActive(false);
    }

    private void SwitchActive(bool active)
    {
        layerUnit.gameObject.SetActive(active);
        layerFrameColor.gameObject.SetActive(active);
        objectNotActive.SetActive(!active);
    }
}
