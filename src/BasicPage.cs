using UnityEngine;
public class BasicPage : MonoBehaviour {
    /// <summary>
    /// Pages by their UIManager.Tab_Press ids. The race map leads on to the Battle tab, both in
    /// the tutorial (World, where the new player's battle hint waits) and after it (MatchCheck).
    /// </summary>
    public enum Pages {
        World = 2,
        MatchCheck = 2
    }

    protected Animator anim;
    public bool IsActive {
        get { return gameObject.activeSelf; }
    }

    void Awake() {
        anim = this.GetComponent<Animator>();
    }

    public virtual void Show() {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// With an Animator, the page stays active until CloseAnimationFinish is called after the close
    /// animation.
    /// </summary>
    public virtual void Hide() {
        if (anim != null) {
            anim.SetTrigger("close");
        } else {
            CloseAnimationFinish();
        }
    }

    public virtual void UIUpdate() {

    }

    public void CloseAnimationFinish() {
        // Subclass cleanup runs while the page is still active.
        CloseFinish();
        gameObject.SetActive(false);
    }

    public virtual void CloseFinish() {

    }
}
