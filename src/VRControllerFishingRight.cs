/*
 * Drives the right VR hand. A laser pointer picks Clickable and highlightable objects, and the
 * trigger clicks the pointed target, then either pulls a grabbed fish toward a point in front of
 * the hand or drags a throwable object until the trigger is released. Pad up/down, the Oculus A
 * button and the left hand's X button press the bait refresh and lure buttons through synthetic
 * pointer clicks. Pointer enter/exit events set target and targetHighlight for OnTrigger to
 * consume, and grabbedFish is moved in FixedUpdate and let go in OnUntrigger.
 */
using UnityEngine;
using VRTK;
using Valve.VR.InteractionSystem;
using IceEngine;
using UnityEngine.UI;
using BaitAndEquipment;

public class VRControllerFishingRight : VRControllerBase
{
    Clickable target;
    HighlightObject targetHighlight;
    VRTK_SimplePointer pointer;
    FishHighlightPanel panel;

    [SerializeField]
    GameObject tutorialCanvasPrefab;
    [SerializeField]
    FishingScene scene;

    [SerializeField]
    GameObject handle;
    /// <summary>
    /// Seconds since the grab, capped at 1, used to ramp up the fish's pull speed.
    /// </summary>
    float grabTimer = 0;

    ThrowableObject throwable;
    FishHighlight grabbedFish;

    [SerializeField]
    Button useLure;

    [SerializeField]
    Button refreshBait;

    /// <summary>
    /// Hold point for a grabbed fish, 2.5 units ahead of and 1.8 units below the controller.
    /// </summary>
    Vector3 grabFishPosition { get { return transform.position + transform.forward * 2.5f - transform.up * 1.8f; } }

    public void SetHighlightPanel(FishHighlightPanel panel)
    {
        this.panel = panel;
    }

    /// <summary>
    /// Shows the pointer again when the hand is re-enabled. pointer is only assigned in Start, so
    /// the first enable does nothing.
    /// </summary>
    private void OnEnable()
    {
        if (pointer)
        {
            pointer.pointerObject.SetActive(true);
        }
    }

    protected override void Start()
    {
        base.Start();
        pointer = GetComponent<VRTK_SimplePointer>();
        trackedController.TriggerClicked += OnTrigger;
        trackedController.TriggerUnclicked += OnUntrigger;
        pointer.DestinationMarkerEnter += DoPointerIn;
        pointer.DestinationMarkerExit += DoPointerOut;

        if (Configure.Instance.Oculus)
        {
            VRTK_ControllerEvents events = GetComponent<VRTK_ControllerEvents>();
            if (!events)
            {
                events = gameObject.AddComponent<VRTK_ControllerEvents>();
            }
            events.ButtonAPressed += OculusTouchButtonA;
        }
        else
        {
            trackedController.PadClicked += PadClicked;
        }

        GameObject go = Instantiate(tutorialCanvasPrefab);
        go.transform.SetParent(transform, false);
        go.GetComponent<VRTutorial>().controller = this;
        StartCoroutine(SetHandleLayer());
    }

    System.Collections.IEnumerator SetHandleLayer()
    {
        yield return null;
        yield return null;
        handle.layer = LayerMask.NameToLayer("VRDrillHandle");
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (trackedController)
        {
            trackedController.TriggerClicked -= OnTrigger;
            trackedController.TriggerUnclicked -= OnUntrigger;
            trackedController.Gripped -= OnTrigger;
            trackedController.Ungripped -= OnUntrigger;
            trackedController.PadClicked -= PadClicked;
        }

        if (pointer)
        {
            pointer.DestinationMarkerEnter -= DoPointerIn;
            pointer.DestinationMarkerExit -= DoPointerOut;

            PauseScene.onPause -= OnPause;
            PauseScene.onUnpause -= OnUnpause;
        }
    }

