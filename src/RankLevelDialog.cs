/*
 * Plays a rank-change animation in a dialog that follows the main camera, then waits for the
 * player to confirm. A caller runs open as a coroutine. It resets every animated object and builds
 * one chained Cocos-style action sequence for the LevelUp, LevelDown or Update case. It runs that
 * sequence on this GameObject and polls isAnimationFinished, which the sequence's last step sets.
 * It then waits for confirmTrigger, which the confirm button turns on, and hides. initialize must
 * run first, since it wires the button and leaves the dialog hidden; hide stops every action
 * running on this GameObject.
 */
using UnityEngine;
using System.Collections;

public class RankLevelDialog : UIDialog {

	// Enum -------------------------------------------------------------------
	public enum Type {
		/// <summary>
		/// LevelUp shatters the old emblem and scales in the new one; LevelDown slashes and
		/// dissolves the old one; Update shows only the new tier or the unranked label.
		/// </summary>
		LevelUp,
		LevelDown,
		Update
	};

	// Const ------------------------------------------------------------------
	///<summary>BACKGROUND INDEX.</summary>
	const int BG_LEVEL_UP	 = 0;
	/// <summary>
	/// Each value is an index into bgObjs; setBackground turns on only the object at that index and
	/// turns the rest off.
	/// </summary>
	const int BG_LEVEL_DOWN  = 1;
	const int BG_LEVEL_UPDATE	 = 2;

	///<summary>MATERIAL INDEX.</summary>
	const int MATE_DEFAULT	 = 0;
	/// <summary>
	/// Each value is an index into RankTierFroms and RankTierTos; LevelDown drives the dissolve
	/// amount of the renderer at index 1 on the old emblem.
	/// </summary>
	const int MATE_DISSOLVE	 = 1;

	// -------------------------------------------------------------------------
	// Variable.
	// -------------------------------------------------------------------------
	#region
	public GameObject anchor;

	/// <summary>
	/// Background objects selected by the BG_ constants, one per Type.
	/// </summary>
	public GameObject[] bgObjs;

	// LevelUp/Down
	public GameObject LevelUpAnchor;
	public GameObject LevelUpArrowAnchor;
	public GameObject LVupBar;
	public GameObject LVupGlowAnchor;

	public GameObject LevelDownAnchor;
	public GameObject LevelDownArrowAnchor;
	public GameObject LVdownBar;

	// Update
	public GameObject LevelUpdateAnchor;
	public GameObject LVupdateBar;

	// Dissolve
	public GameObject ClawAnchor;
	/// <summary>
	/// Claw slash overlay used only by LevelDown: its dissolve amount is tweened from 0 to 1, then
	/// its alpha fades out.
	/// </summary>
	public SpriteRenderer ClawDissolve;

	// RankTier
	public GameObject RankTierFromAnchor;
	/// <summary>
	/// Parallel renderers for the old and new tier, one per material index; each array gets the
	/// same tier sprite and setUseSprite leaves one active.
	/// </summary>
	public SpriteRenderer[] RankTierFroms;
	public GameObject RankTierToAnchor;
	public SpriteRenderer[] RankTierTos;

	/// <summary>
	/// Label and backing shown instead of an emblem when Update targets tier 0 or below;
	/// fadeUnrankLabel sets both alphas together.
	/// </summary>
	public GameObject UnrankTierTextAnchor;
	public TextMeshEx UnrankTierText;
	public SpriteRenderer UnrankTierBG;

	// Effect
	public ParticleSystem FireWorksParticle;
	public ParticleSystem SlashParticle;

	// Button
	public UIButton confirmBtn;
	public TextMeshEx comfirmLabel;

	// Name
	public GameObject tierNameLabelAnchor;
	public TextMeshEx tierNameLabel;

	// Resource
	public Sprite[] tierSprites;
	#endregion
	
	// -------------------------------------------------------------------------
	// Function.
	// -------------------------------------------------------------------------
	#region
	private bool isAnimationFinished = false;
	/// <summary>
	/// Turned on by a tap or a press end on the confirm button; open resets it and polls it.
	/// </summary>
	private CoroutineUtility.Trigger confirmTrigger = new CoroutineUtility.Trigger();

