/*
 * Plays an Animation on click, using the component on the same object when none is assigned and
 * removing itself if there is none. With singleClick set, only the first click plays it.
 */
using UnityEngine;

public class ClickableAnimate : MonoBehaviour, Clickable
{
    public Animation anim;
    public bool singleClick;
    private bool clicked;

    void OnEnable()
    {
        if (!anim)
        {
            anim = GetComponent<Animation>();
        }
        if (!anim)
        {
            Destroy(this);
        }
    }

    public void Clicked(RaycastHit hit)
    {
        if (singleClick)
        {
            if (clicked)
            {
                return;
            }
            clicked = true;
        }
        anim.Play();
    }
}
