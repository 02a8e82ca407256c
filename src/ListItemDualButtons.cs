/*
 * A list item button that also holds a public reference to a second Button.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListItemDualButtons : ListItemButton {
	public Button secondaryButton;
}
