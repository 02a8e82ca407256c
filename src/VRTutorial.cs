using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The hint panel by the VR controller: shows a text for a while.
/// </summary>
public class VRTutorial : MonoBehaviour
{
    public GameObject panel;
    public Text text;

    /// <summary>
    /// The VR controller that carries the panel.
    /// </summary>
    public VRControllerFishingRight controller;

    public static VRTutorial Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    public void Show(string message, float time, float delay)
    {
        StopAllCoroutines();
        StartCoroutine(Showing(message, time, delay));
    }

    /// <summary>
    /// Shows the text at once until it is hidden.
    /// </summary>
    public void Show(string message)
    {
        StopAllCoroutines();
        text.text = message;
        panel.SetActive(true);
    }

    /// <summary>
    /// Hides the text shown after the seconds.
    /// </summary>
    public void SetHideTime(float seconds)
    {
        Show(text.text, seconds, 0f);
    }

    IEnumerator Showing(string message, float time, float delay)
    {
        yield return new WaitForSeconds(delay);
        text.text = message;
        panel.SetActive(true);
        yield return new WaitForSeconds(time);
        panel.SetActive(false);
    }
}
