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

        /// <summary>
        /// The popup leaves its screen before the listeners hear the answer.
        /// </summary>
        public void Close(bool ok)
        {
            transform.SetParent(null);
            Destroy(gameObject);
            if (OnClose != null)
            {
                OnClose(ok);
            }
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