	/// <summary>
	/// Must run before open: it localizes the labels, hooks the confirm button to confirmTrigger
	/// and leaves the dialog hidden.
	/// </summary>
	public override void initialize() {
		DatabaseManager dbManager = DatabaseManager.getRuntime();

		// Label
		comfirmLabel.setText(dbManager.localeString(new object[] { "dialogs", "confirm" }));

		// Locale key tier 0 gives the unranked name.
		UnrankTierText.setText(DatabaseManager.getRuntime().localeString(new object[] { "dialogs", "ranking", "tier", "0" }));

		// Event
		UIEventListener confirmBtnListener = confirmBtn.GetComponent<UIEventListener>();
		
		// Both events turn the trigger on, so either a tap or a press ending on the button counts
		// as confirming.
		confirmBtnListener.OnTapDelegateList += confirmTrigger.turnOn;
		confirmBtnListener.OnPressEndDelegateList += confirmTrigger.turnOn;

		// End initialize.
		hide();
	}

	void Update()
	{
		// Follows the camera every frame while visible, so the dialog stays in front of it even if
		// the camera moves.
		if ( !this.isHiding() )
		{
			trackCamera();
		}
	}

	// UPDATE EVENT.
	private void trackCamera()
	{
		// Places the dialog at the camera's position pushed 1 unit along world z, e.g. a camera at
		// (2, 3, -10) puts the dialog at (2, 3, -9).
		Vector3 pos = Camera.main.transform.position;
		pos.z = pos.z + 1.0f;
		transform.position = pos;
	}
	
