/*
 * Provides a public method that deactivates the GameObject holding this component.
 */
using UnityEngine;

public class EventsForAnimationKeys : MonoBehaviour
{
    public EventsForAnimationKeys() {
    }
    public void DisableObject() 
	{       
        gameObject.SetActive(false); 
	}
}
