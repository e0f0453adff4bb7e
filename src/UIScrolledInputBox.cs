using UnityEngine;

public class UIScrolledInputBox : UIInputBox
{
	protected override void updateInfo(){
		display.setText(content);
		float tw = display.renderer.bounds.size.x;
		if(tw > width - 0.12f){
			// When the text is wider than the box minus padding, shift it left so its end stays
			// visible; width 2, text 3 gives x = -1.12, ending at 1.88.
			display.transform.localPosition = new Vector3(width - tw - 0.12f, -0.23f, -0.1f);
		}else{
			display.transform.localPosition = new Vector3(0.12f, -0.23f, -0.1f);
		}
		// The cursor follows the rendered text's right edge, so it stays after the last visible
		// character.
		cursor.position = new Vector3(display.renderer.bounds.max.x + 0.05f, transform.position.y - 0.21f, transform.position.z - 0.1f);
		updateClippingArea();
	}

	private void updateClippingArea(){
		Vector3 scale = getWorldScale();
		float w = width * scale.x;
		float h = height * scale.y;
		// World-space box as (minX, minY, maxX, maxY); the box extends downward from its position.
		cutoffArea = new Vector4(transform.position.x, transform.position.y - h, transform.position.x + w, transform.position.y);
		foreach (UIComponent uc in children){
			uc.setCutoff(true, cutoffArea);
		}
	}

	private Vector3 getWorldScale(){
		// Get the local scale of the current transform
		Vector3 worldScale = transform.localScale;

		// Get transform of parent component
		Transform parentTrans = transform.parent;

		// Loop through the parent hierachy to determine world scale
		while (parentTrans != null) {
			// Apply parent scale to the world scale
			worldScale = Vector3.Scale(worldScale,parentTrans.localScale);
			parentTrans = parentTrans.parent;
		}
		return worldScale;
	}
}
