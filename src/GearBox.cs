/*
 * Box-shaped ObjectAsButton that opens when clicked and closes when the equipment panel raises
 * onWindowClose. A click while the simulated button is not interactable does nothing, except in
 * VR, where it shows errorMessageVR for 7 seconds.
 */
using UnityEngine;

public class GearBox : ObjectAsButton
{
    [SerializeField]
    private EquipmentPanel equipmentPanel;
    
    [SerializeField]
    private Animator animator;

    protected override void Start()
    {
        base.Start();
        if (equipmentPanel != null)
        {
            equipmentPanel.onWindowClose += HideAnim;
        }
    }

    private void HideAnim()
    {
        animator.Play("Box_Close");
    }

    public override void Clicked(RaycastHit hit)
    {
        // Returning here skips base.Clicked and the open animation, so the panel and box stay
        // shut.
        if (!buttonToSimulate.interactable)
        {
            if (Configure.Instance.VR)
            {
                VRTutorial.Instance.Show(errorMessageVR);
                VRTutorial.Instance.SetHideTime(7f);
            }
            return;
        }
        base.Clicked(hit);
        animator.Play("Box_Open");
    }
}
