/*
 * Hosts two tabbed pages, the friend list and recommended players, plus a shared refresh button
 * with a cooldown. initialize finds child objects by name, localises labels, initialises both
 * pages and wires the buttons. open picks the starting tab, and show applies it through
 * updateInfo. Switching tabs tints and disables the active tab's button, shows one page and hides
 * the other. Refresh either reloads the friend list and mission progress or requests
 * recommendations, depending on the tab, and the button stays disabled until Update's timer
 * reaches refreshTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using TMPro;

/// <summary>
/// A dialog listing friends and recommended players.
/// </summary>
public class FriendDialog : UIDialog
{
	private DatabaseManager dbManager;
	public MenuDialogs menuDialogs;
	
	private UIButton friendListBtn;
	private UIButton friendRecommandBtn;
	private UIButton refreshBtn;
	
	/// <summary>
	/// Read by updateInfo on each show; open sets it before calling show so the requested tab
	/// appears.
	/// </summary>
	private FriendPages currentPage = FriendPages.list;
	
	public FriendListPage friendListPage;
	public FriendRecommandPage friendRecommandPage;

	/// <summary>
	/// Counts seconds since the refresh button was disabled. It advances only while
	/// isRefreshFBImage is true and returns to 0 when the button is re-enabled.
	/// </summary>
	private float timer = 0;
	private float refreshTime = 5f;
	private bool isRefreshFBImage = false;
	
	//---------------------------------------------------
	public override void initialize()
	{
		dbManager = DatabaseManager.getRuntime();
		
		// initialize components
		menuDialogs = transform.parent.GetComponent<MenuDialogs>();
		
		friendListBtn = transform.Find("FriendListBtn").GetComponent<UIButton>();
		friendRecommandBtn = transform.Find("RecommandBtn").GetComponent<UIButton>();
		
		refreshBtn = transform.Find("RefreshButton").GetComponent<UIButton>();
		
		transform.Find("Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "mainMenu", "friendList"));
		friendListBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "friendList", "friend"));
		friendRecommandBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "friendList", "recommand"));

		refreshBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "friendList", "refresh"));
		
		// initialize components in pages
		friendListPage = transform.Find("FriendListPage").GetComponent<FriendListPage>();
		friendListPage.initialize();
		
		friendRecommandPage = transform.Find("FriendRecommandPage").GetComponent<FriendRecommandPage>();
		friendRecommandPage.initialize();
		
		UIEventListener eventListener;
		
		eventListener = transform.Find("ButtonCancel").GetComponent<UIEventListener>();
		// Cancel and back hand control to menuDialogs states rather than closing this dialog
		// directly.
		eventListener.OnTapDelegateList += new VoidDelegate(this.menuDialogs.exit.turnOn);
		eventListener.OnPressEndDelegateList += new VoidDelegate(this.menuDialogs.exit.turnOn);
		
		eventListener = transform.Find("ButtonBack").GetComponent<UIEventListener>();
		eventListener.OnTapDelegateList += new VoidDelegate(this.menuDialogs.back.turnOn);
		eventListener.OnPressEndDelegateList += new VoidDelegate(this.menuDialogs.back.turnOn);
		
		eventListener = friendListBtn.GetComponent<UIEventListener>();
		eventListener.OnTapDelegateList += new VoidDelegate(this.showListPage);
		eventListener.OnPressEndDelegateList += new VoidDelegate(this.showListPage);
		
		eventListener = friendRecommandBtn.GetComponent<UIEventListener>();
		eventListener.OnTapDelegateList += new VoidDelegate(this.showRecommandPage);
		eventListener.OnPressEndDelegateList += new VoidDelegate(this.showRecommandPage);

		eventListener = refreshBtn.GetComponent<UIEventListener>();
		eventListener.OnTapDelegateList += new VoidDelegate(this.refreshBtnPressed);
		eventListener.OnPressEndDelegateList += new VoidDelegate(this.refreshBtnPressed);

		hide();
	}
	
	//-------------------------------------------------------------
	public void open(bool animated, FriendPages defaultPage = FriendPages.list)
	{
		currentPage = defaultPage;
		
		show();
		
		if (animated)
		{
			BouncyEffect bouncyEffect = gameObject.AddComponent<BouncyEffect>();
			bouncyEffect.begin(0.4f, 1.5f, 1.5f, 0.05f, -0.10f);
			SFXspeaker.play(gameObject, "SE_Fuse", 0.5f);
		}
	}
	
	private void updateInfo()
	{
		switch(currentPage)
		{
			case FriendPages.list:
				showListPage(this.gameObject);
				break;
			case FriendPages.recommand:
				showRecommandPage(this.gameObject);
				break;
		}
	}
	
	public void showListPage(GameObject go)
	{
		currentPage = FriendPages.list;

		// The active tab's button is disabled so it can't be pressed again, and its label gets the
		// tint from disableLabeledButton.
		disableLabeledButton(friendListBtn);
		enableLabeledButton(friendRecommandBtn);
		refreshBtn.show();

		friendListPage.show();
		friendRecommandPage.hide();

		// Switching tabs also starts the refresh cooldown, so refresh is blocked for refreshTime
		// seconds after each tab change.
		enabledRefreshButton();
	}
	public void showRecommandPage(GameObject go)
	{
		currentPage = FriendPages.recommand;

		enableLabeledButton(friendListBtn);
		disableLabeledButton(friendRecommandBtn);
		refreshBtn.show();

		friendListPage.hide();
		friendRecommandPage.show();

		enabledRefreshButton();
	}

	private void disableLabeledButton(UIButton btn)
	{
		btn.enabled = false;
		btn.transform.Find("Label").GetComponent<TextMesh>().color = new Color(0.56f, 1.0f, 0.71f);
	}
	
	private void enableLabeledButton(UIButton btn)
	{
		btn.enabled = true;
		btn.transform.Find("Label").GetComponent<TextMesh>().color = new Color(1.0f, 1.0f, 1.0f);
	}
	
	public void refreshBtnPressed(GameObject go)
	{
		// Presses during the cooldown are ignored. Because the cooldown starts before the request,
		// repeated presses within 5 seconds start no further requests.
		if (isRefreshFBImage)
			return;

		enabledRefreshButton();

		switch(currentPage)
		{
			case FriendPages.list:
				// Any open action bubble on the list page is hidden before the reload.
				friendListPage.hideActionBubble(null);
				StartCoroutine(refreshFriendListPage());
				break;
			case FriendPages.recommand:
				StartCoroutine(dbManager.readRecommend());
				break;
		}
	}
	
	public void close()
	{
		hide();
	}
	
	//---------------------------------------------------
	public override void show()
	{
		updateInfo();
		base.show();
	}
	public override void hide()
	{
		friendListPage.hide();
		friendRecommandPage.hide();
		
		base.hide();
	}

	private void Update()
	{
		if (isRefreshFBImage)
		{
			timer += Time.deltaTime;
			// With refreshTime at 5, the button is re-enabled on the first frame where at least 5
			// seconds have accumulated.
			if (timer >= refreshTime )
				restRefreshButton();
		}
	}

	private void enabledRefreshButton()
	{
		refreshBtn.enabled = false;
		isRefreshFBImage = true;
	}
	
	/// <summary>
	/// Lets other code end the cooldown early, re-enabling refresh at once.
	/// </summary>
	public void forceResetRefreshButton()
	{
		restRefreshButton();
	}

	private void restRefreshButton()
	{
		timer = 0;
		refreshBtn.enabled = true;
		isRefreshFBImage = false;
	}
	
	private IEnumerator refreshFriendListPage()
	{
		// Mission progress and the page are updated only after the readFriendList coroutine has
		// finished, so both see the newly read list.
		yield return StartCoroutine(dbManager.readFriendList());
		
		dbManager.missionCenter.updateMissionProgress();
		
		friendListPage.updateInfo(true);
	}

	//---------------------
	public enum FriendPages
	{
		list,
		recommand,
	}
}
