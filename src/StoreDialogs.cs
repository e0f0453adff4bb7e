/*
 * Drives one visit to the store as a coroutine flow over Trigger flags. open maps its argument to
 * a target event id and starts storeDialogFlowControl, which prepares the scene, opens StoreDialog
 * and polls the triggers each frame until one ends the visit. Child dialogs and buttons only turn
 * triggers on, and the loop decides what follows. endControlFlow then picks which window-stack
 * dialog to reopen from whether next or back was set.
 */
using UnityEngine;
using System.Collections;
using CoroutineUtility;

public class StoreDialogs : DialogEntries
{
	public enum StoreDialogEntry
	{
		shop,
		cashStore,
		tokenStore,
		hocStore
	}
	
	// Set in the editor.
	public StoreDialog storeDialog;
    public StorePromotionRewardInfoDialog storePromotionRewardInfoDialog;

	private	WindowManager windowManager;
	private PvEcaveScene pveCaveScene;
	private	CameraControl cameraCtrl;
	public	Collider2D collider2D	{get; private set;}

	public		Trigger	next	= new Trigger();
	public		Trigger	back	= new Trigger();
	public		Trigger	exit	= new Trigger();
	public		Trigger	cashStore	= new Trigger();
	public		Trigger	tokenStore	= new Trigger();
	public		Trigger	upperLimitStore	= new Trigger();
	public		Trigger showPromotionReward = new Trigger();
	/// <summary>
	/// Stays set for the whole flow, so an open call while the store is already up is ignored.
	/// </summary>
	private	bool			flowControlInAction;

	public void initialize()
	{
		windowManager = WindowManager.getRuntime();
		pveCaveScene = PvEcaveScene.getRuntime();
		cameraCtrl = CameraControl.getRuntime();

		UIEventListener.setToFullScreen(GetComponent<BoxCollider2D>());
		collider2D = GetComponent<Collider2D>();
		collider2D.enabled = false;
		
		UIEventListener eventListener = GetComponent<UIEventListener>();
		eventListener.OnTapDelegateList += exit.turnOn;
		eventListener.OnPressEndDelegateList += exit.turnOn;
		
		storeDialog.initialize();
        storePromotionRewardInfoDialog.initialize();
	}

	public override void open (params object[] param)
	{
		if (flowControlInAction)
			return;

		// The four entry values pass 0 to 3 as the target event id. Any other argument is unboxed
		// as an int, which throws for a boxed value of another type.
		if ((param != null) && (param.Length > 0) )
		{
			if (param[0].GetType() == typeof(StoreDialogEntry))
			{
				switch ((StoreDialogEntry)param[0])
				{
				case StoreDialogEntry.shop:	
					StartCoroutine(storeDialogFlowControl(0));//shop					
					break;
					
				case StoreDialogEntry.cashStore:	
					StartCoroutine(storeDialogFlowControl(1));
					break;
					
				case StoreDialogEntry.tokenStore:	
					StartCoroutine(storeDialogFlowControl(2));
					break;

				case StoreDialogEntry.hocStore:	
					StartCoroutine(storeDialogFlowControl(3));
					break;
				}
			}
			else
			{
                int eventIndex = (int)param[0];
				// Ids above 10000 are shifted down, so 10025 targets event 25, while 10000 itself
				// stays 10000.
				if (eventIndex > 10000) 
				{
					eventIndex = eventIndex - 10000;
				}
                StartCoroutine(storeDialogFlowControl(eventIndex));
			}
		}
	}

	void startControlFlow()
	{
		next.reset();
		back.reset();
		exit.reset();
		
		flowControlInAction = true;
		// The full-screen collider is enabled only during the flow, and a tap on it turns on exit.
		// The camera filter at -5 dims what lies behind the store.
		collider2D.enabled = true;
		cameraCtrl.showFilter(-5f);

		if (pveCaveScene != null)
			pveCaveScene.pveNaviBar.hide();
		else
			windowManager.hideNaviBars();
		
	}
	
	void endControlFlow()
	{
		flowControlInAction = false;
		collider2D.enabled = false;
		cameraCtrl.hideFilter();

		// next means a dialog was pushed with windowManager.Add, and it is reopened. back drops
		// the store's own entry and reopens the one before it. Otherwise the stack is cleared.
		// Navigation bars return only when no window is left showing.
		if (next.isOn())
			windowManager.openLastDialog();
		else if (back.isOn())
		{
			windowManager.popLastDialog();
			windowManager.openLastDialog();
		}
		else
		{
			windowManager.clearStack();
			if (windowManager.isShowing())
				windowManager.openLastDialog();
		}
		
		if (!windowManager.isShowing())
		{
			if (pveCaveScene != null)
				pveCaveScene.pveNaviBar.show();
			else
				windowManager.showNaviBars();
		}
	}
	
	IEnumerator storeDialogFlowControl(int targetEventId)
	{
		cashStore.reset();
		tokenStore.reset();
		showPromotionReward.reset();
			
		startControlFlow();
		
		storeDialog.open(windowManager.animationTrigger.isOn(), targetEventId);
		
		while (true)
		{
			if (cashStore.isOn())
			{
				windowManager.Add("storeDialogs", StoreDialogEntry.cashStore);
				next.turnOn();
				break;
			}
			if (tokenStore.isOn())
			{
				windowManager.Add("storeDialogs", StoreDialogEntry.tokenStore);
				next.turnOn();
				break;
			}
		
			if (showPromotionReward.isOn())
			{
				StoreEventStaticInfoObject storeEventStaticInfoObject = storeDialog.storeEventStaticInfoObject;
                int rewardID = storeDialog.rewardID;
                bool gotReward = storeDialog.gotReward;
				// The filter moves to -6 while the reward dialog is open and returns to -5
				// afterwards, so the store stays dimmed behind that dialog.
				cameraCtrl.showFilter(-6f);
				yield return StartCoroutine(storePromotionRewardInfoDialog.open(storeEventStaticInfoObject, rewardID, gotReward));
				cameraCtrl.showFilter(-5f);
			}
			else if (back.isOn())
			{
				back.turnOn();
				break;
			}
			else if (exit.isOn())
				break;
			yield return null;
		}
		
		storeDialog.close();
		endControlFlow();
	}
}
