/*
 * Sizes a scroll field's content to fit a package description. initializingAdder must run before
 * setText, because it finds the label that setText writes to.
 */
using UnityEngine;

public class StorePackageTextScrollAdder : UIScrollFieldAdder
{
	TextMeshEx text;

	public override void initializingAdder()
	{
		text = transform.Find("Content/Hint").GetComponent<TextMeshEx>();

		base.initializingAdder();
	}

	public void setText(StoreEventStaticInfoObject storeEventStaticInfoObject)
	{
		text.setText(storeEventStaticInfoObject.desc);

		content.width = scrollField.width;
		// Content height is the top and bottom padding plus the rendered text height, raised to
		// the field height. Example: padding 0.1 + 0.1 and text 0.5 give 0.7, which a 1.2 field
		// raises to 1.2.
		content.height = padding.x + padding.z + text.renderer.bounds.size.y;
		if (content.height < scrollField.height)
			content.height = scrollField.height;
	}

}
