/*
 * A list item button that also shows a title and turns its wind indicator to the stored direction.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListItemWindButton : ListItemButton {
	public RectTransform windIndicator;
	[SerializeField]
	Text title;

	protected float direction;

	public float Direction {
		get {
			return direction;
		}
		set {
			direction = value;

			// Resetting to identity first makes each assignment an absolute angle rather than
			// adding to the previous rotation.
			windIndicator.rotation = Quaternion.identity;
			windIndicator.Rotate(Vector3.forward, direction);
		}
	}

	public string Title {
		get {
			return title.text;
		}
		set {
			title.text = value;
		}
	}
}
