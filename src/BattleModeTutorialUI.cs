/*
 * Opens the help popup at its storm category page, then turns one page back.
 */
using UnityEngine;
using UnityEngine.UI;
using IceEngine;

public class BattleModeTutorialUI : MonoBehaviour
{
    public void ShowTutorialPopup()
    {
        PopupHelp popup = ((PopupHelp)ScreenManager.Instance.PushPopup("PopupHelp"));
        popup.ShowCategoryPage((int)PopupHelp.Category.Storm);
        popup.TurnPage(-1);
    }
}
