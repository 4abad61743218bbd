/*
 * Two buttons react to the pointer through coroutines overridden from Abstract.Button. ScaleButton
 * eases down to 90% of its X and Y size on hover and back on exit, and SpriteButton swaps its
 * sprite. Each ScaleButton loop checks MouseOverLock every frame and stops as soon as the hover
 * state has flipped, so the two animations never pull against each other.
 */
using System.Collections;
using Assets._Scripts.All.Abstract;
using UnityEngine;

namespace Assets._Scripts.All.Buttons
{
    public class ScaleButton : Abstract.Button
    {
        private Vector3 _scleOffset;
        private Vector3 _startScale;
        private const int Speed = 3;
        
        void Start()
        {
            // Only X and Y get an offset, so Z scale stays as it is. Example: (2,2,1) gives a
            // hover target of (1.8,1.8,1).
            _scleOffset = new Vector3(0.1f*transform.localScale.x, 0.1f*transform.localScale.y);
            _startScale = transform.localScale;
        }

        protected override IEnumerator _OnMouseOver()
        {
            var target = _startScale - _scleOffset;

            while (Vector3.Distance(transform.localScale, target) > 0.01f)
            {
                if (!MouseOverLock)
                {
                    yield break;
                }
                
                // Each frame the scale moves a Speed*deltaTime share of the remaining gap, so it
                // slows near the target. The loop ends within 0.01.
                transform.localScale = Vector3.Lerp(transform.localScale, target, Speed * Time.deltaTime);
                
                yield return null;
            }
        }

        protected override IEnumerator _OnMouseExit()
        {
            var target = _startScale;

            while (Vector3.Distance(transform.localScale, target) > 0.01f)
            {
                if (MouseOverLock)
                {
                    yield break;
                }
                
                transform.localScale = Vector3.Lerp(transform.localScale, target, Speed * Time.deltaTime);
                
                yield return null;
            }
        }
    }

    class SpriteButton : Abstract.Button
    {
        public Sprite SelectButtonSprite;
        private Sprite _buttonSprite;
        private SpriteRenderer _spriteRenderer;

        void Start()
        {
            _spriteRenderer = GetComponent<SpriteRenderer>();
            // Captured once in Start so that mouse exit can restore it.
            _buttonSprite = _spriteRenderer.sprite;
        }

        protected override IEnumerator _OnMouseExit()
        {
            _spriteRenderer.sprite = _buttonSprite; 
            yield break;
        }

        protected override IEnumerator _OnMouseOver()
        {
            _spriteRenderer.sprite = SelectButtonSprite;
            yield break;
        }
    }
}
