/*
 * Skill-style button with three looks: normal, lock and empty. Each setter puts one sprite on the
 * renderer and on the UIButton's normal, pressed and disabled slots, so the look stays the same
 * when pressed or disabled. Each setter also clears press.
 */
using UnityEngine;

public class PVPBattleIteamButton : PVPSkillButton {

	public Sprite emptySprite;
	public Sprite lockSprite;

	/// <summary>
	/// Normal, down and unuse all take the normal sprite; empty and lock are stored for
	/// setButtonEmpty and setButtonLock.
	/// </summary>
	public override void setSprite(Sprite _normalSprite, Sprite _emptySprite, Sprite _lockSprite)
	{
		normalSprite = _normalSprite;
		downSprite = _normalSprite;
		unuseSprite = _normalSprite;

		emptySprite = _emptySprite;
		lockSprite = _lockSprite;

		SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
		UIButton	uiButton = GetComponent<UIButton>();

		spriteRenderer.sprite = normalSprite;
		uiButton.normal = normalSprite;
		uiButton.pressed = downSprite;
		uiButton.disabled = normalSprite;
	}
	
	/// <summary>
	/// Only updates the flags; the displayed sprite is left as it is.
	/// </summary>
	public override void setButtonUseful(bool useful)
	{
		buttonUse = useful;
		press = false;
	}

	public void setButtonNormal()
	{
		SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
		UIButton	uiButton = GetComponent<UIButton>();

		press = false;
		
		spriteRenderer.sprite = normalSprite;
		uiButton.normal = normalSprite;
		uiButton.pressed = normalSprite;
		uiButton.disabled = normalSprite;
	}

	public void setButtonLock()
	{
		SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
		UIButton	uiButton = GetComponent<UIButton>();

		press = false;
		
		spriteRenderer.sprite = lockSprite;
		uiButton.normal = lockSprite;
		uiButton.pressed = lockSprite;
		uiButton.disabled = lockSprite;
	}

	public void setButtonEmpty()
	{
		SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
		UIButton	uiButton = GetComponent<UIButton>();
		
		press = false;
		
		spriteRenderer.sprite = emptySprite;
		uiButton.normal = emptySprite;
		uiButton.pressed = emptySprite;
		uiButton.disabled = emptySprite;
	}
}
