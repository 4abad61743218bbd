/*
 * Lets clicks on this object act on a button. A pointer click is passed to TargetButton when one
 * is assigned, and then ClickedEvent is raised. The pointer up and down handlers do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Assets._Scripts.Game.Ui
{
    public class ClickArea : MonoBehaviour, IPointerClickHandler, IPointerUpHandler, IPointerDownHandler
    {
        public Button TargetButton;
        public Button.ButtonClickedEvent ClickedEvent;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (TargetButton)
            {
                TargetButton.OnPointerClick(eventData);
            }
            ClickedEvent.Invoke();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
        }

        public void OnPointerDown(PointerEventData eventData)
        {
        }
    }
}