	// WORK CYCLE.
	public IEnumerator open(Type type, int fromTier, int toTier) {
		// Snapped here as well as in Update so the dialog is already in front of the camera when
		// shown.
		trackCamera();

		// Clears any confirmation left from a previous open.
		confirmTrigger.reset();

		// Open Dialog.
		this.show();
		confirmBtn.hide();
		// Shows the old tier's name first; LevelUp and LevelDown switch it to toTier partway
		// through the sequence.
		setTierName(fromTier);
		// Pre-action.
		tierNameLabelAnchor.SetActive(false);
		// tierSprites is indexed by tier number, so fromTier and toTier must lie within its
		// length.
		for (int i = 0; i < RankTierFroms.Length; ++i)
		{
			RankTierFroms[i].sprite = tierSprites[fromTier];
		}
		for (int i = 0; i < RankTierTos.Length; ++i)
		{
			RankTierTos[i].sprite = tierSprites[toTier];
		}
		// The same objects are reused across opens, and a previous run may have left them active,
		// scaled or faded, so every anchor, particle and scale is reset here.
		LevelUpAnchor.SetActive(false);
		LevelDownAnchor.SetActive(false);
		LevelUpdateAnchor.SetActive(false);
		ClawAnchor.SetActive(false);
		RankTierFromAnchor.SetActive(false);
		RankTierToAnchor.SetActive(false);

		UnrankTierTextAnchor.SetActive(false);
		// Restores full opacity on the unranked text and its backing.
		fadeUnrankLabel(1d);

		FireWorksParticle.Stop();
		FireWorksParticle.Clear();
		FireWorksParticle.gameObject.SetActive(false);

		SlashParticle.Stop();
		SlashParticle.Clear();
		SlashParticle.gameObject.SetActive(false);

		// The confirm button starts at zero scale and only pops in at the end of each case's
		// sequence.
		confirmBtn.transform.localScale = Vector3.zero;
		RankTierFromAnchor.transform.localScale = Vector3.one;
		RankTierToAnchor.transform.localScale   = Vector3.one;

		isAnimationFinished = false;

		// Every case starts with this 0.4 s pop-in of the whole dialog. Later steps are appended
		// by wrapping the current sequence as the first element of a new CCSequence, so they run
		// in the order they are appended.
		anchor.transform.localScale = Vector3.zero;
		CCActionInterval animActionSequence = CCEaseBackOut.Create(CCScaleTo.Create(anchor, 0.4f, Vector3.one));

		switch ( type )
		{
			case Type.LevelUp:
				{
					// Init.
					setBackground(BG_LEVEL_UP);
					LevelUpAnchor.SetActive(true);
					LVupBar.SetActive(true);
					LVupBar.transform.localScale = Vector3.zero;
					LevelUpArrowAnchor.SetActive(true);
					// The arrow starts flat in y, so the later scale to one grows it vertically
					// only.
					LevelUpArrowAnchor.transform.localScale = new Vector3(1f, 0f, 1f);
					LVupGlowAnchor.SetActive(true);
					LVupGlowAnchor.transform.localScale = Vector3.zero;
					RankTierFromAnchor.SetActive(true);

					// All LevelUp emblems use the default material, so only fades are applied, not
					// dissolves.
					int mateUsed = MATE_DEFAULT;

					setUseSprite(RankTierFroms, mateUsed);
					setUseSprite(RankTierTos  , mateUsed);
					setSpriteRendererAlpha(RankTierFroms [mateUsed], 1f);
					setSpriteRendererAlpha(RankTierTos   [mateUsed], 1f);

					// The loop started below runs as a separate action on this GameObject, turning
					// the glow -360° every 6 s until hide stops all actions.
					tierNameLabelAnchor.SetActive(true);
					
					// Ex animation.
					CocosAction.RunAction(this.gameObject,
						CCRepeatForever.Create(
							CCRotateBy.Create(LVupGlowAnchor, 6.0f, new Vector3(0.0f, 0.0f, -360.0f), CCCoordinate.Local)));

					// Main animation.
					animActionSequence = CCSequence.Create(
						animActionSequence,
						CCSpawn.Create(
							CCEaseOut.Create(CCScaleTo.Create(LevelUpArrowAnchor, 0.8f, Vector3.one), 5.0f),
							CCEaseBackOut.Create(CCScaleTo.Create(LVupBar, 0.4f, Vector3.one))
						)
					);

					// From tier shatter.
					if (fromTier > 0)
					{
						// With a real previous tier above 0, the old emblem blows up to 10x while
						// fading out over 0.5 s; coming from tier 0 it is simply switched off.
						animActionSequence = CCSequence.Create(
							animActionSequence,
							CCSpawn.Create(
								CCEaseIn.Create(CCScaleTo.Create(RankTierFromAnchor, 0.5f, new Vector3(10.0f, 10.0f, 10.0f)), 5.0f),
								CCEaseIn.Create(
									CCActionTween.Create(0.5f, new CCActionTween.TweenWithParam(fadeSprite), RankTierFroms[mateUsed], 1d, 0d),
									2f)
							),
							CCSetActive.Create(RankTierFromAnchor, false)
						);
					}
					else
					{
						animActionSequence = CCSequence.Create(
							animActionSequence,
							CCSetActive.Create(RankTierFromAnchor, false)
						);
					}

					// To tier appear.
					animActionSequence = CCSequence.Create(
						animActionSequence,
						CCSetActive.Create(RankTierToAnchor, true),
						CCSetScale.Create(RankTierToAnchor, new Vector3(10.0f, 10.0f, 10.0f)),
						CCSpawn.Create(
							CCEaseIn.Create(CCScaleTo.Create(RankTierToAnchor, 0.5f, Vector3.one), 5.0f),
							CCEaseIn.Create(
								CCActionTween.Create(0.5f, new CCActionTween.TweenWithParam(fadeSprite), RankTierTos[mateUsed], 0d, 1d),
								5f)
						),
						CCCallFunc.Create(this.gameObject, "setTierName", toTier)
					);
					
					// Boom!!!
					animActionSequence = CCSequence.Create(
						animActionSequence,
						CCSetActive.Create(FireWorksParticle.gameObject, true),
						CCCallFunc.Create(FireWorksParticle.Play)
					);

					// After boom.
					animActionSequence = CCSequence.Create(
						animActionSequence,
						CCMoveBy.Create(anchor, 0.08f, new Vector3(-0.05f,  0.00f, 0f), CCCoordinate.Local),
						CCMoveBy.Create(anchor, 0.08f, new Vector3( 0.10f,  0.00f, 0f), CCCoordinate.Local),
						CCMoveBy.Create(anchor, 0.08f, new Vector3(-0.05f, -0.05f, 0f), CCCoordinate.Local),
						CCMoveBy.Create(anchor, 0.08f, new Vector3( 0.00f,  0.10f, 0f), CCCoordinate.Local),
						CCMoveBy.Create(anchor, 0.08f, new Vector3( 0.00f, -0.05f, 0f), CCCoordinate.Local)
					);

					// Anime finish.
					animActionSequence = CCSequence.Create(
						animActionSequence,
						CCSpawn.Create(
							CCSequence.Create(
								CCSetActive.Create(LVupGlowAnchor, true),
								CCEaseOut.Create(CCScaleTo.Create(LVupGlowAnchor, 0.4f, Vector3.one), 5.0f)
							),
							CCSequence.Create(
								CCCallFunc.Create(confirmBtn.show),
								CCEaseBackOut.Create(CCScaleTo.Create(confirmBtn.gameObject, 0.4f, Vector3.one))
							)
						)
					);
				}
				break;

				case Type.LevelDown:
				{
					// Init.
					setBackground(BG_LEVEL_DOWN);
					LevelDownAnchor.SetActive(true);
					LVdownBar.SetActive(true);
					LVdownBar.transform.localScale = Vector3.zero;
					LevelDownArrowAnchor.SetActive(true);
					LevelDownArrowAnchor.transform.localScale = new Vector3(1f, 0f, 1f);

					// The old emblem uses the dissolve renderer at index 1 and the new emblem the
					// default one.
					int mateUsedFrom = 1;
					int mateUsedTo = 0;

					setUseSprite(RankTierFroms, mateUsedFrom);
					setUseSprite(RankTierTos  , mateUsedTo);
					setSpriteRendererAlpha(RankTierFroms [mateUsedFrom], 1f);
					setSpriteRendererAlpha(RankTierTos   [mateUsedTo  ], 1f);
					// _DissolveAmount is set on sharedMaterial, so the value persists between
					// opens and is shared by every renderer using that material; these resets to 0
					// undo the 1 left by a previous LevelDown.
					setSpriteDissolve(RankTierFroms	[mateUsedFrom], 0f);
					setSpriteDissolve(ClawDissolve								, 0f);
					setSpriteRendererAlpha(ClawDissolve, 1f);

					RankTierFromAnchor.transform.localScale = Vector3.one;
					RankTierToAnchor.transform.localScale	= Vector3.one;
	
					RankTierFromAnchor.SetActive(true);
					// The new emblem stays hidden until the old one has grown to 1.4x.
					RankTierToAnchor.SetActive(false);

					tierNameLabelAnchor.SetActive(true);

					// Sequence.
					animActionSequence = CCSequence.Create(
						animActionSequence,
						CCSpawn.Create(
							CCEaseOut.Create(CCScaleTo.Create(LevelDownArrowAnchor, 0.8f, Vector3.one), 5.0f),
							CCEaseBackOut.Create(CCScaleTo.Create(LVdownBar, 0.4f, Vector3.one))
						)
					);

					animActionSequence = CCSequence.Create(
						animActionSequence,
						CCEaseOut.Create(CCScaleTo.Create(RankTierFromAnchor, 0.5f, new Vector3(1.4f, 1.4f, 1.4f)), 2.0f),
						CCSetActive.Create(RankTierToAnchor, true),
						CCDelayTime.Create(0.2f)
					);

					float moveMagnitute = 0.05f;
					// Five 0.04 s moves of the old emblem, x: -m, +2m, -m, 0, 0 and y: 0, 0, -m,
					// +2m, -m, each summing to zero; with m = 0.05 it shakes and ends where it
					// started. The LevelUp shake of anchor uses the same pattern.
					animActionSequence = CCSequence.Create(
						animActionSequence,
						CCSetActive.Create(ClawAnchor, true),
						CCSpawn.Create(
							CCSequence.Create(
								CCSetActive.Create(SlashParticle.gameObject, true),
								CCCallFunc.Create(SlashParticle.Play)
							),
							CCSequence.Create(
								CCMoveBy.Create(RankTierFromAnchor, 0.04f, new Vector3(-moveMagnitute,                  0f, 0f), CCCoordinate.Local),
								CCMoveBy.Create(RankTierFromAnchor, 0.04f, new Vector3( moveMagnitute * 2f,             0f, 0f), CCCoordinate.Local),
								CCMoveBy.Create(RankTierFromAnchor, 0.04f, new Vector3(-moveMagnitute,     -moveMagnitute, 0f), CCCoordinate.Local),
								CCMoveBy.Create(RankTierFromAnchor, 0.04f, new Vector3(            0f,  moveMagnitute * 2f, 0f), CCCoordinate.Local),
								CCMoveBy.Create(RankTierFromAnchor, 0.04f, new Vector3(            0f, -moveMagnitute     , 0f), CCCoordinate.Local)
							)
							,CCActionTween.Create(0.1f, new CCActionTween.TweenWithParam(setSpriteDissolve), ClawDissolve			, 0d, 1d)
						),
						CCDelayTime.Create(0.5f)
					);

					// After the slash, the name switches to toTier. The old emblem then dissolves
					// from 0 to 1 over 1 s while the claw fades out in 0.5 s, and the claw is
					// hidden.
					animActionSequence = CCSequence.Create(
						animActionSequence,
						CCCallFunc.Create(this.gameObject, "setTierName", toTier),
						CCSpawn.Create(
							CCActionTween.Create(1f, new CCActionTween.TweenWithParam(setSpriteDissolve)	, RankTierFroms[1]	, 0d, 1d)
							,CCActionTween.Create(0.5f,	new CCActionTween.TweenWithParam(fadeSprite), ClawDissolve, 1d, 0d)
						),
						CCSetActive.Create(ClawAnchor, false)
					);

					// Anime finish.
					animActionSequence = CCSequence.Create(
						animActionSequence,
						CCSequence.Create(
							CCCallFunc.Create(confirmBtn.show),
							CCEaseBackOut.Create(CCScaleTo.Create(confirmBtn.gameObject, 0.4f, Vector3.one))
						)
					);
				}
				break;

				case Type.Update:
				{
					// Init.
					setBackground(BG_LEVEL_UPDATE);
					LevelUpdateAnchor.SetActive(true);
					LVupdateBar.SetActive(true);
					// The bar starts at zero width and height, with z at 1, then pops to full
					// scale.
					LVupdateBar.transform.localScale = new Vector3(0f, 0f, 1f);

					int mateUsed = MATE_DEFAULT;

					setUseSprite(RankTierTos, mateUsed);
					// The new emblem starts transparent so it can fade in.
					setSpriteRendererAlpha(RankTierTos[mateUsed], 0f);

					RankTierToAnchor.SetActive(false);
					RankTierToAnchor.transform.localScale = Vector3.one;

					UnrankTierTextAnchor.SetActive(false);
					UnrankTierTextAnchor.transform.localScale = Vector3.one;

					// Update has no old tier, so the name is set to toTier right away.
					setTierName(toTier);

					animActionSequence = CCSequence.Create(
						animActionSequence,
						CCEaseBackOut.Create(CCScaleTo.Create(LVupdateBar, 0.5f, Vector3.one))
					);

					float moveMagnitute = 0.5f;

					// A tier above 0 shows the emblem and name; 0 or below shows the unranked
					// label instead.
					if (toTier > 0)
					{
						// Single tier.
						tierNameLabelAnchor.SetActive(true);
						fadeTextMeshEx(0d, tierNameLabel);
						Vector3 originalPos = RankTierToAnchor.transform.localPosition;
						// Starts 0.5 above its resting position and eases back down to originalPos
						// while fading in, giving a drop-in.
						RankTierToAnchor.transform.localPosition += new Vector3(0.0f, moveMagnitute, 0.0f);

						animActionSequence = CCSequence.Create(
							animActionSequence,
							CCSetActive.Create(RankTierToAnchor, true),
							CCSpawn.Create(
								CCActionTween.Create(0.5f, new CCActionTween.TweenWithParam(fadeSprite)		, RankTierTos[mateUsed], 0d, 1d),
								CCActionTween.Create(0.5f, new CCActionTween.TweenWithParam(fadeTextMeshEx)	, tierNameLabel        , 0d, 1d),
								CCEaseOut.Create(CCMoveTo.Create(RankTierToAnchor, 0.5f, originalPos, CCCoordinate.Local), 5.0f)
							)
						);
					}
					else
					{
						// Unranked.
						fadeUnrankLabel(0d);
						// Same drop-in for the unranked label, fading its text and backing
						// together.
						Vector3 originalPos = UnrankTierTextAnchor.transform.localPosition;
						UnrankTierTextAnchor.transform.localPosition += new Vector3(0.0f, moveMagnitute, 0.0f);

						animActionSequence = CCSequence.Create(
							animActionSequence,
							CCSetActive.Create(UnrankTierTextAnchor, true),
							CCSpawn.Create(
								CCActionTween.Create(0.5f, new CCActionTween.TweenWithoutParam(fadeUnrankLabel), 0d, 1d),
								CCEaseOut.Create(CCMoveTo.Create(UnrankTierTextAnchor, 0.5f, originalPos, CCCoordinate.Local), 5.0f)
							)
						);
					}

					// Finish animation.
					animActionSequence = CCSequence.Create(
						animActionSequence,
						CCSequence.Create(
							CCCallFunc.Create(confirmBtn.show),
							CCEaseBackOut.Create(CCScaleTo.Create(confirmBtn.gameObject, 0.4f, Vector3.one))
						)
					);
				}
				break;
		}

		// The last step of every case sets isAnimationFinished, which releases the first wait loop
		// below.
		animActionSequence = CCSequence.Create(
			animActionSequence,
			CCCallFunc.Create(this.animationFinished)
		);

		// Runs on this GameObject so hide's StopAllActions can cancel it.
		CocosAction.RunAction(this.gameObject, animActionSequence);
		SFXspeaker.play(this.gameObject, "levelup", 0.3f);

		// Wait for animation finish.
		while (isAnimationFinished == false)
		{
			yield return null;
		}

		// Cleared again so a press that arrived while the animation played does not skip the wait;
		// only a press after this point closes the dialog.
		confirmTrigger.reset();
		while (confirmTrigger.isOn() == false)
		{
			yield return null;
		}
		hide();
	}

