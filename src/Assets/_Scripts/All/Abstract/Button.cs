/*
 * Component for a clickable object with a collider. A mouse release on it raises OnClick, which
 * Awake links to the ClickedEvent set in the inspector. Hover enter and exit each start an
 * overridable coroutine, which does nothing here.
 */
using UnityEngine;
using System.Collections;
using System;
using Assets._Scripts.All.Abstract;

namespace Assets._Scripts.All.Abstract
{

    public class Button : MonoBehaviour
    {
        public UnityEngine.UI.Button.ButtonClickedEvent ClickedEvent;

        protected bool MouseOverLock;

        public event Action OnClick;

        protected virtual void Awake()
        {
            OnClick += ClickedEvent.Invoke;
        }

        protected virtual void OnMouseOver()
        {
            // Unity calls OnMouseOver every frame while the pointer is over the collider. The lock
            // lets _OnMouseOver start only once per hover, and OnMouseExit clears the lock again.
            if (MouseOverLock)
                return;

            MouseOverLock = true;

            StartCoroutine(_OnMouseOver());
        }

        protected virtual void OnMouseExit()
        {
            if (!MouseOverLock)
                return;

            MouseOverLock = false;

            StartCoroutine(_OnMouseExit());
        }

        protected virtual void OnMouseUp()
        {
            // Exceptions from listeners are logged instead of thrown. A failing listener still
            // stops the listeners after it in OnClick's invocation list.
            try
            {
                if (OnClick != null)
                    OnClick();
                else
                    Debug.LogError("OnClick not Set ", this);
            }
            catch (Exception exc)
            {
                Debug.LogError(exc);
            }
        }

        protected virtual IEnumerator _OnMouseExit()
        {
            yield break;
        }

        protected virtual IEnumerator _OnMouseOver()
        {
            yield break;
        }
    }
}
