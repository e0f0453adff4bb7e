/*
 * Scrollbar whose value is clamped to 0..1 and positions the pivot icon along one axis of the
 * background sprite's bounds. Every assignment to value moves the pivot at once.
 */
using UnityEngine;


public class UIScrollbar : UIComponent {
	public enum ScrollbarDirection{
		vertical,
		horizontal
	}

	public UIIcon pivot;
	public UIIcon background;

	public ScrollbarDirection direction;

	float _value;
	public float value {
		get { 
			return _value;
		}
		set {
			_value = value;
			if (_value > 1) {
				_value = 1;
			}
			if (_value < 0) {
				_value = 0;
			}
			updatePivotPosition();
		}
	}

	private void updatePivotPosition() {
		Vector3 backgroundMin = (background.renderer as SpriteRenderer).bounds.min;
		Vector3 backgroundMax = (background.renderer as SpriteRenderer).bounds.max;
		Vector3 pivotSize = (pivot.renderer as SpriteRenderer).bounds.size;

		Vector3 position = pivot.transform.position;

		switch (direction) {
		case ScrollbarDirection.vertical:
			// At 0 the pivot's center sits half its size above the background's lower edge, and at
			// 1 half its size below the upper edge. For example, a background from 0 to 10 with a
			// pivot 2 tall at value 0.5 gives 1 + 8·0.5 = 5.
			position.y = backgroundMin.y + pivotSize.y / 2 + (backgroundMax.y - backgroundMin.y - pivotSize.y) * _value;
			break;
		case ScrollbarDirection.horizontal:
			position.x = backgroundMin.x + pivotSize.x / 2 + (backgroundMax.x - backgroundMin.x - pivotSize.x) * _value;
			break;
		}
		pivot.transform.position = position;
	}
}
