/*
 * Lists dino skins in a scroll list and reports a chosen skin to the parent `HouseDialogs`.
 * `initialize` takes `HouseDialogs` from the parent transform and routes the cancel and back
 * buttons to its exit and back triggers. `onTap` stores the chosen skin and series, then turns on
 * the info trigger, so whatever reacts to that trigger can read the two public fields.
 */
using UnityEngine;

public class DinoLabDialog : UIDialog
{
	DatabaseManager dbManager;
	HouseDialogs houseDialogs;
	
	public DinoSkinScrollAdder dinoSkinScrollAdder;
	
	// 紀錄選中的外觀
	public int selectedSkinID = 0;
	public int[] selectedSeries = null;

	////////// 事件 //////////
	
	// 初始化 //
	public override void initialize()
    {
		dbManager = DatabaseManager.getRuntime ();
		// The dialog must be a direct child of an object carrying `HouseDialogs`.
		houseDialogs = transform.parent.GetComponent<HouseDialogs> ();

		// UI Elements //
		dinoSkinScrollAdder.initializingAdder (this);
		
		// Localization
		transform.Find ("Title").GetComponent<TextMeshEx> ().setText (dbManager.localeString (new object[] {"dialogs", "dinoLab", "title"}));
		
		// Button Delegation
		UIEventListener eventListener;
		
		eventListener = transform.Find ("ButtonCancel").GetComponent<UIEventListener> ();
		eventListener.OnTapDelegateList += houseDialogs.exit.turnOn;
		eventListener.OnPressEndDelegateList += houseDialogs.exit.turnOn;
		
		eventListener = transform.Find ("ButtonBack").GetComponent<UIEventListener> ();
		eventListener.OnTapDelegateList += houseDialogs.back.turnOn;
		eventListener.OnPressEndDelegateList += houseDialogs.back.turnOn;
    }
	
	// 刷新 //
	public void open (bool animated)
	{
		show ();

		if (animated)
		{
			// The animated path adds a fresh `BouncyEffect` component on each call and plays the
			// fuse sound effect.
			gameObject.AddComponent<BouncyEffect> ().begin (0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
			SFXspeaker.play (gameObject, "SE_Fuse", 0.5f);
		}
	}
	
	public void close ()
	{
		hide ();
	}
	
	
	////////// 互動事件 //////////
	
	// 當觸碰時 //
	public void onTap (int skinID, int[] series) 
	{
		// The fields are set before the trigger so they are ready when the trigger is seen.
		selectedSkinID = skinID;
		selectedSeries = series;
		houseDialogs.info.turnOn ();
	}
	
}
