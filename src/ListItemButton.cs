/*
 * Stores a list item's name and copies each assigned value into its text label.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListItemButton : MonoBehaviour {
	protected string itemName;

	[SerializeField]
	Text textLabel;

	public virtual string Label {
		get {
			return itemName;
		}
		set {
			itemName = value;
			textLabel.text = itemName;
		}
	}
}
