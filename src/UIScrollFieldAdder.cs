/*
 * Base for components that lay out and snap items in the UIScrollField on the same object. The
 * default hooks do nothing, and snapTo returns NaN on both axes, which the scroll field reads as
 * no snapping.
 */
using UnityEngine;

[RequireComponent(typeof(UIScrollField))]
public class UIScrollFieldAdder : MonoBehaviour {
	protected UIScrollField scrollField;
	protected UIContent content;

	//  top, right, bottom, left
	public Vector4 margin;
	public Vector4 padding;

	/// <summary>
	/// Must run before the content is used; it caches the field and content and moves the content
	/// to the origin.
	/// </summary>
	public virtual void initializingAdder() {
		scrollField = GetComponent<UIScrollField>();
		content = scrollField.scrollContent;
		content.transform.localPosition = Vector3.zero;
	}

	public virtual void updateScrollFieldElements() {}

	public virtual void updateInfo() {}

	public virtual Vector2 snapTo(Vector2 currentPos) {
		return new Vector2 (float.NaN, float.NaN);
	}

	/// <summary>
	/// Hides an item by pushing it to z 50 and shows it at z −0.1, leaving x and y unchanged.
	/// </summary>
	protected void hideAnItem(Transform i) {
		Vector3 temp = i.localPosition;
		temp.z = 50;
		i.localPosition = temp;
	}

	protected void showAnItem(Transform i) {
		Vector3 temp = i.localPosition;
		temp.z = -0.1f;
		i.localPosition = temp;
	}

	protected virtual void createNewElement(int i) {}
}