	// Animation full-call.
	private void animationFinished()
	{
		isAnimationFinished = true;
	}

	private void playParticleSystem(ParticleSystem particle)
	{
		particle.Play();
	}

	// Set alpha.
	private void setSpriteRendererAlpha(SpriteRenderer renderer, float alpha)
	{
		// Color is a struct, so it is copied, changed and written back.
		Color color = renderer.color;
		color.a = alpha;
		renderer.color = color;
	}

	// Control fading.
	private void fadeSprite(double value, object arg)
	{
		// Tween callback: CCActionTween passes the interpolated value and the target object, which
		// must be a SpriteRenderer.
		SpriteRenderer renderer = (SpriteRenderer)(arg);
		float alpha = (float)value;

		setSpriteRendererAlpha(renderer, alpha);
	}

	// Fading sprite RGB.
	private void fadeSpriteRGB(double value, object arg)
	{
		float alpha = (float)value;
		SpriteRenderer renderer = (SpriteRenderer)arg;
		// Sets R, G and B to the same value and keeps alpha, e.g. 0.5 gives a mid-grey tint.
		renderer.color = new Color(alpha, alpha, alpha, renderer.color.a);
	}

	// Control fading TextMeshEx.
	private void fadeTextMeshEx(double value, object arg)
	{
		TextMeshEx text = (TextMeshEx)arg;
		float alpha = (float)value;
		Color color = text.color;
		color.a = alpha;
		text.color = color;
	}

