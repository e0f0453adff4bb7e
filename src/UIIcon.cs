/*
 * Icon component whose SpriteRenderer is looked up once and then cached.
 */
using UnityEngine;

//图标
public class UIIcon : UIComponent {

	private SpriteRenderer _spriteRenderer;
	public SpriteRenderer spriteRenderer{
		get{
			if(_spriteRenderer == null){
				_spriteRenderer = GetComponent<SpriteRenderer>();
			}
			return _spriteRenderer;
		}
	}
}
