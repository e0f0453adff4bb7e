/*
 * Runs the guild hall dialog. It shows the player's guild (name, level, population, summed member
 * rank, bulletin and exp bar) from DatabaseManager's guildSummary and guildDetail, and lets the
 * player act on a chosen member. initialize localizes labels, wires every listener once and hides
 * the dialog; show then redraws through updateInfo before becoming visible. Choosing a member row
 * calls showActionBubble, which stores that member in activated; the detail, promote, kick and
 * add-friend handlers read it, and hideActionBubble clears it. Server requests are started as
 * coroutines and local data is changed right after starting them, without waiting for the reply.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

public class GuildHallDialog : UIDialog
{
	/// <summary>
	/// Seconds the refresh button stays disabled after a tap: onRefresh sets refreshTimer to this,
	/// and Update counts it down by frame time before re-enabling the button.
	/// </summary>
	private const float refreshDelay = 10f;
    private DatabaseManager dbManager;
    private GuildSceneManager guildSceneManager;
	private GuildDialogs guildDialogs;
    private CameraControl cameraCtrl;

    public UIButton refreshBtn;

    public TextMeshEx guildNameLabel;
    public UILabel guildLevelLabel;
    public UILabel guildPopulationLabel;
    public UILabel guildXpLabel;
    public TextMeshEx guildBulletboard;
    public UIButton editBulletinBtn;
	public UIIcon guildListAction;
    public UIIcon guildListActionsBlockBG;
    public UIIcon guildListActionForMember;
    public UIIcon guildListActionBlockBGForMember;

    public UIButton leaveGuildBtn;
	public UIButton promoteBtn;
	public UIButton kickBtn;
	public UIButton detailInfoBtn;
	public UIButton addFriendBtn;
    public UIButton detailInfoForMemberBtn;
    public UIButton addFriednForMemberBtn;

    public GuildMemberScrollAdder guildMemberScrollAdder;

    public UILabel guildExpBarLabel;
    public HealthBar guildExpBar;

	[Header("---- Bulletin Info ----------------------------------")]
    public UIIcon bulletinEditDialog;
    public UIButton closeBulletin;
    public TextMeshEx bulletinTitle;
    public TextMeshEx privateBulletinTitle;
    public TextMeshEx publicBulletinTitle;
    public TextMeshEx innerBulletinContent;
    public TextMeshEx outerBulletinContent;
    public UIButton innerBulletinBtn;
    public UIButton outerBulletinBtn;
    public UIButton bulletinConfirm;
    public UIButton bulletinCancel;

	[Header("---- Detail Info ----------------------------------")]
	public UIIcon detailInfoBubble;
	public UIButton detailInfoCloseBtn;
	public UIIcon detialInfoBackGroundCloseBtn;
	public TextMeshEx detailInfoName;
	public TextMeshEx detailGuildExpTitle;
	public TextMeshEx detailGuildSkillExpTitle;
	public TextMeshEx detailGuildExpLabel;
	public TextMeshEx detailGuildSkillExpLabel;

	[Header("---- Guid Info ------------------------------------")]
    public UIButton expBarInfoButton;
	public UIButton guildInfoButton;
	public UIIcon guildExpBarBubble;
	public UIIcon guildExpBarBubbleBlockBG;
	public UIIcon guildInfoBubble;
	public UIIcon guildInfoBubbleBlockBG;
	public TextMeshEx guildInfoBubbleLabel;
	public TextMeshEx guildExpBarBubbleLabel;

	/// <summary>
	/// Member picked through showActionBubble, or null after hideActionBubble;
	/// showDetailInfoBubble, onAddFriend, promoteAnim and kickAnim dereference it, so they expect
	/// showActionBubble to have run first.
	/// </summary>
	private GuildMemberInfoObject activated;
	/// <summary>
	/// Set once in initialize to the list object socialHub.myFriendList holds at that moment;
	/// addFriendAnim searches it to reject members who are already friends.
	/// </summary>
	private List<FriendInfoObject> friendList;

	private float refreshTimer = 0;

	[Header("---- Resources ------------------------------------")]
	public Sprite tabSelectSprite;
	public Sprite tabNotSelectSprite;
	/// <summary>
	/// Index of the selected bookmark tab, 0 to 2, which setbookMarkShow casts to
	/// GuildMemberDisplay.Type for the member list.
	/// </summary>
	private int showTapType = 0;
	/// <summary>
	/// Both arrays hold three entries and are indexed by the tab number that initialize also stores
	/// in each button's id.
	/// </summary>
	public UILabel[] bookmarkLabel = new UILabel[3];
	public UIButton[] bookmarkButton = new UIButton[3];
	
	/// <summary>
	/// Must run before the first show, because updateInfo and every handler use the references
	/// fetched here; it ends hidden, so the dialog appears only through open or show.
	/// </summary>
	public override void initialize()
	{
		dbManager = DatabaseManager.getRuntime();
        guildSceneManager = GuildSceneManager.getRuntime();
		// The parent's GuildDialogs supplies the exit, back and leaveGuild dialogs that the
		// handlers below turn on.
		guildDialogs = transform.parent.GetComponent<GuildDialogs>();
        cameraCtrl = CameraControl.getRuntime();

		guildMemberScrollAdder.initializingAdder(this);

		// title
		transform.Find("Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "guildHall", "title"));

		refreshBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "friendList", "refresh"));

		transform.Find("TribeBlog/Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "guildHall", "bulletin"));

		leaveGuildBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "guildHall", "quit"));
		promoteBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "guildHall", "promote"));
		kickBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "guildHall", "kick"));
		addFriendBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "friendList", "addFriend"));
		detailInfoBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "guildHall", "detailInfo"));

		// add friend and detail info readable for members
		guildListActionForMember.transform.Find("DetailInfo/Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "guildHall", "detailInfo"));
		guildListActionForMember.transform.Find("AddFriend/Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "friendList", "addFriend"));
		// bookmark label
		bookmarkLabel[0].GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "guildHall", "tagTitle01"));
		bookmarkLabel[1].GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "guildHall", "tagTitle02"));
		bookmarkLabel[2].GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "guildHall", "tagTitle03"));

		detailGuildExpTitle.setText(dbManager.localeString("dialogs", "guildHall", "detailTotalGuildExpTitle"));
		detailGuildSkillExpTitle.setText(dbManager.localeString("dialogs", "guildHall", "detailTotalGuildSkillExpTitle"));
		// The reset time is formatted into the text once, so this bubble keeps the value read at
		// initialization.
		guildInfoBubbleLabel.setText(string.Format(dbManager.localeString("dialogs", "guildHall", "guildInfo"), UILabel.getLocalTimeZone(DatabaseManager.nextWeeklyResetTime, true)));
		guildExpBarBubbleLabel.setText(dbManager.localeString("dialogs", "guildHall", "guildExpInfo"));
		// Starts empty; updateInfo sets the real fill on each show.
		guildExpBar.initialize(0f);

		bulletinTitle.setText(dbManager.localeString("dialogs", "guildHall", "bulletin"));
		privateBulletinTitle.setText(dbManager.localeString("dialogs", "guildHall", "privateBulletin"));
		publicBulletinTitle.setText(dbManager.localeString("dialogs", "guildHall", "publicBulletin"));

		// This copies the reference, so if socialHub later assigns a new list to myFriendList,
		// this field keeps pointing at the old one.
		friendList = dbManager.socialHub.myFriendList;

		UIEventListener e;
		
		// background block
		e = GetComponent<UIEventListener>();
		// Touches landing on the dialog's own background go to the shared blocking handler rather
		// than to any other handler.
		e.OnTouchStartDelegateList += UIEventListener.blockTouchStartEvent;
		e.OnPressEndDelegateList += UIEventListener.blockTouchStartEvent;
		
		// button cancel
		e = transform.Find("ButtonCancel").GetComponent<UIEventListener>();
		// Most buttons here register the same handler for both tap and press-end, so either event
		// triggers the action.
		e.OnTapDelegateList += guildDialogs.exit.turnOn;
		e.OnPressEndDelegateList += guildDialogs.exit.turnOn;
        
		// button back
		e = transform.Find("ButtonBack").GetComponent<UIEventListener>();
		e.OnTapDelegateList += guildDialogs.back.turnOn;
		e.OnPressEndDelegateList += guildDialogs.back.turnOn;

		e = refreshBtn.GetComponent<UIEventListener>();
		e.OnTapDelegateList += onRefresh;
		e.OnPressEndDelegateList += onRefresh;

		e = editBulletinBtn.GetComponent<UIEventListener>();
		e.OnTapDelegateList += showBulletinEditDialog;
		e.OnPressEndDelegateList += showBulletinEditDialog;

		e = guildListAction.GetComponent<UIEventListener>();
		e.OnTouchStartDelegateList += UIEventListener.blockTouchStartEvent;

		e = guildListActionForMember.GetComponent<UIEventListener>();
		e.OnTouchStartDelegateList += UIEventListener.blockTouchStartEvent;

		e = transform.Find("ScrollField").GetComponent<UIEventListener>();
		// Touching the scroll area or either action bubble's block background closes the open
		// action bubble.
		e.OnTouchStartDelegateList += hideActionBubble;

		e = guildListActionsBlockBG.GetComponent<UIEventListener>();
		e.OnTouchStartDelegateList += hideActionBubble;

		e = guildListActionBlockBGForMember.GetComponent<UIEventListener>();
		e.OnTouchStartDelegateList += hideActionBubble;

		e = leaveGuildBtn.GetComponent<UIEventListener>();
		e.OnTapDelegateList += onLeave;
		e.OnPressEndDelegateList += onLeave;

		e = promoteBtn.GetComponent<UIEventListener>();
		e.OnTapDelegateList += onPromote;
		e.OnPressEndDelegateList += onPromote;

		e = kickBtn.GetComponent<UIEventListener>();
		e.OnTapDelegateList += onKick;
		e.OnPressEndDelegateList += onKick;
		
		e = addFriendBtn.GetComponent<UIEventListener>();
		e.OnTapDelegateList += onAddFriend;
		e.OnPressEndDelegateList += onAddFriend;

		e = addFriednForMemberBtn.GetComponent<UIEventListener>();
		e.OnTapDelegateList += onAddFriend;
		e.OnPressEndDelegateList += onAddFriend;

		e = detailInfoBtn.GetComponent<UIEventListener>();
		e.OnTapDelegateList += showDetailInfoBubble;
		e.OnPressEndDelegateList += showDetailInfoBubble;

		e = detailInfoForMemberBtn.GetComponent<UIEventListener>();
		e.OnTapDelegateList += showDetailInfoBubble;
		e.OnPressEndDelegateList += showDetailInfoBubble;
		
		e = detailInfoBubble.GetComponent<UIEventListener>();
		e.OnTouchStartDelegateList += UIEventListener.blockTouchStartEvent;
		e.OnPressEndDelegateList += UIEventListener.blockTouchStartEvent;

		e = bookmarkButton[0].GetComponent<UIEventListener>();
		e.OnTapDelegateList += setbookMark;
		e.OnPressEndDelegateList += setbookMark;
		// Ids 0, 1 and 2 match the array index; setbookMark reads the id to know which tab was
		// touched.
		bookmarkButton[0].id = 0;

		e = bookmarkButton[1].GetComponent<UIEventListener>();
		e.OnTapDelegateList += setbookMark;
		e.OnPressEndDelegateList += setbookMark;
		bookmarkButton[1].id = 1;

		e = bookmarkButton[2].GetComponent<UIEventListener>();
		e.OnTapDelegateList += setbookMark;
		e.OnPressEndDelegateList += setbookMark;
		bookmarkButton[2].id = 2;

		e = detailInfoCloseBtn.GetComponent<UIEventListener>();
		e.OnTapDelegateList += hideDetailInfoBubble;
		e.OnPressEndDelegateList += hideDetailInfoBubble;
		
		e = detialInfoBackGroundCloseBtn.GetComponent<UIEventListener>();
		e.OnTapDelegateList += hideDetailInfoBubble;
		e.OnPressEndDelegateList += hideDetailInfoBubble;

		e = expBarInfoButton.GetComponent<UIEventListener>();
		e.OnTapDelegateList += showGuildExpBarBubble;
		e.OnPressEndDelegateList += showGuildExpBarBubble;

		e = guildExpBarBubbleBlockBG.GetComponent<UIEventListener>();
		e.OnTapDelegateList += hideGuildExpBarBubble;
		e.OnPressEndDelegateList += hideGuildExpBarBubble;

		e = guildInfoButton.GetComponent<UIEventListener>();
		e.OnTapDelegateList += showGuildInfoBubble;
		e.OnPressEndDelegateList += showGuildInfoBubble;

		e = guildInfoBubbleBlockBG.GetComponent<UIEventListener>();
		e.OnTapDelegateList += hideGuildInfoBubble;
		e.OnPressEndDelegateList += hideGuildInfoBubble;

		e = closeBulletin.GetComponent<UIEventListener>();
		e.OnTapDelegateList += hideBulletinEditDialog;
		e.OnPressEndDelegateList += hideBulletinEditDialog;

		e = bulletinCancel.GetComponent<UIEventListener>();
		e.OnTapDelegateList += hideBulletinEditDialog;
		e.OnPressEndDelegateList += hideBulletinEditDialog;

		e = bulletinConfirm.GetComponent<UIEventListener>();
		e.OnTapDelegateList += onEditFinished;
		e.OnPressEndDelegateList += onEditFinished;

		e = innerBulletinBtn.GetComponent<UIEventListener>();
		e.OnTapDelegateList += onEditInner;
		e.OnPressEndDelegateList += onEditInner;

		e = outerBulletinBtn.GetComponent<UIEventListener>();
		e.OnTapDelegateList += onEditOuter;
		e.OnPressEndDelegateList += onEditOuter;

		// Applies the starting tab so sprites, label colors and the member filter agree before the
		// first show.
		setbookMarkShow(showTapType);

		hide();
	}
	
	/// <summary>
	/// show() redraws from current data; an animated open also adds a fresh BouncyEffect component
	/// and plays a sound.
	/// </summary>
	public void open(bool animated)
	{
		show();
		
		if (animated) {
			gameObject.AddComponent<BouncyEffect>().begin();
			
			SFXspeaker.play(gameObject, "SE_Fuse", 0.5f);
		}
	}
	
	private void Update()
	{
		// Nothing counts down while hidden, so the refresh cooldown pauses until the dialog is
		// shown again.
		if (isHiding()) {
			return;
		}

		// Example: after a tap the timer is 10; subtracting each frame's deltaTime brings it to
		// zero or below after about ten seconds at any frame rate.
		if (refreshTimer > 0) {
			refreshTimer -= Time.deltaTime;
		}
		else if (dbManager.guildSummary.id > 0) {
			refreshBtn.enabled = true;
			refreshBtn.transform.Find("Label").GetComponent<UILabel>().color = new Color(1, 1, 1, 1);
		}
	}

	/// <summary>
	/// Needs guildDetail to be non-null; onLeave sets it to null, so this must not run after
	/// leaving.
	/// </summary>
	private void updateInfo()
	{
		var guildSummary = dbManager.guildSummary;
		var guildDetail = dbManager.guildDetail;

        int currentTotalXp = 0;

        // The XP label shows the sum of every member's rank field; ranks 5, 3 and 2 give 10.
        foreach (var member in guildDetail.members){
            currentTotalXp += member.rank;
        }

        guildNameLabel.setText(guildSummary.name);
		guildLevelLabel.text = guildSummary.level.ToString();
		// The Population skill level in guildSummary.skillInfo picks a row of the settings table,
		// and that row's effect is the capacity; 12 members with an effect of 20 shows "12/20".
		guildPopulationLabel.text = dbManager.guildDetail.members.Count.ToString() + "/" + dbManager.guildSettings.skillInfo[(int)GuildSkillList.Population][guildSummary.skillInfo[(int)GuildSkillList.Population]].effect.ToString();
		guildXpLabel.text = currentTotalXp.ToString();
		guildBulletboard.setText(guildDetail.bulletin);
        guildMemberScrollAdder.updateInfo();

		int upper;
		int expVal;
		// A negative guildExpLimit entry for the current level makes the bar use the previous
		// level's limit and show as full: level limit -1 with a prior limit of 5000 gives
		// "5000/5000" and fill 1. Otherwise exp 1200 against a limit of 3000 gives "1200/3000" and
		// fill 0.4.
		upper = dbManager.guildExpLimit[guildSummary.level] < 0 ? dbManager.guildExpLimit[guildSummary.level - 1] : dbManager.guildExpLimit[guildSummary.level];
		expVal = dbManager.guildExpLimit[guildSummary.level] < 0 ? upper : guildSummary.exp;
		guildExpBarLabel.text = expVal.ToString() + "/" + upper.ToString();
		guildExpBar.setHPimmed((float)expVal / (float)upper);
		
		// Only idType 1 gets the edit-bulletin button; the same value selects the full action
		// bubble in showActionBubble.
		if(guildDetail.idType == 1){
			editBulletinBtn.show();
		}else{
			editBulletinBtn.hide();
		}
	}
	
	public void close()
	{
		hide();
	}

	public override void show()
	{
		// Labels are filled before base.show so the dialog never appears with stale values.
		updateInfo();

        base.show();

		guildExpBar.show();

		detailInfoBubble.hide();
		guildExpBarBubble.hide();
		guildInfoBubble.hide();
		refreshBtn.show();
		// if don't have clan disable refresh and quit clan buttons
		if (dbManager.guildSummary.id < 0){
			leaveGuildBtn.enabled = false;
			refreshBtn.enabled = false;
        }
	}
	
	public override void hide()
	{
		// Closes every sub-panel and, through hideActionBubble, clears activated, so a later show
		// starts with no member chosen.
		hideActionBubble();
		editBulletinBtn.hide();
		detailInfoBubble.hide();
		guildExpBarBubble.hide();
		guildInfoBubble.hide();
		guildListActionForMember.hide();
		guildExpBar.hide();
		refreshBtn.hide();
		bulletinEditDialog.hide();
		
		base.hide();
	}

	/// <summary>
	/// Disables and greys the button for refreshDelay seconds; Update undoes both once refreshTimer
	/// runs out.
	/// </summary>
	public void onRefresh(GameObject go)
	{
		refreshTimer = refreshDelay;

		refreshBtn.enabled = false;
		refreshBtn.transform.Find("Label").GetComponent<UILabel>().color = new Color(.5f, .5f, .5f, 1f);

		// Starting by name lets StopCoroutine cancel a refresh already running, so only one
		// refreshAnim is active at a time.
		StopCoroutine("refreshAnim");
		StartCoroutine("refreshAnim");
	}

	/// <summary>
	/// Shows the connecting splash while fetchGuildStatus runs, then redraws only if the dialog is
	/// still visible; a hidden dialog redraws on its next show anyway.
	/// </summary>
	IEnumerator refreshAnim()
	{
		SystemDialog.showConnectingSplash(.1f);

		yield return StartCoroutine(guildSceneManager.fetchGuildStatus(true));

		SystemDialog.hideConnectingSplash();

		if (!isHiding()) {
			updateInfo();
		}
	}
	
	/// <summary>
	/// Three cases: the player's own row opens the detail bubble straight away; idType 1 gets
	/// detail, promote, add-friend and kick; anyone else gets the member bubble. Both bubbles are
	/// placed at the same fixed offset from pos.
	/// </summary>
	public void showActionBubble(GuildMemberInfoObject target, Vector3 pos)
	{
		activated = target;

		int currentTypeIs = dbManager.guildDetail.idType;

		if (target.memberId == dbManager.userInfo.memberId){
			showDetailInfoBubble();
		} else if ( currentTypeIs == 1 ){
			detailInfoBtn.show();
			promoteBtn.show();
			addFriendBtn.show();
			kickBtn.show();
			guildListAction.show();
			guildListAction.transform.position = pos + new Vector3(-.4f, 0, -.5f);
		}else{
            guildListActionForMember.show();
            guildListActionForMember.transform.position = pos + new Vector3(-.4f, 0, -.5f);
        }
    }

	/// <summary>
	/// The default null lets this act as a touch listener and also be called directly.
	/// </summary>
	public void hideActionBubble(GameObject go = null)
	{
		activated = null;
		guildListAction.hide();
        guildListActionForMember.hide();
        promoteBtn.hide();
		kickBtn.hide();
		addFriendBtn.hide();
        detailInfoBtn.hide();
	}
	
	/// <summary>
	/// activated is read before hideActionBubble sets it to null, so this order must stay.
	/// </summary>
	public void showDetailInfoBubble(GameObject go = null)
	{
		detailInfoBubble.show();

		detailInfoName.setText(activated.name);
		detailGuildExpLabel.setText(activated.battleExpDevoteTotal.ToString());
		detailGuildSkillExpLabel.setText(activated.skillExpDevoteTotal.ToString());

		hideActionBubble();
	}
	
	public void hideDetailInfoBubble(GameObject go)
	{
		detailInfoBubble.hide();
	}

	public void showGuildExpBarBubble(GameObject go)
	{
		guildExpBarBubble.show();
	}

	public void hideGuildExpBarBubble(GameObject go)
	{
		guildExpBarBubble.hide();
	}

	public void showGuildInfoBubble(GameObject go)
	{
		guildInfoBubble.show();
	}

	public void hideGuildInfoBubble(GameObject go)
	{
		guildInfoBubble.hide();
	}


	/// <summary>
	/// Copies both stored bulletins into the editor, so confirming without edits sends them back
	/// unchanged.
	/// </summary>
	public void showBulletinEditDialog(GameObject go)
	{
        cameraCtrl.showFilter( -7.1f );

        innerBulletinContent.setText(dbManager.guildDetail.bulletin);
		outerBulletinContent.setText(dbManager.guildDetail.outerBulletin);
        bulletinEditDialog.show();
	}

	public void hideBulletinEditDialog(GameObject go)
	{
        cameraCtrl.hideFilter();

		bulletinEditDialog.hide();
    }

	public void onEditInner(GameObject go)
	{
		StartCoroutine( editAnim("inner") );
	}

	public void onEditOuter(GameObject go)
	{
		StartCoroutine(editAnim("outer"));
	}

	/// <summary>
	/// The input dialog is prefilled with the stored bulletin, not the editor field, and limited to
	/// 80 characters; the result goes only into the editor field, and nothing is saved until
	/// onEditFinished. newStr starts empty, so the field shows whatever the callback last set.
	/// </summary>
	IEnumerator editAnim(string type)
	{
		var data = dbManager.guildDetail;
		string newStr = string.Empty;

		if (type == "inner") {
			yield return StartCoroutine(
				SystemDialog.inputDialog(dbManager.localeString("dialogs", "guildHall", "newBulletin"),
				data.bulletin, TouchScreenKeyboardType.Default, 80,
				(string x) => { newStr = x; }));

			innerBulletinContent.setText(newStr);
		}
		if (type == "outer") {
			yield return StartCoroutine(
				SystemDialog.inputDialog(dbManager.localeString("dialogs", "guildHall", "newBulletin"),
				data.outerBulletin, TouchScreenKeyboardType.Default, 80,
				(string x) => { newStr = x; }));

			outerBulletinContent.setText(newStr);
		}
	}

	/// <summary>
	/// Starts the server update with both editor texts, closes the editor, then writes the same
	/// texts into guildDetail and redraws without waiting for the server.
	/// </summary>
	void onEditFinished(GameObject go)
	{
		StartCoroutine(DBCupBulletinExt.updateGuildBulletin(dbManager, innerBulletinContent.text, outerBulletinContent.text));
		hideBulletinEditDialog(go);

		dbManager.guildDetail.bulletin = innerBulletinContent.text;
		dbManager.guildDetail.outerBulletin = outerBulletinContent.text;
		updateInfo();
	}

	public void onLeave(GameObject go)
	{
		StartCoroutine(leaveAnim());
	}

	/// <summary>
	/// Leaving is refused while the altar is being accounted, the window between endTime and
	/// endTime plus accountTime; with endTime 1000 and accountTime 300, now 1100 is refused and now
	/// 1300 may go on.
	/// </summary>
	IEnumerator leaveAnim()
	{
		// if student have devoted in clans altar, could not applying quit
		var endTime = dbManager.guildStaticAltarDevoteInfo.endTime;
		var now = DatabaseManager.now;
		if(now > endTime && now < endTime + dbManager.guildStaticAltarDevoteInfo.accountTime){
			StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "altarDevote", "onAccounting"), string.Empty));
			yield break;
		}

		int ok = -1;
		yield return StartCoroutine(
			SystemDialog.yesNoDialog(dbManager.localeString("dialogs", "guildHall", "quitConfirm"),
			(int x) => { ok = x; }));
		
		// 1 is the yes answer; the initial -1 and any other value leave everything unchanged.
		if (ok == 1) {
			StartCoroutine(DBCquitClansManExt.quitGuild(dbManager));
			dbManager.chatRoom.quitGuild();

			guildDialogs.leaveGuild.turnOn();

			// Local guild state is reset after the server, chat and dialog steps are started;
			// guildDetail becomes null, so nothing here may call updateInfo afterwards.
			dbManager.guildSummary = new GuildSummaryInfoObject();
			dbManager.guildDetail = null;
			dbManager.prvGuildName = string.Empty;
			dbManager.updateMemberData();
		}
	}

	/// <summary>
	/// Applies the same altar accounting window as leaving, but checks it before the confirmation
	/// opens.
	/// </summary>
	public void onPromote(GameObject go)
	{
		// while the clan altar is being accounted, could not promote
		var endTime = dbManager.guildStaticAltarDevoteInfo.endTime;
		var now = DatabaseManager.now;
		if (now > endTime && now < endTime + dbManager.guildStaticAltarDevoteInfo.accountTime) {
			StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "altarDevote", "onAccounting"), string.Empty));
			return;
		}

		StartCoroutine(promoteAnim());
	}

	IEnumerator promoteAnim()
	{
		int ok = -1;
		yield return StartCoroutine(
			SystemDialog.yesNoDialog(string.Format(dbManager.localeString("dialogs", "guildHall", "promoteConfirm"), activated.name),
			(int x) => { ok = x; }));
		
		// After yes, roles are swapped locally: the current player's entry gets type 2 and the
		// chosen member type 1, and the dialog exits instead of redrawing.
		if (ok == 1) {
			StartCoroutine(DBCupChairManExt.promoteGuildMember(dbManager, activated.memberId));
            var memberList = dbManager.guildDetail.members;
            memberList.Find(x => x.memberId == dbManager.userInfo.memberId).type = 2;
            activated.type = 1;
			guildDialogs.exit.turnOn();
		}
	}

	/// <summary>
	/// Same altar accounting check as promoting before the kick confirmation opens.
	/// </summary>
	public void onKick(GameObject go)
	{
		// while the clan altar is being accounted, could not kick
		var endTime = dbManager.guildStaticAltarDevoteInfo.endTime;
		var now = DatabaseManager.now;
		if (now > endTime && now < endTime + dbManager.guildStaticAltarDevoteInfo.accountTime) {
			StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "altarDevote", "onAccounting"), string.Empty));
			return;
		}

		StartCoroutine(kickAnim());
	}

	IEnumerator kickAnim()
	{
		int ok = -1;
		yield return StartCoroutine(
			SystemDialog.yesNoDialog(string.Format(dbManager.localeString("dialogs", "guildHall", "kickConfirm"), activated.name),
			(int x) => { ok = x; }));
		
		// Removes the chosen member's object from the local list by reference, then closes the
		// bubble and redraws the counts.
		if (ok == 1) {
			StartCoroutine(DBCdelClansManExt.kickGuildMember(dbManager, activated.memberId));
			dbManager.guildDetail.members.Remove(activated);
			hideActionBubble();
			updateInfo();
		}
	}

	public void onAddFriend(GameObject go)
	{
		// Comparing showId stops the player from sending a request to themself.
		if (activated.showId == dbManager.userInfo.showId) {
			StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "friendList", "recommand", "addSelfMessage"), dbManager.localeString("dialogs", "confirm")));
			return;
		}
		StartCoroutine(addFriendAnim());
	}

	/// <summary>
	/// Checks the friend limit first, then whether the member is already in friendList; only then
	/// is the request started, and the confirmation appears without waiting for its result.
	/// </summary>
	IEnumerator addFriendAnim()
	{
		// friend limit check
		if (dbManager.socialHub.gameFriendsNum >= dbManager.socialHub.gameFriendsUpperLimit) {
			yield return StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "mail", "gotFriendLimit"), string.Empty));
			yield break;
		}

		// if you are the friend already, can't request
		if (friendList.Find(x => x.showId == activated.showId) != null) {
			yield return StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "friendList", "isFriend"), string.Empty));
			yield break;
		}

		StartCoroutine(DBCaddFriendExt.addFriend(dbManager, activated.showId));

		yield return StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "friendList", "friendInvitationSend"), string.Empty));
	}

	/// <summary>
	/// The selected tab uses tabSelectSprite for every state and a highlight color; the others use
	/// tabNotSelectSprite normally but the select sprite when pressed or disabled, with grey text.
	/// </summary>
	private void setbookMarkShow(int bookMarkType)
	{
		showTapType = bookMarkType;
		for (int i = 0; i < bookmarkButton.Length; i++) {
			if (i == showTapType) {
				bookmarkButton[i].normal = bookmarkButton[i].pressed = bookmarkButton[i].disabled = tabSelectSprite;
				bookmarkButton[i].GetComponent<SpriteRenderer>().sprite = tabSelectSprite;
				bookmarkLabel[i].color = new Color(0.51f, 0.992f, 0.725f);
			} else {
				bookmarkButton[i].normal = tabNotSelectSprite;
				bookmarkButton[i].pressed = bookmarkButton[i].disabled = tabSelectSprite;
				bookmarkButton[i].GetComponent<SpriteRenderer>().sprite = tabNotSelectSprite;
				bookmarkLabel[i].color = new Color(0.514f, 0.514f, 0.514f);
			}
		}
		// The tab index becomes the member display type, and the list is rebuilt at once.
		guildMemberScrollAdder.setDisplayShowType((GuildMemberDisplay.Type)bookMarkType);
		guildMemberScrollAdder.updateInfo();
	}

	/// <summary>
	/// Reads the id assigned in initialize; tapping the tab already selected does nothing, so the
	/// list is not rebuilt needlessly.
	/// </summary>
	public void setbookMark(GameObject go)
	{
		UIButton uibutton = go.GetComponent<UIButton>();
		if (uibutton.id != showTapType) {
			setbookMarkShow(uibutton.id);
		}
	}
}
