using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// An object in the world that stands for a UI button: clicking it clicks the button.
/// </summary>
public class ObjectAsButton : MonoBehaviour, Clickable
{
    [SerializeField] protected Button buttonToSimulate;
    /// <summary>
    /// Shown in VR when the button cannot be clicked.
    /// </summary>
    [SerializeField] protected string errorMessageVR;

    protected virtual void Start()
    {
    }

    public virtual void Clicked(RaycastHit hit)
    {
        buttonToSimulate.OnPointerClick(new PointerEventData(ScreenManager.Instance.EventSystem));
    }
}
