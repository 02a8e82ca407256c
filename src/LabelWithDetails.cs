/*
 * Exposes two optional Text fields as string properties. When a field is unassigned, reading
 * returns an empty string and writing is ignored.
 */
using UnityEngine;
using UnityEngine.UI;

public class LabelWithDetails : MonoBehaviour {
	[SerializeField]
	Text title;
	[SerializeField]
	Text label;

	public string Title {
		get {
			if(title) {
				return title.text;
			} else {
				return string.Empty;
			}
		}
		set {
			if(title) {
				title.text = value;
			}
		}
	}

	public string Label {
		get {
			if(label) {
				return label.text;
			} else {
				return string.Empty;
			}
		}
		set {
			if(label) {
				label.text = value;
			}
		}
	}
}
