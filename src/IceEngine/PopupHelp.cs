/*
 * Shows one help page at a time. A category or a page turn works out a page index, and ShowPage
 * then activates that page object and hides every other one.
 */
using NorvaDex;
using UnityEngine;

namespace IceEngine
{
    /// <summary>
    /// The help book: pages in order, each category starting at its first page.
    /// </summary>
    public class PopupHelp : PopupScreen
    {
        public enum Category { Storm }

        public GameObject[] pages;
        public int[] categoryFirstPages;

        int currentPage;

        public void ShowCategoryPage(int category)
        {
            ShowPage(categoryFirstPages[category]);
        }

        public void TurnPage(int direction)
        {
            // Clamping stops at the ends: with five pages, a turn of +1 from index 4 stays on 4,
            // and -1 from 0 stays on 0.
            ShowPage(Mathf.Clamp(currentPage + direction, 0, pages.Length - 1));
        }

        void ShowPage(int page)
        {
            currentPage = page;
            for (int i = 0; i < pages.Length; i++)
            {
                pages[i].SetActive(i == page);
            }
        }
    }
}
