/*
 * Shrinks a UI element while it is pressed and restores its scale on release. It also sets its
 * label to a localization key each time it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MUButton : MonoBehaviour, IPointerUpHandler, IPointerDownHandler {

    [SerializeField]
    LocalUIText label;
   [SerializeField]
    string localKey;

	private RectTransform myTransform;

    [Space]
    [SerializeField]
    float downSize = 0.9f;
    float normSize = 1f;

    // Use this for initialization
    void Awake () {
		myTransform = GetComponent<RectTransform> ();
		// Only the x scale is kept, and both sizes are applied to all three axes, so a non-uniform
		// scale becomes uniform on the first press.
		normSize = myTransform.localScale.x;
	}
   // Use this for initialization
   void Start () {
    }
   void OnEnable()
    {
        if (label != null)
        {
            label.Textlocalize = localKey;
        }
 
	}

    public void OnPointerUp(PointerEventData eventData)
    {
        myTransform.localScale = new Vector3(normSize, normSize, normSize);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        myTransform.localScale = new Vector3(downSize, downSize, downSize);
    }
}
