/*
 * Shows one PvE stage: its name, first-clear and pass rewards, a minimap of the stage layout,
 * earned stars and replay buttons for its cutscenes. open takes a stage key and looks up its
 * summary, then show fills every widget through updateInfo. Buttons hand control to the PvEDialogs
 * parent, and the cutscene buttons set the public cutsceneID before turning on its cutscene
 * dialog. initialize must run first, as it finds the parent, labels and minimap.
 */
using UnityEngine;

public class PvEStageSummaryDialog : UIDialog
{
	private DatabaseManager dbManager;
	private PvEDialogs pveDialogs;
	private TextMeshEx stageName;
	private UIButton cutscene1;
	private UIButton cutscene2;
	public PvEGiftDisplay[] gifts;
	private string stage;
	private PvEStageSummaryInfoObject summary;
	public string cutsceneID;
	public SpriteRenderer[] stars;
	public AbilityInfoSmall abilityInfo;
	public AbilityInfoButton[] infoButtons;
	private HouseMiniMapIconCreater miniMap;
	
	public override void initialize()
	{
		dbManager = DatabaseManager.getRuntime();
		// The parent must carry PvEDialogs; the listeners below bind its exit, scouting and attack
		// dialogs directly.
		pveDialogs = transform.parent.GetComponent<PvEDialogs>();
		stageName = transform.Find("StageName").GetComponent<TextMeshEx>();
		cutscene1 = transform.Find("ReplayCutscene1").GetComponent<UIButton>();
		cutscene2 = transform.Find("ReplayCutscene2").GetComponent<UIButton>();

		transform.Find("Scouting/Label").GetComponent<TextMeshEx>().setText(dbManager.localeString(new string[]{"dialogs", "scouting"}));
		transform.Find("Attack/Label").GetComponent<TextMeshEx>().setText(dbManager.localeString(new string[]{"dialogs", "attack"}));
		cutscene1.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString(new string[]{"dialogs", "premise"}));
		cutscene2.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString(new string[]{"dialogs", "ending"}));
		transform.Find("FistTimeGiftLabel").GetComponent<TextMeshEx>().setText(dbManager.localeString(new string[]{"dialogs", "firstTimeGift"}));
		transform.Find("PassGiftLabel").GetComponent<TextMeshEx>().setText(dbManager.localeString(new string[]{"dialogs", "passGift"}));
		
		// gifts and infoButtons are paired by index, so infoButtons needs at least as many entries
		// as gifts.
		for(int i = 0; i < gifts.Length; i++)
		{
			gifts[i].initialize();
			infoButtons[i].initialize (abilityInfo);
		}
		
		UIEventListener listener = transform.Find("ButtonCancel").GetComponent<UIEventListener>();
		listener.OnTapDelegateList += pveDialogs.exit.turnOn;
		listener.OnPressEndDelegateList += pveDialogs.exit.turnOn;
		listener = transform.Find("Scouting").GetComponent<UIEventListener>();
		listener.OnTapDelegateList += pveDialogs.scouting.turnOn;
		listener.OnPressEndDelegateList += pveDialogs.scouting.turnOn;
		listener = transform.Find("Attack").GetComponent<UIEventListener>();
		listener.OnTapDelegateList += pveDialogs.attack.turnOn;
		listener.OnPressEndDelegateList += pveDialogs.attack.turnOn;
		listener = cutscene1.GetComponent<UIEventListener>();
		listener.OnTapDelegateList += onPlayCutscene1BtnPress;
		listener.OnPressEndDelegateList += onPlayCutscene1BtnPress;
		listener = cutscene2.GetComponent<UIEventListener>();
		listener.OnTapDelegateList += onPlayCutscene2BtnPress;
		listener.OnPressEndDelegateList += onPlayCutscene2BtnPress;
		
		// The minimap is built from a prefab at runtime and parented here so it moves with the
		// dialog; show and hide toggle it.
		miniMap = ((GameObject)Instantiate(Resources.Load("PVP/HouseMiniMapIconCreater"))).GetComponent<HouseMiniMapIconCreater>();
		miniMap.transform.SetParent(this.transform);
		miniMap.transform.localScale = Vector3.one;
		miniMap.transform.localPosition = new Vector3(0f, 1.24f, -0.01f);
		
		hide();
	}
	
	/// <summary>
	/// Needs open to have set stage and summary first.
	/// </summary>
	public void updateInfo()
	{
		Stage stg = new Stage(stage);
		string stgStr = stg.ch.ToString()+"-"+stg.st.ToString();
		stageName.setText(stgStr+" "+dbManager.localeString(new string[]{"pve", "stageNames", stgStr}));
		// A stage counts as clear here when it equals the tribe's current pveProgress stage; only
		// then are first-time gifts shown and the ending cutscene button dimmed and disabled.
		bool isClear = new Stage(dbManager.tribeInfo.pveProgress) == stg;
		int i = 0;
		// Slots 0 to 5 hold first-time gifts and slots 6 to 8 the regular gifts, so both arrays
		// need 9 entries; slots without a gift get null.
		for(; i < 6; i++)
		{
			if(isClear && i < summary.firstTimeGiftList.Count){
				gifts[i].setGift(summary.firstTimeGiftList[i]);
				infoButtons[i].setGiftInfo(summary.firstTimeGiftList[i]);
			}else{
				gifts[i].setGift(null);
				infoButtons[i].setGiftInfo(null);
			}
		}
		for(; i < 9; i++)
		{
			if(i-6 < summary.giftList.Count){
				gifts[i].setGift(summary.giftList[i-6]);
				infoButtons[i].setGiftInfo(summary.giftList[i-6]);
			}else{
				gifts[i].setGift(null);
				infoButtons[i].setGiftInfo(null);
			}
		}

		miniMap.init(dbManager.pveStageSettings[stage]);

		// Cutscene keys are "Cutscene" plus chapter-stage plus "-1" for the premise or "-2" for
		// the ending; each button shows only when its key exists.
		if(dbManager.cutscenes.ContainsKey("Cutscene"+stgStr+"-1")){
			cutscene1.show();
		}else{
			cutscene1.hide();
		}

		if(dbManager.cutscenes.ContainsKey("Cutscene"+stgStr+"-2")) {
			if(isClear)
			{
				cutscene2.enabled = false;
				cutscene2.transform.Find("Label").GetComponent<TextMesh>().color = new Color(0.5f, 0.5f, 0.5f);
			}
			else
			{
				cutscene2.enabled = true;
				cutscene2.transform.Find("Label").GetComponent<TextMesh>().color = new Color(1f, 1f, 1f);
			}
			cutscene2.show();
		}else{
			cutscene2.hide();
		}

		// pveProgress is indexed by stageID-1. The stored value lights stars as follows: 1 the
		// first, 2 the first and second, 3 the first and third, 4 all three, 0 none.
		int star = dbManager.tribeInfo.pveProgress[stg.stageID-1];
		stars[0].enabled = star > 0;
		stars[1].enabled = star == 2 || star == 4;
		stars[2].enabled = star > 2;
	}
	
	public void open(bool animated, string stage)
	{
		this.stage = stage;
		summary = dbManager.pveStageSummarys[stage];
		show();
		if(animated){
			gameObject.AddComponent<BouncyEffect>().begin();
			SFXspeaker.play(gameObject, "SE_Fuse", 0.5f);
		}
	}
	
	public void close()
	{
		hide();
	}
	
	/// <summary>
	/// Info buttons and the minimap are reactivated here because hide deactivates them.
	/// </summary>
	public override void show ()
	{
		foreach(AbilityInfoButton button in infoButtons)
		{
			button.gameObject.SetActive(true);
		}
		updateInfo();
		miniMap.gameObject.SetActive(true);
		base.show ();
	}
	
	public override void hide ()
	{
		cutscene1.hide();
		cutscene2.hide();

		foreach(AbilityInfoButton button in infoButtons)
		{
			button.gameObject.SetActive(false);
		}
		foreach(SpriteRenderer star in stars)
		{
			star.enabled = false;
		}
		miniMap.gameObject.SetActive(false);
		
		base.hide ();
	}
	
	/// <summary>
	/// cutsceneID becomes chapter-stage-1 before the cutscene dialog turns on; the ending button
	/// below does the same with -2.
	/// </summary>
	public void onPlayCutscene1BtnPress(GameObject go)
	{
		Stage stg = new Stage(stage);
		cutsceneID = stg.ch.ToString()+"-"+stg.st.ToString()+"-1";
		pveDialogs.playCutscene.turnOn();
	}
	
	public void onPlayCutscene2BtnPress(GameObject go)
	{
		Stage stg = new Stage(stage);
		cutsceneID = stg.ch.ToString()+"-"+stg.st.ToString()+"-2";
		pveDialogs.playCutscene.turnOn();
	}
}
