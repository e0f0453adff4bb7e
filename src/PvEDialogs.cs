/*
 * Drives the PvE stage dialogs as coroutines: open picks one of three flows from an entry tag and
 * a stage string. Each flow waits on Trigger fields that child dialogs and the full-screen
 * collider turn on. The flowControlInAction flag blocks a second open while a flow runs, and the
 * collider is enabled only for that span, so a tap outside the dialogs counts as exit. At the end
 * of a flow, next and back decide whether the WindowManager reopens the last queued dialog, pops
 * one first, or clears its stack. Flows hand off to each other by adding entries to the
 * WindowManager and turning on next, not by calling each other.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PvEDialogs : DialogEntries {
	/// <summary>
	/// Tag passed as param[0] to open; it selects which flow coroutine runs.
	/// </summary>
	public enum PvEDialogEntry {
		stageSummary,
		selectDino,
		scouting
	}
	
	public PvEStageSummaryDialog pveStageSummaryDialog;
	public PvEScoutingDialog pveScoutingDialog;
	public DinoSelectDialog dinoSelectDialog {get; set;}
	
	private DatabaseManager dbManager;
	private WindowManager windowManager;
	private PvEcaveScene pveCaveScene;
	private CameraControl cameraCtrl;
	
	/// <summary>
	/// Set while a flow coroutine owns the screen; open returns early while it is true, so a second
	/// request can't start an overlapping flow.
	/// </summary>
	private bool flowControlInAction = false;
	
	/// <summary>
	/// Full-screen collider, enabled only during a flow, so that a tap or press end anywhere on it
	/// turns on exit.
	/// </summary>
	public Collider2D collider2D { get; private set; }
	
	/// <summary>
	/// Outcome triggers read by endControlFlow: next reopens the last queued dialog, back pops one
	/// and then reopens, and neither of them clears the stack.
	/// </summary>
	public CoroutineUtility.Trigger next = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger back = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger exit = new CoroutineUtility.Trigger();
	
	/// <summary>
	/// Actions set from the stage summary dialog; stageSummaryFlowControl polls them once per
	/// frame.
	/// </summary>
	public CoroutineUtility.Trigger scouting = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger attack = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger playCutscene = new CoroutineUtility.Trigger();

	
	/// <summary>
	/// Must run before open. It caches the runtime managers, finds the scene object by name, wires
	/// collider taps to exit, and creates the dino select dialog from a Resources prefab as a child
	/// placed at local z -0.1.
	/// </summary>
	public void initialize()
	{
		dbManager = DatabaseManager.getRuntime();
		windowManager = WindowManager.getRuntime();
		pveCaveScene = GameObject.Find("PvEcaveScene").GetComponent<PvEcaveScene>();
		cameraCtrl = CameraControl.getRuntime();
		
		UIEventListener.setToFullScreen(GetComponent<BoxCollider2D>());
		
		collider2D = GetComponent<Collider2D>();
		collider2D.enabled = false;
		
		UIEventListener uiEventListener = GetComponent<UIEventListener>();
		uiEventListener.OnTapDelegateList += exit.turnOn;
		uiEventListener.OnPressEndDelegateList += exit.turnOn;
		
		
		pveStageSummaryDialog.initialize();
		pveScoutingDialog.initialize(windowManager);
		
		dinoSelectDialog = Instantiate(
				Resources.Load<Transform>(
					"UI/PvPDialog/DinoSelectDialog")).GetComponent<DinoSelectDialog>();
		dinoSelectDialog.transform.parent = this.transform;
		dinoSelectDialog.transform.localPosition = new Vector3(0f, -0.2f, -0.1f);
		dinoSelectDialog.initialize();
	}

	/// <summary>
	/// Expects param[0] as a PvEDialogEntry and param[1] as the stage string; with no params, or
	/// while a flow runs, nothing starts.
	/// </summary>
	public override void open(params object[] param)
	{
		if (flowControlInAction)
			return;

		if (param != null && param.Length > 0)
		{
			switch((PvEDialogEntry)param[0])
			{
				case PvEDialogEntry.stageSummary:
					StartCoroutine(stageSummaryFlowControl((string)param[1]));
					break;
				case PvEDialogEntry.selectDino:
					StartCoroutine(selectDinoFlowControl((string)param[1]));
					break;
				case PvEDialogEntry.scouting:
					StartCoroutine(scoutingFlowControl((string)param[1]));
					break;
			}
			return;
		}
		
	}
	
	/// <summary>
	/// Resets the outcome triggers so that a next or back left over from an earlier flow can't
	/// steer endControlFlow, then claims the screen and hides the navigation bars behind the camera
	/// filter.
	/// </summary>
	private void startControlFlow()
	{
		next.reset();
		back.reset();
		exit.reset();
		
		flowControlInAction = true;
		collider2D.enabled = true;
		
		windowManager.hideNaviBars();
		cameraCtrl.showFilter(-5f);
	}
	
	/// <summary>
	/// Undoes startControlFlow and then routes by outcome; next is checked before back, so if both
	/// are on, the queued dialog is reopened without a pop.
	/// </summary>
	private void endControlFlow()
	{
		flowControlInAction = false;
		collider2D.enabled = false;
		
		cameraCtrl.hideFilter();
		windowManager.showNaviBars();
		
		
		if (next.isOn())
		{
			windowManager.openLastDialog();
		}
		else if (back.isOn())
		{
			windowManager.popLastDialog();
			windowManager.openLastDialog();
		}
		else
		{
			windowManager.clearStack();
		}
	}
	
	
	/// <summary>
	/// Sets the enemy tribe and a fresh PvPSetInfoObject for the stage, then polls the action
	/// triggers each frame. Scouting and attack queue the next entry and break; playCutscene
	/// releases the screen for the cutscene and then resumes polling; exit discards the set info.
	/// After the loop the summary closes and endControlFlow routes on next.
	/// </summary>
	private IEnumerator stageSummaryFlowControl(string stage)
	{
		scouting.reset();
		attack.reset();
		playCutscene.reset();
		
		// The set info built below is filled in later by selectDinoFlowControl, after a dino is
		// chosen and before the battle scene loads.
		dbManager.enemyTribeInfo = dbManager.pveStageSettings[stage];
		dbManager.pvpSetInfoObject = new PvPSetInfoObject(
			0,	// myForceID
			0,	// enemyForceID
			stage,	// mission
			"-1", // player
			0, // player name
			0, // soldier1
			0, // soldier2
			0, // soldier3
			0, // soldier4
			0, // soldier5
			0, // soldier6
			0, // lootMask
			"",	// seed
			new PvPHouseCoinInfoObject[0],	// LootCoins
			new ItemInfoObject[0],	// LootEggshells
			new ItemInfoObject[0],	// LootIngredients
			new ItemInfoObject[0],
			new ItemInfoObject[0],
			false
			);				


		cameraCtrl.snapTo = new CameraControl.CameraSnapSetting(pveCaveScene.snapTo);
		
		startControlFlow();
		
		pveStageSummaryDialog.open(windowManager.animationTrigger.isOn(), stage);
		while(true)
		{
			if (scouting.isOn())
			{
				// Queues the scouting flow, and next makes endControlFlow reopen it; snapTo is
				// cleared only after the fade-out finishes.
				windowManager.Add("pveDialogs", new object[] { PvEDialogEntry.scouting, stage });
				next.turnOn();
				yield return StartCoroutine(cameraCtrl.fadeOut());
				cameraCtrl.snapTo = null;
				break;
			}
			
			if (attack.isOn())
			{
				// When getDinoStatus returns 0, a confirm dialog is shown and the loop still
				// breaks with next off, so endControlFlow clears the stack.
				int dinoStatus = CombatModeSelectDialog.getDinoStatus(dbManager);
				if (dinoStatus == 0)
				{
					yield return StartCoroutine(SystemDialog.confirmDialog(
						dbManager.localeString("dialogs", "pvp", "noAvailableDino"),
						string.Empty
						));
				}
				else
				{
					windowManager.Add("pveDialogs", new object[] { PvEDialogEntry.selectDino, stage});
					next.turnOn();
				}
				break;
			}
			
			// The cutscene runs with the flag, the collider and the filter off; they are restored
			// afterwards and the summary is shown again.
			if (playCutscene.isOn())
			{
				pveStageSummaryDialog.hide();
				
				flowControlInAction = false;
				collider2D.enabled = false;
				
				cameraCtrl.hideFilter();
				
				yield return StartCoroutine(pveCaveScene.playCutscene(pveStageSummaryDialog.cutsceneID));
				pveCaveScene.pveNaviBar.hide();
				
				flowControlInAction = true;
				collider2D.enabled = true;
				
				cameraCtrl.showFilter(-5f);
				
				pveStageSummaryDialog.show();
			}
			else if (exit.isOn())
			{
				// Exiting drops the set info prepared above before the loop ends.
				dbManager.pvpSetInfoObject = null;
				break;
			}
			yield return null;
		}

		pveStageSummaryDialog.close();
		
		endControlFlow();
	}
	
	/// <summary>
	/// Runs the dino picker and maps the value its callback writes into result. A positive value
	/// names a dino that is moved to the front before the battle scene loads. -2 turns on back. -5,
	/// -6, -7, -8 and -10 re-queue this flow followed by a store or dino edit entry for dinos[0],
	/// with next on, so returning comes back here. Any other value clears the stack. The teardown
	/// is done inline instead of through endControlFlow.
	/// </summary>
	private IEnumerator selectDinoFlowControl(string stage)
	{
		back.reset();
		next.reset();
		
		flowControlInAction = true;
		collider2D.enabled = true;
		pveCaveScene.pveNaviBar.hide();
		
		cameraCtrl.showFilter(-5f);
		
		int result = -1;
		yield return StartCoroutine(dinoSelectDialog.open(windowManager.animationTrigger.isOn(), -1,
			DinoFilter.filterForBattle(), (x) => result = x));
		
		// The selectDino entry is popped whatever the result; the cases that need it again re-add
		// it below.
		windowManager.popLastDialog();
		
		if (result > 0)
		{			
			// After this swap, dinos[0] is the chosen dino, which the edit entries below pass on.
			TribalInfoObject.swapDinoToFirst(dbManager.tribeInfo.dinos, result);
			
			if (dbManager.gameSettings.bgm == true)
				cameraCtrl.GetComponent<BGMspeaker>().stop();
				
			yield return StartCoroutine(cameraCtrl.fadeOut());
			
			// set pvp set info object to set the selected stamina choice
			dbManager.pvpSetInfoObject.soldier1StaminaChoice = dinoSelectDialog.combatInfo.dinoAbilityDesc.soldier1Display.getCurStaminChoice();
			dbManager.pvpSetInfoObject.soldier2StaminaChoice = dinoSelectDialog.combatInfo.dinoAbilityDesc.soldier2Display.getCurStaminChoice();
			
			// Loads the battle scene after the fade-out, once the stamina choices above are stored
			// in the set info.
			LoadingScreen.loadNextScene("PVPTest", string.Empty);
		}
		else if (result == -2)
		{
			back.turnOn();
		}
		else if (result == -5)
		{
			windowManager.Add("pveDialogs", new object[] { PvEDialogEntry.selectDino, stage});
			windowManager.Add("storeDialogs", new object[] { StoreDialogs.StoreDialogEntry.shop});
			next.turnOn();
		}
		else if (result == -6)
		{
			windowManager.Add("pveDialogs", new object[] { PvEDialogEntry.selectDino, stage});
			windowManager.Add("dinoDialogs", new object[] { DinoDialogs.DinoDialogEntry.runeEdit, dbManager.tribeInfo.dinos[0]});
			next.turnOn();
		}
		else if (result == -7)
		{
			windowManager.Add("pveDialogs", new object[] { PvEDialogEntry.selectDino, stage});
			windowManager.Add("dinoDialogs", new object[] { DinoDialogs.DinoDialogEntry.itemEdit, dbManager.tribeInfo.dinos[0]});
			next.turnOn();
		}
		else if (result == -8)
		{
			windowManager.Add("pveDialogs", new object[] { PvEDialogEntry.selectDino, stage});
			windowManager.Add("dinoDialogs", new object[] { DinoDialogs.DinoDialogEntry.soulEquip, dbManager.tribeInfo.dinos[0]});
			next.turnOn();
		}
		else if (result == -10)
		{
			windowManager.Add("pveDialogs", new object[] { PvEDialogEntry.selectDino, stage});
			windowManager.Add("dinoDialogs", new object[] { DinoDialogs.DinoDialogEntry.warriorEdit, dbManager.tribeInfo.dinos[0]});
			next.turnOn();
		}
		else
		{
			windowManager.clearStack();
		}
		
		flowControlInAction = false;
		collider2D.enabled = false;
		pveCaveScene.pveNaviBar.show();
		
		cameraCtrl.hideFilter();
		
		// Only back or next reopen a dialog; the battle load and the cleared-stack case leave
		// nothing to reopen.
		if (back.isOn() || next.isOn())
			windowManager.openLastDialog();
		
	}
	
	/// <summary>
	/// Saves the camera's x, boundary and wind, moves to x 0 and builds the enemy tribe for
	/// scouting, then shows the scouting dialog and pans just past the last house. It waits until
	/// back is on, fades out, restores the saved camera state, destroys the tribe and hands off to
	/// endControlFlow before fading back in.
	/// </summary>
	private IEnumerator scoutingFlowControl(string stage)
	{
		float cameraX = cameraCtrl.transform.position.x;
		
		cameraCtrl.moveTo(new Vector2(0f, cameraCtrl.transform.position.y), true);
		Rect curBoundary = new Rect(cameraCtrl.mouseBoundary);
		Wind curWind = cameraCtrl.wind;
			
		TribalManager scoutingTribe = null;
		// TribeCreator reports the built tribe through the delegate, so scoutingTribe is set only
		// once this yield completes, which the lines below rely on.
		yield return StartCoroutine(gameObject.AddComponent<TribeCreator>().create(dbManager.enemyTribeInfo,
			dbManager.enemyGuildSummary,
			TribeCreator.InstantiateOption.Scouting,
			dbManager.tribeInfo.photoID_Background,
			delegate(TribalManager m) { scoutingTribe = m; }
			));
		
		cameraCtrl.mouseBoundary = scoutingTribe.tribalBoundary;
		pveScoutingDialog.setOpponentTribalManager(scoutingTribe);
		
		flowControlInAction = true;

		back.reset();
		
		windowManager.statusBar.hide();
		pveCaveScene.pveNaviBar.hide();

		pveScoutingDialog.open(stage);
		
		yield return null;
		cameraCtrl.moveTo(new Vector2(scoutingTribe.houseManager.getLastHousePosition().x + 3.4f + 1f,
			cameraCtrl.transform.position.y), true);

		yield return null;
		yield return StartCoroutine(cameraCtrl.fadeIn());

		while(true)
		{
			if (back.isOn())
			{
				back.turnOn();
				break;
			}
			yield return null;
		}

		yield return StartCoroutine(cameraCtrl.fadeOut());
		
		windowManager.statusBar.show();
		
		pveScoutingDialog.close();
		// Camera x, boundary and wind go back to the values saved on entry.
		cameraCtrl.moveTo(new Vector2(cameraX, cameraCtrl.transform.position.y), true);
		cameraCtrl.mouseBoundary = curBoundary;
		cameraCtrl.wind = curWind;
		scoutingTribe.destroy();

		// back is on here, so endControlFlow pops the scouting entry and reopens the entry before
		// it.
		endControlFlow();

		yield return StartCoroutine(cameraCtrl.fadeIn());
	}
}
