/*
 * Base for a VR controller. Awake picks the button-model prefab for the headset type in Configure
 * (Oculus, Windows VR, else Vive), parents it at the controller's origin, hides its tooltips and
 * spawns an optional canvas. Start finds or adds the SteamVR_TrackedController that menu clicks
 * and haptics use. Menu clicks go back one screen through ScreenManager, and haptic pulses run as
 * coroutines that pulse every frame. Subclasses can override the start, menu, pulse, canvas and
 * raycast steps.
 */
using NorvaDex;
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;
using VRTK;

public class VRControllerBase : MonoBehaviour
{
	private const ushort MAX_VIBRATION_STR = 3999;
	public enum Tooltip { Trigger, PadDown, PadUp, Menu }

	[SerializeField] [FormerlySerializedAs("UIObjectPrefab")] protected GameObject UIObjectPrefab_vive;
	[SerializeField] protected GameObject UIObjectPrefab_touch;
	[SerializeField] protected GameObject UIObjectPrefab_microsoft;


	[SerializeField] protected VRTK_ControllerActions controllerActions;
	protected SteamVR_TrackedController trackedController;
	public SteamVR_TrackedController TrackedController { get { return trackedController; } }

	[Header("Canvas object for controller")]
	[SerializeField] private GameObject canvasPrefab;
	[SerializeField] protected float scale;
	protected GameObject canvas;

	protected GameObject uiObject;
	protected ControllerUIObjects uiController;

	[SerializeField] protected Vector3 offset = new Vector3(0, 0.1f, 0);
	[SerializeField] protected Vector3 rotation = new Vector3(90, 0, 0);

	public GameObject Canvas { get { return canvas; } }
	public GameObject UI { get { return uiObject; } }
	
	public VRTK_ControllerActions ControllerActions { get { return controllerActions; } }

    private void Awake()
    {
		GameObject prefabToUse = null;
        
        if (Configure.Instance.Oculus)
        {
            prefabToUse = UIObjectPrefab_touch;
        }
        else if (Configure.Instance.WindowsVR)
        {
            prefabToUse = UIObjectPrefab_microsoft;
        }
        else
        {
            prefabToUse = UIObjectPrefab_vive;
        }

		if (prefabToUse)
        {
			uiObject = Instantiate(prefabToUse);
			uiObject.transform.parent = transform;
			uiObject.transform.localPosition = Vector3.zero;
			uiObject.transform.localRotation = Quaternion.identity;
			uiObject.transform.localScale = Vector3.one;
			uiController = uiObject.GetComponent<ControllerUIObjects>();
		}
		// This runs after the UI object exists, since SetTooltip does nothing without
		// uiController.
		InitTooltips();
		InitCanvasObject();
	}

	protected virtual void Start()
    {
		// This is set in Start rather than Awake, so haptic calls made before Start have no
		// tracked controller to use.
		trackedController = GetComponent<SteamVR_TrackedController>();
        if(!trackedController)
        {
            trackedController = gameObject.AddComponent<SteamVR_TrackedController>();
        }

		trackedController.MenuButtonClicked += OnMenuClicked;
    }

	protected virtual void OnMenuClicked(object sender, ClickedEventArgs e)
    {
        // On Oculus only the controller at the far right goes back, while elsewhere either
        // controller does. Clicks during a screen transition are ignored.
        if(!Configure.Instance.Oculus || e.controllerIndex == SteamVR_Controller.GetDeviceIndex(SteamVR_Controller.DeviceRelation.FarthestRight))
        {
            if (!ScreenManager.Instance.Transition)
                ScreenManager.Instance.Back();
        }
	}

	void InitTooltips()
    {
		SetTooltip(Tooltip.Trigger, false);
		SetTooltip(Tooltip.Menu, false);
		SetTooltip(Tooltip.PadDown, false);
		SetTooltip(Tooltip.PadUp, false);
	}

	public void SetTooltip(Tooltip tooltip, bool active)
    {
		GameObject button = null;

		if (!uiController)
			return;

		switch(tooltip) {
			case Tooltip.Menu:
				button = uiController.menuTooltip;
				break;
			case Tooltip.Trigger:
				button = uiController.triggerTooltip;
				break;
			case Tooltip.PadDown:
				button = uiController.padDownTooltip;
				break;
			case Tooltip.PadUp:
				button = uiController.padUpTooltip;
				break;
		}

        if (!button)
            return;

		button.SetActive(active);
	}

	public virtual void TriggerPulse(float strength, float length)
    {
        // LongVibration takes length before strength.
        StartCoroutine(LongVibration(length, strength));
	}

	public virtual void TriggerPulse(int vibrationCount, float vibrationLength, float gapLength, float strength)
    {
        // StartCoroutine cannot run on an inactive object, so the pattern is skipped then.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(LongVibration(vibrationCount, vibrationLength, gapLength, strength));
        }
    }

	private IEnumerator LongVibration(float length, float strength)
    {
		strength = Mathf.Clamp01(strength);
		// Strength 0.5 gives a Lerp result of 1999.5, which is truncated to a pulse of 1999.
		ushort pulse = (ushort)UnityEngine.Mathf.Lerp(0, MAX_VIBRATION_STR, strength);

		// Sends one pulse per frame until length seconds of frame time have passed, through
		// SteamVR input and also through VRTK actions when they are set.
		for (float i = 0; i < length; i += Time.deltaTime)
        {
			SteamVR_Controller.Input((int)trackedController.controllerIndex).TriggerHapticPulse(pulse, Valve.VR.EVRButtonId.k_EButton_Axis0);
            if (controllerActions)
            {
                controllerActions.TriggerHapticPulse(pulse);
            }
            yield return null;
		}
	}

	private IEnumerator LongVibration(int vibrationCount, float vibrationLength, float gapLength, float strength)
    {
		strength = Mathf.Clamp01(strength);
		WaitForSeconds gapWait = new WaitForSeconds(gapLength);

		// Gaps only separate pulses, so 3 pulses of 0.1 s with 0.2 s gaps take about 0.7 s. The
		// single WaitForSeconds is reused for each gap.
		for(int i = 0; i < vibrationCount; i++)
        {
			if(i!=0)
				yield return gapWait;

			yield return StartCoroutine(LongVibration(vibrationLength, strength));
		}
	}

	protected virtual void InitCanvasObject()
    {
		if (canvasPrefab == null)
			return;

		canvas = Instantiate(canvasPrefab);
		canvas.layer = LayerMask.NameToLayer("UI");
		// Local position, rotation and scale are overwritten next, so the canvas sits at offset
		// and rotation relative to the controller wherever the prefab spawned. Scale is uniform
		// and has no default in code, so the inspector value sets its size.
		canvas.transform.SetParent(transform, true);
		canvas.transform.localPosition = offset;
		canvas.transform.localRotation = Quaternion.Euler(rotation);
		canvas.gameObject.SetActive(true);
		canvas.transform.localScale = new Vector3(scale, scale, scale);
	}

	virtual protected void OnDestroy() { }

	protected virtual bool GetRaycastHit(out RaycastHit hit)
    {
		// Casts from the controller along its forward axis, up to 200 units.
		Ray ray = new Ray(transform.position, transform.forward);
		return Physics.Raycast(ray, out hit, 200f);
	}
}
