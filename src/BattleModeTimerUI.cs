/*
 * Shows the storm countdown as minutes and seconds with a translated stage label; the animator's
 * Show and Hide states toggle it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using IceEngine;

public class BattleModeTimerUI : MonoBehaviour
{
    public Text timer;
    public Text label;
    public Animator animator;

    uint currentTime;

    bool visible = false;

    public uint TimeInSeconds
    {
        set
        {
            // Ignored while hidden or unchanged; 125 shows as 2:05.
            if (!visible || currentTime == value) return;
            currentTime = value;
            timer.text = string.Format("{0}:{1:00}", currentTime / 60, currentTime % 60);
        }
    }

    void Awake()
    {
        // Jumps to the end of Hide so the timer starts hidden.
        animator.Play("Hide",0,1f);
    }

    public void Show(string message)
    {
        visible = true;
        label.text = "                    " + Translate.String(message);
        animator.Play("Show");
    }

    public void Hide()
    {
        visible = false;
        animator.Play("Hide");
    }
}
