/*
 * Shows one translated HUD message at a time. The static DisplayInfoMessage runs a coroutine on
 * the last instance that woke; it waits for the delay, shows the text, waits for the duration,
 * then hides it. Nothing is shown when no instance exists.
 */
using System.Collections;
using IceEngine;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HUD's line of info messages: a translated message shows for a while.
/// </summary>
public class InfoPopupHandler : MonoBehaviour
{
    public Text message;

    static InfoPopupHandler instance;

    void Awake()
    {
        instance = this;
    }

    public static void DisplayInfoMessage(string key, float duration, float delay)
    {
        if (instance)
        {
            // Stopping the old coroutine first means an earlier message's hide step can't cut a
            // newer message short.
            instance.StopAllCoroutines();
            instance.StartCoroutine(instance.Display(Translate.String(key), duration, delay));
        }
    }

    IEnumerator Display(string text, float duration, float delay)
    {
        yield return new WaitForSeconds(delay);
        message.text = text;
        message.gameObject.SetActive(true);
        yield return new WaitForSeconds(duration);
        message.gameObject.SetActive(false);
    }
}
