/*
 * Reads and writes color on the attached SpriteRenderer when there is one, otherwise on the base
 * property, looking it up on every access.
 */
using UnityEngine;

public class UIContent : UIComponent {
	public override Color color{
		get{
			SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
			if(spriteRenderer != null){
				return spriteRenderer.color;
			}
			return base.color;
		}
		set{
			SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
			if(spriteRenderer != null){
				spriteRenderer.color = value;
			}else{
				base.color = value;
			}
		}
	}
}
