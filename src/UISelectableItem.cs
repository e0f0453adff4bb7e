/*
 * Toggles a selected flag when the mouse is released inside its cutoff area and shows the check
 * icon only while selected. show reapplies this after the base show runs.
 */
using UnityEngine;

public class UISelectableItem : UIComponent {
	public UIIcon check;

	bool _selected;

	protected override void Awake () {
		base.Awake ();
		selected = false;
	}

	public override void show () {
		base.show ();
		if (_selected) {
			check.show ();
		}
		else {
			check.hide ();
		}
	}

	public bool selected {
		get { 
			return _selected;
		}
		set {
			_selected = value;
			if (_selected) {
				check.show ();
			}
			else {
				check.hide ();
			}
		}
	}
	public void OnMouseUp() {
		if (checkInsideCutoff (Input.mousePosition)) {
			selected = !_selected;
		}
	}
};
