/*
 * Runs the add-friend page. It shows the user's own ID, takes a numeric friend ID through an input
 * dialog and starts a server search for it, and opens the Facebook invite. The results are drawn
 * by FriendRecommandScrollAdder; tapping a row calls onAction, which stores the friend and opens
 * the add-friend dialog.
 */
using UnityEngine;
using System.Collections;

public class FriendRecommandPage : UIIcon {
	DatabaseManager dbManager;
	MenuDialogs menuDialogs;
	string searchText;
	TextMeshEx searchLabel;
	UIButton fbInviteButton;

	public FriendInfoObject target = null;

	public void initialize() {
		dbManager = DatabaseManager.getRuntime();
		menuDialogs = transform.parent.GetComponent<FriendDialog>().menuDialogs;
		// The parent must carry FriendDialog for menuDialogs; the lookups here expect this exact
		// child path.
		searchLabel = transform.Find("ScrollField/Content/FriendSearch_BG/Text").GetComponent<TextMeshEx>();
		transform.Find("ScrollField/Content/FriendSearch_BG/UserIDlabel").GetComponent<TextMeshEx>().setText("ID: " + dbManager.userInfo.showId.ToString());
		transform.Find("ScrollField").GetComponent<FriendRecommandScrollAdder>().initializingAdder();

		fbInviteButton = transform.Find("FBinviteButton").GetComponent<UIButton>();
		fbInviteButton.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "friendList", "invite"));

		UIEventListener eventListener = transform.Find("ScrollField/Content/FriendSearch_BG").GetComponent<UIEventListener>();
		eventListener.OnTapDelegateList += onInput;
		eventListener.OnPressEndDelegateList += onInput;
		eventListener = fbInviteButton.GetComponent<UIEventListener>();
		eventListener.OnTapDelegateList += onFBinviteBtnPressed;
		eventListener.OnPressEndDelegateList += onFBinviteBtnPressed;

		hide();
	}
	
	void setSearchLabel() {
		int number;
		// The entered text is shown only if it is non-empty and parses as an int. For example, ""
		// or "12a" shows the grey placeholder, and "123" shows "123".
		bool isNumber = !string.IsNullOrEmpty(searchText);
		if (isNumber) {
			isNumber = int.TryParse(searchText, out number);
		}
		searchLabel.setText(
			isNumber ? searchText : "<color=#808080ff>" + dbManager.localeString("dialogs", "friendList", "recommand", "inputFriendID") + "</color>"
			);
	}

	public override void show() {
		// Each time the page opens, the search is cleared and the label goes back to the
		// placeholder.
		searchText = string.Empty;
		setSearchLabel();
		base.show();
	}

	public void onInput(GameObject go) {
		StartCoroutine(inputAnim());
	}

	public void onFBinviteBtnPressed(GameObject go) {
		GFManager.Instance.openFBInvite();
	}
	
	public void onAction(FriendInfoObject target) {
		this.target = target;
		menuDialogs.addFriend.turnOn();
	}
	
	IEnumerator inputAnim() {
		yield return StartCoroutine(SystemDialog.inputDialog(dbManager.localeString("dialogs", "friendList", "recommand", "inputFriendID"), string.Empty, TouchScreenKeyboardType.NumberPad, 8, (string r) => {searchText = r;}));
		// An empty entry, or text equal to what the label already shows, ends here so the same ID
		// is not searched twice.
		if (searchLabel.text == searchText || string.IsNullOrEmpty(searchText)) {
			yield break;
		}
		// The search coroutine is started without waiting, so the label changes before any results
		// arrive.
		StartCoroutine(dbManager.searchFriend(System.Convert.ToInt32(searchText)));
		setSearchLabel();
	}
}