    /// <summary>
    /// Releasing a hanging fish takes priority and uses up the press, and a hidden UI blocks
    /// everything after that. With a target, it raycasts again for the hit, clicks the target, and
    /// then either grabs a fish or starts dragging a ThrowableObject from the hit point. Clearing
    /// target makes each pointer entry good for one press.
    /// </summary>
    void OnTrigger(object sender, ClickedEventArgs e)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        if (scene.ReleaseFish())
        {
            return;
        }
        if (hidden)
        {
            return;
        }
        if (target != null)
        {
            RaycastHit hit;
            GetRaycastHit(out hit);
            target.Clicked(hit);

            grabbedFish = hit.transform.GetComponentInChildren<FishHighlight>();
            if (grabbedFish)
            {
                // High drag while held keeps the fish from overshooting the velocity set in
                // FixedUpdate. The panel, pointer and UI stay hidden until release.
                grabbedFish.drag = 10.0f;
                panel.gameObject.SetActive(false);
                pointer.pointerObject.SetActive(false);
                UI.SetActive(false);
            }
            else
            {
                throwable = hit.transform.GetComponent<ThrowableObject>();
                if (throwable)
                {
                    throwable.StartDrag(transform, hit.point, pointer.pointerObject);
                }
            }
            target = null;
        }
    }

    /// <summary>
    /// Restores the fish's low drag and the hidden UI, or ends a throwable drag.
    /// </summary>
    void OnUntrigger(object sender, ClickedEventArgs e)
    {
        if (hidden)
        {
            return;
        }
        if (grabbedFish)
        {
            grabbedFish.drag = 0.05f;
            panel.gameObject.SetActive(true);
            pointer.pointerObject.SetActive(true);
            UI.SetActive(true);
        }
        else if (throwable)
        {
            throwable.StopDrag();
            throwable = null;
        }
        grabbedFish = null;
    }

    /// <summary>
    /// Only near-vertical presses count, between 60 and 120 degrees from +x. Above 0.1 refreshes
    /// bait and below -0.1 uses the lure. Pad (0, 0.8) gives 90 degrees and refreshes bait, while
    /// pad (0.8, 0) gives 0 and does nothing.
    /// </summary>
    void PadClicked(object sender, ClickedEventArgs e)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        float angle = Vector2.Angle(new Vector2(e.padX, e.padY), new Vector2(1, 0));
        if (angle > 60 && angle < 120)
        {
            if (e.padY > 0.1f)
            {
                refreshBait.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(IceEngine.ScreenManager.Instance.EventSystem));
            }
            else if (e.padY < -0.1f)
            {
                OnUseLure();
            }

        }
    }

    public void OnUseLure()
    {
        useLure.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(IceEngine.ScreenManager.Instance.EventSystem));
    }

    private void OculusTouchButtonA(object sender, ControllerInteractionEventArgs e)
    {
        refreshBait.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(IceEngine.ScreenManager.Instance.EventSystem));
    }

    /// <summary>
    /// These pause handlers are subscribed only while the UI is hidden, so a pause shows the UI and
    /// unpausing restores the hidden state.
    /// </summary>
    void OnPause()
    {
        SetUIActive(true);
    }

    void OnUnpause()
    {
        SetUIActive(!hidden);
    }

    bool hidden = false;
    public void HideUI()
    {
        hidden = true;
        PauseScene.onPause += OnPause;
        PauseScene.onUnpause += OnUnpause;
        SetUIActive(false);
    }

    public void ShowUI()
    {
        hidden = false;
        PauseScene.onPause -= OnPause;
        PauseScene.onUnpause -= OnUnpause;
        SetUIActive(true);
    }

    /// <summary>
    /// panel stays unset until SetHighlightPanel is called, so it is the only part checked for
    /// null.
    /// </summary>
    void SetUIActive(bool active)
    {
        if (panel)
        {
            panel.gameObject.SetActive(active);
        }
        UI.SetActive(active);
        pointer.pointerObject.SetActive(active);
    }

    /// <summary>
    /// Looks for a Clickable on the hit object or its direct parent, and keeps the previous target
    /// if neither has one. The highlight moves to the first HighlightObject found in the hit's
    /// children, unhighlighting the previous one. Hitting the same one again does nothing, and
    /// hitting none clears it.
    /// </summary>
    void DoPointerIn(object sender, DestinationMarkerEventArgs e)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        Clickable c = e.target.GetComponent<Clickable>();
        if (c == null && e.target.parent != null)
        {
            c = e.target.parent.GetComponent<Clickable>();
        }
        if (c != null)
        {
            target = c;
        }

        HighlightObject h = e.target.GetComponentFromChildrenRecursive<HighlightObject>();
        if (!h)
        {
            if (targetHighlight)
            {
                targetHighlight.OnMouseExit();
                targetHighlight = null;
            }
            return;
        }

        if (h == targetHighlight)
        {
            return;
        }

        if (targetHighlight)
        {
            targetHighlight.OnMouseExit();
        }
        targetHighlight = h;
        targetHighlight.OnMouseEnter();
    }

    /// <summary>
    /// Any exit clears both target and highlight, so a trigger press only acts while something is
    /// being pointed at.
    /// </summary>
    void DoPointerOut(object sender, DestinationMarkerEventArgs e)
    {
        if (target != null)
        {
            target = null;
        }
        if (targetHighlight != null)
        {
            targetHighlight.OnMouseExit();
            targetHighlight = null;
        }
    }

    /// <summary>
    /// While a fish is held and more than 1 unit from the hold point, its velocity toward the point
    /// is 100 times grabTimer. At a 0.02 fixed step that is 2 on the first step, rising to 100
    /// after a second. Within 1 unit it snaps to the point with zero velocity.
    /// </summary>
    private void FixedUpdate()
    {
        if (grabbedFish)
        {
            grabTimer = Mathf.Clamp01(grabTimer + Time.fixedDeltaTime);
            Vector3 desiredPosition = grabFishPosition - grabbedFish.transform.position;
            if (desiredPosition.magnitude > 1)
            {
                desiredPosition = desiredPosition.normalized * 100.0f * grabTimer;
                grabbedFish.velocity = desiredPosition;
            }
            else
            {
                grabbedFish.MovePosition(transform.position + transform.forward * 2.5f - transform.up * 1.8f);
                grabbedFish.velocity = Vector3.zero;
            }
        }
        else
        {
            grabTimer = 0;
        }
    }
}