	/// <summary>
	/// Tween callback without a target: applies one alpha to both the unranked text and its
	/// backing.
	/// </summary>
	private void fadeUnrankLabel(double value)
	{
		Color color = UnrankTierText.color;
		float alpha = (float)value;
		color.a = alpha;
		UnrankTierText.color = color;

		color = UnrankTierBG.color;
		color.a = alpha;
		UnrankTierBG.color = color;
	}

	// Set use sprite.
	private void setUseSprite(SpriteRenderer[] renders, int mateType)
	{
		// Only the renderer at mateType stays active; an index outside the array hides all of
		// them.
		for (int i = 0; i < renders.Length; ++i) renders[i].gameObject.SetActive(i == mateType);
	}

	/// <summary>Set dissolve sprite</summary>
	private void setSpriteDissolve(double value, object parameter)
	{
		// Tween overload that casts the target and value, then calls the float version below.
		setSpriteDissolve((SpriteRenderer)parameter, (float)value);
	}

	/// <summary>
	/// Sets dissolve sprite.
	/// </summary> 
	private void setSpriteDissolve(SpriteRenderer render, float dissolve)
	{
		render.sharedMaterial.SetFloat("_DissolveAmount", dissolve);
	}

	// Set use background.
	private void setBackground(int bgType)
	{
		// Same pattern as setUseSprite, applied to the backgrounds.
		for (int i = 0; i < bgObjs.Length; ++i) bgObjs[i].SetActive(i == bgType);
	}

	// Set tier name.
	private void setTierName(int tier)
	{
		// The locale key uses the tier number, e.g. tier 3 looks up dialogs/ranking/tier/3.
		tierNameLabel.setText(DatabaseManager.getRuntime().localeString(new object[] { "dialogs", "ranking", "tier", tier.ToString() }));
	}

	// STATE FUNCTION.
	public override void show() {
		anchor.SetActive(true);
	}

	/// <summary>
	/// Besides hiding, stops every action on this GameObject, including the endless glow rotation
	/// started by LevelUp.
	/// </summary>
	public override void hide() {
		// Button hide.
		confirmBtn.hide();

		// Dialog hide.
		anchor.SetActive(false);

		// OnEnd.
		CocosAction.StopAllActions(this.gameObject);
	}
	#endregion
}
