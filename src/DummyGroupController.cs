/*
 * Switches an animator between an idle and an activated animation depending on whether the head
 * collider overlaps the activation collider. Activation happens at once, but the return to idle
 * waits for the current animation cycle to wrap.
 */
using UnityEngine;

public class DummyGroupController : MonoBehaviour
{
    public string IdleAnimation = null;

    public string ActivatedAnimation = null;

    public Collider ActivationCollider = null;

    public Collider HeadCollider = null;

    public Animator Animator = null;

    private bool active;

    private float lastAnimationPlaybackTime = 0.0f;

    void OnEnable()
    {
        this.Animator.Play(this.IdleAnimation, 0);

        this.ActivationCollider.enabled = false;
        this.active = false;
    }

    void Update()
    {
        // Normalized time counts whole loops, so wrapping it into 0–1 and comparing it with the
        // previous frame detects a new cycle, for example 0.97 followed by 0.03.
        float animationPlaybackTime = Mathf.Repeat(this.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime, 1.0f);

        bool looped = animationPlaybackTime < this.lastAnimationPlaybackTime;
        if (!this.active && IsPlayerInActivationArea())
        {
            this.active = true;
            PlayAnimation(this.ActivatedAnimation);

        }
        else if (this.active && !IsPlayerInActivationArea())
        {
            if (looped)
            {
                PlayAnimation(this.IdleAnimation);
                this.active = false;
            }
        }

        this.lastAnimationPlaybackTime = animationPlaybackTime;
    }

    private bool IsPlayerInActivationArea()
    {
        this.ActivationCollider.enabled = true;
        bool playerInActivationArea = this.ActivationCollider.bounds.Intersects(this.HeadCollider.bounds);
        this.ActivationCollider.enabled = false;

        return playerInActivationArea;
    }

    private void PlayAnimation(string animationName)
    {
        Debug.Log("Playing " + animationName);
        // Cross-fades over one second rather than a fraction of the clip, on layer 0, starting the
        // new state at its beginning.
        this.Animator.CrossFadeInFixedTime(animationName, 1.0f, 0, 0.0f);
    }
}
