/*
 * Base window: Show activates it; Hide fires the Animator's "close" trigger, or without an
 * Animator calls CloseAnimationFinish at once, which runs the CloseFinish hook and then
 * deactivates it.
 */
using UnityEngine;
public class BasicWindow : MonoBehaviour {
    protected Animator anim;
    public bool IsOpen {
        get { return gameObject.activeSelf; }
    }

    void Awake() {
        anim = this.GetComponent<Animator>();
    }

    public virtual void Show(params System.Object[] parm) {
        gameObject.SetActive(true);
    }

    public virtual void Hide() {
        if (anim != null) {
            anim.SetTrigger("close");
        } else {
            CloseAnimationFinish();
        }
    }

    public virtual void UIUpdate() {

    }

    /// <summary>
    /// After the "close" trigger, IsOpen stays true until this runs.
    /// </summary>
    public void CloseAnimationFinish() {
        CloseFinish();
        gameObject.SetActive(false);
    }

    protected virtual void CloseFinish() {

    }
}
