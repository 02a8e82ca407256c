/*
 * Shows news paragraphs in a scrolling popup. Each AddParagraph spawns a prefab and fills it, then
 * schedules a single height recalculation that sizes the view to its content, clamped between
 * minHeight and maxHeight.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupUpdateNews : NorvaDex.PopupScreen
{
    public GameObject paragraphPrefab;
    private float currentHeight;

    public RectTransform contentRect;
    public RectTransform viewRect;

    public LayoutElement element;
    Coroutine recalcBounds = null;

    void Awake()
    {
        // Empties the content area before any paragraph is added.
        Clear();
    }

    public void AddParagraph(string title, string text, Texture2D image, Sprite sprite)
    {

        GameObject go = Instantiate(paragraphPrefab);
        go.transform.SetParent(contentRect, false);

        UpdateNewsContainer c = go.GetComponent<UpdateNewsContainer>();
        // A texture wins over a sprite, and with both null the texture path still ends by hiding
        // the image.
        if (image != null || sprite == null )
        {
            c.Set(title, text, image);
        }
        else
        {
            c.Set(title, text, sprite);
        }

        // Paragraphs added in the same frame share one pending recalculation.
        if(recalcBounds == null)
            recalcBounds = StartCoroutine(RecalcBounds());
    }

    private void Clear()
    {
        for(int i = contentRect.childCount - 1; i >= 0; i--)
        {
            Destroy(contentRect.GetChild(i).gameObject);
        }
    }

    public float minHeight = 350f;
    public float maxHeight = 800f;

    IEnumerator RecalcBounds()
    {
        // Two frames give the layout system time to size the new paragraphs before their heights
        // are read.
        yield return null;
        yield return null;

        int childCount = contentRect.childCount;
        float currentHeight = 0;

        VerticalLayoutGroup group = contentRect.GetComponent<VerticalLayoutGroup>();
        if (group)
        {
            currentHeight += group.padding.top + group.padding.bottom;
        }

        for (int i = 0; i < childCount; i++)
        {
            RectTransform rt = contentRect.GetChild(i).GetComponent<RectTransform>();
            currentHeight += rt.rect.height;

            if (currentHeight >= maxHeight)
                break;
        }

        // For example, padding of 10 plus 10 and three paragraphs 100 high sum to 320, which is
        // clamped up to 350.
        viewRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Clamp(currentHeight, minHeight, maxHeight));

        recalcBounds = null;
    }




    public Texture2D[] testiImages;
    [TextArea]public string[] testTexts;
}
