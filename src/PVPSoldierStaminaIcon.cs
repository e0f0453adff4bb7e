/*
 * Shows one stamina slot as an empty, normal or danger sprite on the base icon's renderer, and
 * plays a frame-by-frame breaking animation on a second renderer stacked just in front of it.
 * initialize must run before the broken animation can play, since it creates that second renderer,
 * and it leaves the whole icon hidden. setStaminaType picks the resting sprite, and
 * showBrokenAnimation chooses the danger or normal frame set from the type last set.
 */
using UnityEngine;

public class PVPSoldierStaminaIcon : UIIcon
{
	public UnityEngine.Sprite emptySprite;
	public UnityEngine.Sprite normalSprite;
	public UnityEngine.Sprite dangerSprite;
	public UnityEngine.Sprite[] brokenSpriteSequence;
	public UnityEngine.Sprite[] dangerBrokenSpriteSequence;
	
	public enum StaminaType{
		StaminaEmpty,
		StaminaNormal,
		StanimaDanger
	}
	
	public UnityEngine.SpriteRenderer brokenSpriteRenderer;
	
	public StaminaType type;

	public void initialize(){
		GameObject iconObj = new GameObject();
		iconObj.transform.parent = this.transform;
		// The small negative z offset draws the broken frames in front of the resting sprite.
		iconObj.transform.localPosition = new Vector3(0,0,-0.01f);
		brokenSpriteRenderer = iconObj.AddComponent<SpriteRenderer>();

		hide();
	}

	public void setStaminaType(StaminaType type){
		this.type = type;
		spriteRenderer.sprite = getTypeSprite(type);
	}

	public void showBrokenAnimation(){

		playBrokenAnimation();
	}

	private UnityEngine.Sprite getTypeSprite(StaminaType type){
		UnityEngine.Sprite ret = null;

		switch(type){
		case StaminaType.StaminaEmpty:
			ret = emptySprite;
			break;
		case StaminaType.StaminaNormal:
			ret = normalSprite;
			break;
		case StaminaType.StanimaDanger:
			ret = dangerSprite;
			break;
		}

		return ret;
	}

	public override void hide()
	{
		base.hide ();

		if(brokenSpriteRenderer != null){
			brokenSpriteRenderer.gameObject.SetActive(false);
		}
	}

	public override void show()
	{
		base.show ();

		if(brokenSpriteRenderer != null){
			brokenSpriteRenderer.gameObject.SetActive(true);
		}
	}

	// SpriteSheetAnimation
	private void playBrokenAnimation(){
		CocosAction.RunAction(this.gameObject, createAction( (type == StaminaType.StanimaDanger)?dangerBrokenSpriteSequence:brokenSpriteSequence , brokenSpriteRenderer));
	}

	private CCActionInterval createAction(Sprite[] animeSequence , SpriteRenderer renderer){
		// The tween runs from 0 to the frame count over Length / gameFrame, so each frame lasts
		// one game frame; 8 frames at a gameFrame of 30 take about 0.27 s.
		return CCActionTween.Create(animeSequence.Length*(1f/PVPGameManager.gameFrame),sequenceAnime, new object[]{renderer,animeSequence},0,animeSequence.Length);
	}

	private void sequenceAnime(double value, object arg)
	{
		object[] logParams = (object[])arg;
		
		SpriteRenderer targetSpriteRenderer = (SpriteRenderer)logParams[0];
		
		Sprite[] animeSequence = (Sprite[])logParams[1];
		
		int index = (int)value;

		// The last tween value equals the frame count, which clears the renderer so no broken
		// frame remains once the animation ends.
		if(index >= animeSequence.Length){
			targetSpriteRenderer.sprite = null;
		}else{
			targetSpriteRenderer.sprite = animeSequence[index<animeSequence.Length?index:( animeSequence.Length - 1)];
		}
	}

}
