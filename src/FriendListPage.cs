/*
 * Runs the friend list page. It fills the scroll list, builds the set of friends who can get a
 * clover, and enables or disables the send-all and Facebook-link buttons. Tapping a friend row
 * calls onAction, which moves an action bubble next to that row; the bubble's practice and delete
 * buttons then open dialogs from MenuDialogs. Sending clovers and linking Facebook each show a
 * connecting splash and run through coroutines or a GFManager event. initialize must run before
 * show, updateInfo or any button handler, because it caches every component those methods use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FriendListPage : UIIcon {
	DatabaseManager dbManager;
	MenuDialogs menuDialogs;

	UIIcon actionBubble;
	FriendListScrollAdder listScrollAdder;
	UIButton sendCloverButton;
	UIButton linkFBButton;

	/// <summary>
	/// Set by onAction to the friend whose row opened the action bubble. Hiding the bubble does not
	/// clear it.
	/// </summary>
	public FriendInfoObject target = null;
	/// <summary>
	/// Holds the showId values of friends who are due a clover. getSendCloverList rebuilds it on
	/// every updateInfo, and sendClover sends it as one array.
	/// </summary>
	List<long> sendCloverList = new List<long>();

	public void initialize(){
		dbManager = DatabaseManager.getRuntime();
		// The page must be a direct child of an object with a FriendDialog component; its
		// menuDialogs supply the practice and delete-friend dialogs.
		menuDialogs = transform.parent.GetComponent<FriendDialog>().menuDialogs;
		actionBubble = transform.Find("FriendListActions").GetComponent<UIIcon>();
		listScrollAdder = transform.Find("ScrollField").GetComponent<FriendListScrollAdder>();
		// Passing this page and a null PvP dialog makes the list's rows call back into this page's
		// onAction.
		listScrollAdder.initializingAdder(this,null);

		// Initialize action bubble
		// Practice
		Transform practice = actionBubble.transform.Find("Practice");
		practice.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "friendList", "practice"));

		// Delete friend
		Transform delFriend = actionBubble.transform.Find("DeleteFriend");
		delFriend.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "friendList", "deleteFriend"));

		// Send clover button
		sendCloverButton = transform.Find("CloverButton").GetComponent<UIButton>();
		sendCloverButton.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "friendList", "sendAll"));

		// Link facebook button
		linkFBButton = transform.Find("FBlinkButton").GetComponent<UIButton>();
		linkFBButton.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "friendList", "linkFB"));

		// Attach events
		// Action bubble
		UIEventListener eventListener = practice.GetComponent<UIEventListener>();
		eventListener.OnTapDelegateList += onPracticeBtnPressed;
		eventListener.OnPressEndDelegateList += onPracticeBtnPressed;
		eventListener = delFriend.GetComponent<UIEventListener>();
		eventListener.OnTapDelegateList += onDelFriendBtnPressed;
		eventListener.OnPressEndDelegateList += onDelFriendBtnPressed;
		eventListener = actionBubble.GetComponent<UIEventListener>();
		eventListener.OnTouchStartDelegateList += UIEventListener.blockTouchStartEvent;

		// List
		eventListener = transform.Find("ScrollField").GetComponent<UIEventListener>();
		// Any touch start in the list hides the bubble, so it closes when the user scrolls or
		// touches another row.
		eventListener.OnTouchStartDelegateList += hideActionBubble;

		// Send clover button
		eventListener = sendCloverButton.GetComponent<UIEventListener>();
		eventListener.OnTapDelegateList += onSendCloverBtnPressed;
		eventListener.OnPressEndDelegateList += onSendCloverBtnPressed;

		// Link facebook button
		eventListener = linkFBButton.GetComponent<UIEventListener>();
		eventListener.OnTapDelegateList += onLinkFBBtnPressed;
		eventListener.OnPressEndDelegateList += onLinkFBBtnPressed;

		// The page starts hidden, and hide also closes the bubble.
		hide();
	}

	public void updateInfo(bool resetPosition = true) {
		if (resetPosition) {
			// Passing false keeps the current scroll offset and only refreshes the rows.
			listScrollAdder.resetScrollPosition();
		}
		listScrollAdder.updateInfo();
		// The clover list is rebuilt on every refresh, and it sets the send button's state.
		getSendCloverList();
		// The link button stays enabled only while the stored image URL is exactly "-1"; any other
		// value disables it.
		if (dbManager.userInfo.fbImageURL == "-1") {
			linkFBButton.enabled = true;
		}
		else {
			linkFBButton.enabled = false;
		}
	}

	public void onAction(FriendDisplay active, FriendInfoObject target) {
		this.target = target;
		// Show action bubble
		actionBubble.transform.position = active.transform.position + new Vector3(1.7f, -0.06f, -0.1f);
		actionBubble.show();
	}

	public void onPracticeBtnPressed(GameObject go) {
		// Until the tutorial is finished the tap does nothing, and the bubble stays open.
		if (dbManager.missionCenter.isTutorialFinished()) {
			actionBubble.hide();
			menuDialogs.practice.turnOn();
		}
	}

	public void onDelFriendBtnPressed(GameObject go) {
		if (dbManager.missionCenter.isTutorialFinished()) {
			actionBubble.hide();
			menuDialogs.delFriend.turnOn();
		}
	}

	public void onSendCloverBtnPressed(GameObject go) {
		StartCoroutine(sendClover());
	}

	IEnumerator sendClover() {
		// The splash covers the network call; it is hidden before the mission update and the
		// confirm dialog.
		SystemDialog.showConnectingSplash(0.1f);
		yield return StartCoroutine(dbManager.giveClover(sendCloverList.ToArray()));
		dbManager.mailbox.justSentSomething = true;
		SystemDialog.hideConnectingSplash();
		// Mission progress increases by the number of friends sent to in this batch.
		dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.dailyOrderSendClover, sendCloverList.Count);
		yield return StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "mail", "cloverSended"),""));
		// Send times are updated only after the player closes the confirm dialog. The button is
		// disabled until the next updateInfo rebuilds the list.
		dbManager.socialHub.updateSendCloverTime(sendCloverList.ToArray());
		sendCloverButton.enabled = false;
	}

	void getSendCloverList() {
		// The cutoff is one day before the daily reset time. A friend whose last send is earlier
		// than that cutoff is added, and one whose last send is at or after it is skipped.
		long yesterdayTime = dbManager.dailyResetTime - DatabaseManager.millisecondsPerDay;
		sendCloverList.Clear();
		foreach (FriendInfoObject x in dbManager.socialHub.myFriendList) {
			if (x.lastSendCloverTime < yesterdayTime) {
				sendCloverList.Add(x.showId);
			}
		}
		// An empty list disables the send-all button.
		if (sendCloverList.Count > 0) {
			sendCloverButton.enabled = true;
		}
		else {
			sendCloverButton.enabled = false;
		}
	}

	public void onLinkFBBtnPressed(GameObject go) {
		SystemDialog.showConnectingSplash(0.1f);
		// The handler is subscribed before linkFB starts, so a result that is raised at once is
		// still caught.
		GFManager.Instance.linkFBEvent += linkFBFinish;
		GFManager.Instance.linkFB();
	}
	
	public void linkFBFinish(FBInfoObject fbInfo, List<FBInfoObject> fbInfoList) {
		// The handler unsubscribes on the first callback, so later link events do not run it
		// again.
		GFManager.Instance.linkFBEvent -= linkFBFinish;
		// Both the user's info and the friend list must be non-null. Otherwise the splash is
		// hidden and nothing is stored.
		if (fbInfo != null && fbInfoList != null) {
			dbManager.socialHub.setUserFBInfo(fbInfo);
			dbManager.userInfo.fbId = fbInfo.id;
			dbManager.userInfo.fbName = fbInfo.name;
			dbManager.userInfo.fbImageURL = fbInfo.photoURL;
			dbManager.socialHub.setFBFriend(fbInfoList);
			StartCoroutine(sendFBInfo());
		}
		else {
			SystemDialog.hideConnectingSplash();
		}
	}

	IEnumerator sendFBInfo() {
		// The FBInfoObject is rebuilt from the userInfo fields that linkFBFinish just set.
		FBInfoObject userFBInfo = new FBInfoObject(dbManager.userInfo.fbId, dbManager.userInfo.fbName, dbManager.userInfo.fbImageURL);
		yield return StartCoroutine(dbManager.sendFBInfo(userFBInfo, dbManager.socialHub.fbInvitedFriendList));
		dbManager.socialHub.cleanFBInfo();
		// The local Facebook data is cleared before the friend list is read again from the server;
		// the splash stays up until the list has loaded.
		yield return StartCoroutine(dbManager.readFriendList());
		linkFBButton.enabled = false;
		SystemDialog.hideConnectingSplash();
	}

	public void hideActionBubble(GameObject go = null) {
		actionBubble.hide();
	}

	public override void show() {
		// Refreshing first means the list and buttons are current before the page becomes visible.
		updateInfo();
		base.show();
	}

	public override void hide() {
		hideActionBubble();
		base.hide();
	}
}
