using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace IceEngine
{
    /// <summary>
    /// A list of buttons of which one is selected; clicking a button selects it.
    /// </summary>
    public class SelectableGroup : MonoBehaviour
    {
        List<GameObject> items = new List<GameObject>();

        public GameObject Selected { get; private set; }

        public void Init(int count)
        {
            items = new List<GameObject>(count);
        }

        public void Add(GameObject item)
        {
            items.Add(item);
            item.GetComponent<Button>().onClick.AddListener(() => SelectObject(item));
        }

        public void SelectObject(GameObject item)
        {
            Selected = item;
        }

        /// <summary>
        /// Clicks the first button.
        /// </summary>
        public void SubmitFirst()
        {
            items[0].GetComponent<Button>().onClick.Invoke();
        }
    }
}
