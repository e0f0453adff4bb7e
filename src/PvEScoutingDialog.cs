/*
 * Header overlay for scouting: it pins its Left, Right and Top groups to the WindowManager's
 * screen anchors, titles itself with the stage, and shows a minimap of the scouted tribe's houses
 * between two title-bar ends. Its exit button only turns on the parent PvEDialogs back trigger,
 * which ends the scouting loop there.
 */
using UnityEngine;

public class PvEScoutingDialog : UIIcon
{
	private DatabaseManager dbManager;
	private PvEDialogs pveDialogs;
	
	private TextMeshEx nameLabel;
	private SpriteRenderer countryMark;
	
	private UIIcon levelIcon;
	private UILabel levelLabel;
	private UILabel summonPoint;
	private UILabel coin;

	public UIIcon investigateTitleBarLeft;
	public UIIcon investigateTitleBarRight;

	private HouseMiniMapIconCreater miniMap;
	
	/// <summary>
	/// Needs PvEDialogs on the parent. Left and Right are moved 0.1 along -z from their anchors,
	/// and Top sits 0.4 below its anchor. The minimap prefab is parented under Top with unit scale
	/// and zero offset.
	/// </summary>
	public void initialize(WindowManager windowManager)
	{
		dbManager = DatabaseManager.getRuntime();
		pveDialogs = transform.parent.GetComponent<PvEDialogs>();
		
		transform.Find("Left").transform.position = windowManager.topLeft.position + Vector3.back * 0.1f;
		transform.Find("Right").transform.position = windowManager.topRight.position + Vector3.back * 0.1f;
		transform.Find("Top").transform.position = windowManager.top.position + new Vector3(0f, -0.4f, 0f);
		
		nameLabel = transform.Find("Top/Name").GetComponent<TextMeshEx>();
		
		UIEventListener uiEventListener = transform.Find("Left/ExitBtn").GetComponent<UIEventListener>();
		uiEventListener.OnTapDelegateList += exit;
		uiEventListener.OnPressEndDelegateList += exit;

		// create mini map
		miniMap = ((GameObject)Instantiate(
			Resources.Load("PVP/HouseMiniMapIconCreater"))).GetComponent<HouseMiniMapIconCreater>();
		miniMap.transform.SetParent(transform.Find("Top"));
		miniMap.transform.localScale = Vector3.one;
		miniMap.transform.localPosition = Vector3.zero;

		hide();
	}

	/// <summary>
	/// Must follow initialize. The title-bar ends move to the minimap's edges: with the minimap at
	/// x 0 and width 4, the left end goes to -2 and the right end to 2.
	/// </summary>
	public void setOpponentTribalManager(TribalManager tribalManager)
	{
		// setup minimap
		miniMap.init(tribalManager.houseManager, true);

		float miniMapWidth = miniMap.getMiniMapWidth;
		Vector3 investigateTitleBarLeftPos = investigateTitleBarLeft.transform.localPosition;
		investigateTitleBarLeftPos.x = miniMap.transform.localPosition.x - miniMapWidth * 0.5f;
		investigateTitleBarLeft.transform.localPosition = investigateTitleBarLeftPos;

		Vector3 investigateTitleBarRightPos = investigateTitleBarRight.transform.localPosition;
		investigateTitleBarRightPos.x = miniMap.transform.localPosition.x + miniMapWidth * 0.5f;
		investigateTitleBarRight.transform.localPosition = investigateTitleBarRightPos;
	}

	
	/// <summary>
	/// Builds a chapter-stage label: ch 2 and st 5 give "2-5", which is also the key for the
	/// localized name appended after it.
	/// </summary>
	public void open(string stageName)
	{
		Stage stage = new Stage(stageName);
		string stageText = stage.ch.ToString() + "-" + stage.st.ToString();
		nameLabel.setText(stageText + " " + dbManager.localeString("pve", "stageNames", stageText));
		show();
	}
	
	public void close()
	{
		hide();
	}
	

	public void exit(GameObject go)
	{
		pveDialogs.back.turnOn();
	}

	/// <summary>
	/// The minimap is a separate object, so its active state follows the dialog's visibility.
	/// </summary>
	public override void show()
	{
		if (miniMap != null) miniMap.gameObject.SetActive(true);
		base.show();
	}

	public override void hide()
	{
		if (miniMap != null) miniMap.gameObject.SetActive(false);
		base.hide();
	}
}
