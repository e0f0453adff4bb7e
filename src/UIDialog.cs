using UnityEngine;

/// <summary>
/// Base of the game's dialogs: a UIComponent that its DialogEntries owner loads from Resources,
/// places and initializes once. show and hide come from UIComponent; a dialog that opens with an
/// animation adds a BouncyEffect, which removes itself when done.
/// </summary>
public class UIDialog : UIComponent {

	/// <summary>
	/// Looks up what the dialog needs and sets its handlers; called once by create.
	/// </summary>
	public virtual void initialize() {
	}

	/// <summary>
	/// Loads the dialog prefab at path, puts it under the owner at localPosition and initializes
	/// it. Returns null when the prefab has no UIDialog.
	/// </summary>
	public static UIDialog create(string path, DialogEntries owner, Vector3 localPosition) {
		Transform dialogTransform = Instantiate(Resources.Load<Transform>(path));
		dialogTransform.parent = owner.transform;
		dialogTransform.localPosition = localPosition;

		UIDialog dialog = dialogTransform.GetComponent<UIDialog>();
		if (dialog != null) {
			dialog.initialize();
		}
		return dialog;
	}

	/// <summary>
	/// Marks dialogs that are loaded together with the one being created: reading each dialog's
	/// property to fill the array has already created and initialized it, so nothing is left to do.
	/// </summary>
	public static void alsoBootsUp(UIDialog[] dialogs) {
	}

	/// <summary>
	/// Fills children with the nearest UIComponents below this one: each branch is searched down to
	/// its first UIComponent, which looks after its own children.
	/// </summary>
	protected void getUICompontChild() {
		addUIComponentChildren(transform);
	}

	void addUIComponentChildren(Transform parent) {
		foreach (Transform child in parent) {
			UIComponent[] components = child.GetComponents<UIComponent>();
			if (components.Length > 0) {
				children.AddRange(components);
			} else {
				addUIComponentChildren(child);
			}
		}
	}
}
