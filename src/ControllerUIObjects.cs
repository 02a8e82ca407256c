/*
 * Holds references to a controller model's button parts and their tooltip objects for
 * VRControllerBase to toggle, and hides the model on start.
 */
using UnityEngine;
using VRTK;
using Valve.VR;

public class ControllerUIObjects : MonoBehaviour
{
    [SerializeField] private GameObject model;
    public GameObject trigger;
    public GameObject trackpad;
    public GameObject menubutton;
    public GameObject extra;

    [Header("Tooltips")]
    public GameObject triggerTooltip;
    public GameObject padDownTooltip;
    public GameObject padUpTooltip;
    public GameObject menuTooltip;

    private void Awake()
    {
        if (model)
            model.SetActive(false);
    }
}
