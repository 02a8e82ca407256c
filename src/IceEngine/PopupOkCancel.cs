using NorvaDex;
using UnityEngine.UI;

namespace IceEngine
{
    /// <summary>
    /// A question with OK and cancel buttons.
    /// </summary>
    public class PopupOkCancel : PopupScreen
    {
        public Button ok;
        public Button cancel;

        void Awake()
        {
            ok.onClick.AddListener(() => Close(true));
            cancel.onClick.AddListener(() => Close(false));
        }
    }
}
