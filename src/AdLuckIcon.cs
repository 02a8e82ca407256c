/*
 * Drives the icon's animator from Configure.Instance.luckTimer each frame: it shows the icon when
 * the timer is positive, blinks it at 15 or below, and hides it at zero.
 */
using UnityEngine;

public class AdLuckIcon : MonoBehaviour
{
    public Animator animator;
    public bool visible;
    public bool endIsNear;

    void Awake()
    {
        // Starts at the end of the Hide state, so the icon begins hidden.
        animator.Play("Hide", 0, 1f);
    }

    void Reset()
    {
        animator = GetComponent<Animator>();
    }

    void Update()
    {
        if (visible)
        {
            // Hiding requires endIsNear, so a shown icon always gets the StartBlink trigger, for
            // at least one frame, before it hides.
            if (endIsNear && Configure.Instance.luckTimer <= 0)
            {
                visible = false;
                endIsNear = false;
                animator.SetTrigger("Hide");
            }
            else if (!endIsNear && Configure.Instance.luckTimer <= 15)
            {
                endIsNear = true;
                animator.SetTrigger("StartBlink");
            }
        }
        else
        {
            if (Configure.Instance.luckTimer > 0)
            {
                visible = true;
                endIsNear = false;
                animator.SetTrigger("Show");
            }
        }
    }
}
