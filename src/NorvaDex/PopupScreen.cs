using System;
using IceEngine;
using UnityEngine;
using UnityEngine.UI;

namespace NorvaDex
{
    /// <summary>
    /// A popup shown above the current screen. Close answers OK (true) or cancel (false) to
    /// OnClose and removes the popup.
    /// </summary>
    public class PopupScreen : MonoBehaviour
    {
        public Text title;
        public Text text;
        public Text extra;

        public event Action<bool> OnClose;

        public void SetTexts(string title, string text, string extra)
        {
            SetText(this.title, title);
            SetText(this.text, text);
            SetText(this.extra, extra);
        }

        public void Close(bool ok)
        {
            if (OnClose != null)
            {
                OnClose(ok);
            }
            Destroy(gameObject);
        }

        static void SetText(Text label, string key)
        {
            if (label && !string.IsNullOrEmpty(key))
            {
                label.text = Translate.String(key);
            }
        }
    }
}
