/*
 * Slides a panel between where it starts and the world origin, using coroutines that Lerp the
 * position each frame. Start records the start position and subscribes handlers: finishing a show
 * allows hiding, and finishing a hide allows showing. Requesting a show while a hide is running
 * aborts the hide. Subclasses that override Start must call the base so these flags and StartPos
 * are set.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Assets._Scripts.All.Abstract
{
    public abstract class Panel : MonoBehaviour
    {
        protected Vector3 StartPos;
        public Effect Effect;
        public float Speed;
        protected bool CanHide;
        protected bool CanShow;

        protected virtual void Start()
        {
            CanShow = true;
            StartPos = transform.position;
            OnOpen+=()=>
            {
                CanShow = false;
                CanHide = true;
            };

            OnHide += () =>
            {
                CanShow = true;
                CanHide = false;
            };
        }

        public virtual void ShowPanel()
        {
            // Setting this at once is what makes a running hide coroutine give up on its next
            // frame.
            CanShow = true;
            StartCoroutine(_ShowPanel());
        }

        public virtual void HidePanel()
        {
            // CanHide turns true only after a show has finished and OnOpen has fired.
            if (!CanHide) return;
                StartCoroutine(_HidePanel());
        }
        protected virtual IEnumerator _ShowPanel()
        {
            // Panels always open at the world origin, whatever StartPos is.
            var targetPos = Vector3.zero;
            switch (Effect)
            {
                case Effect.None:
                {
                    while (Vector3.Distance(targetPos, transform.position) > 0.1f)
                    {
                        // Lerp by Speed * deltaTime closes a fixed fraction of the gap each frame.
                        // The loop ends within 0.1, then the line after the switch snaps to the target.
                        transform.position = Vector3.Lerp(transform.position, targetPos, Speed * Time.deltaTime);
                        yield return null;
                    }
                }
                    break;
                // Sortie moves exactly like None. Any other Effect value skips the motion and
                // snaps at once.
                case Effect.Sortie:
                    while (Vector3.Distance(targetPos, transform.position) > 0.1f)
                        
                    {
                        transform.position = Vector3.Lerp(transform.position, targetPos, Speed * Time.deltaTime);
                        yield return null;
                    }
                    break;
            }
            transform.position = targetPos;
            if (OnOpen!=null) OnOpen();
        }

        public event Action OnOpen;
        public event Action OnHide;
        protected virtual IEnumerator _HidePanel()
        {
            while (Vector3.Distance(transform.position, StartPos) > 0.1)
            {
                transform.position = Vector3.Lerp(transform.position, StartPos, Speed * Time.deltaTime);
                // ShowPanel set this, so the hide stops mid-way without snapping or raising
                // OnHide. Clearing CanHide keeps a second hide from starting before the new show
                // finishes.
                if (CanShow)
                {

                    CanHide = false;
                    yield break;
                }
                yield return null;
            }
            transform.position = StartPos;
            if (OnHide != null) OnHide();
        }
    }
}
