/*
 * Shows dated news in an update popup. Each UpdateNewsObject checks whether today falls inside its
 * date window, and those that do add their content to a list shared by all instances. The first
 * one starts a coroutine that opens PopupUpdateNews and fills it with every collected entry
 * through UpdateNewsContainer, which sets translated title and text and an image.
 */
using NorvaDex;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UpdateNewsContainer : MonoBehaviour
{
    public Text title;
    public Text text;
    public Image image;

    public void Set(string title, string text, Texture2D texture)
    {
        // A null texture falls through to the sprite overload, which hides the image.
        if(texture == null)
        {
            Set(title, text, (Sprite)null);
            return;
        }

        Sprite s = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * .5f);
        Set(title, text, s);
    }

    public void Set(string title, string text, Sprite sprite = null)
    {
        // Parts left empty are hidden, and no later call reactivates them.
        if (sprite != null)
        {
            image.sprite = sprite;
        }
        else
        {
            image.gameObject.SetActive(false);
        }

        if (string.IsNullOrEmpty(text))
        {
            this.text.gameObject.SetActive(false);
        }
        else
        {
            this.text.text = Translate.String(text);
        }

        if (string.IsNullOrEmpty(title))
        {
            this.title.gameObject.SetActive(false);
        }
        else
        {
            this.title.text = Translate.String(title);
        }
    }
}

public class UpdateNewsObject : MonoBehaviour
{
    [Serializable]
    public struct NewsData
    {
        public string title;
        public string text;
        public Texture2D image;
        public Sprite sprite;
    }

    [ReadOnly, SerializeField] private int id;

    [Header("Show after date")]
    public int day;
    public int month;
    public int year;

    [Header("Show until date")]
    public int endDay;
    public int endMonth;
    public int endYear;

    [Space(10)]
    public NewsData newsContent;

    private static List<NewsData> newsList;
    /// <summary>
    /// This is static and not set back to null here, so only the first qualifying object starts the
    /// popup.
    /// </summary>
    private static Coroutine showNewsPopup = null;

	private void Awake()
    {
        Destroy(this);
	}

    void Start()
    {
        Init();
    }

    void Init()
    {
        if (HasBeenShown() || ShouldBeShowing() == false)
        {
            Destroy(this);
            return;
        }

        if (newsList == null)
            newsList = new List<NewsData>();

        newsList.Add(newsContent);

        if (showNewsPopup == null)
            showNewsPopup = StartCoroutine(ShowAllNews());

        PlayerPrefs.SetInt("news" + id, 1);
    }

    IEnumerator ShowAllNews()
    {
        // The realtime delay lets other news objects starting in the same frames join the list
        // before the popup reads it.
        yield return new WaitForSecondsRealtime(0.3f);
        PopupUpdateNews popup = (PopupUpdateNews)ScreenManager.Instance.PushPopup("PopupUpdateNews", string.Empty, string.Empty, string.Empty);

        for (int i = 0; i < newsList.Count; i++)
        {
            popup.AddParagraph(newsList[i].title, newsList[i].text, newsList[i].image, newsList[i].sprite );
        }
    }

    public bool ShouldBeShowing()
    {
        int today = GetTodayDate();
        int from = GetShowDate();
        int until = GetUntilDate();

        // The start date is inclusive and the end date exclusive, so a window from month 3 day 7
        // to month 3 day 10 in one year shows on days 7, 8 and 9.
        return today >= from && today < GetUntilDate() && !HasBeenShown();
    }

    bool HasBeenShown()
    {
        return false;
    }

    int GetTodayDate()
    {
        DateTime time = DateTime.Now;
        // A date is packed as year*10000 + month*100 + day. Month and day add at most 1231, so
        // integer order matches calendar order.
        return time.Year * 10000 + time.Month * 100 + time.Day;
    }

    int GetShowDate()
    {
        return year * 10000 + month * 100 + day;
    }

    int GetUntilDate()
    {
        return endYear * 10000 + endMonth * 100 + endDay;
    }

    public void Reset()
    {
        DateTime now = DateTime.Now;
        if (year == 0)
        {
            year = now.Year;
            month = now.Month;
            day = now.Day;
        }

        // This counts minutes as if every month had 31 days, giving each object a value tied to
        // the minute it was reset.
        id = now.Minute + now.Hour * 60 + now.Day * 60 * 24 + now.Month * 60 * 24 * 31 + now.Year * 60 * 24 * 31 * 12;

        // An end equal to the start makes an empty window, since the end is exclusive.
        if(endYear == 0)
        {
            endDay = day;
            endMonth = month;
            endYear = year;
        }
    }
}
