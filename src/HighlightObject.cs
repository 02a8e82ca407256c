using UnityEngine;

/// <summary>
/// Shows the highlight object while the pointer is over this one.
/// </summary>
public class HighlightObject : MonoBehaviour
{
    public GameObject highlight;

    public void OnMouseEnter()
    {
        highlight.SetActive(true);
    }

    public void OnMouseExit()
    {
        highlight.SetActive(false);
    }
}
