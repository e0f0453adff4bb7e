/*
 * Lays out the friend list in a scroll field. Facebook friends come first and game friends second,
 * each group sorted by rank from highest to lowest under its own section label. Row transforms are
 * pooled: new ones are made only when there are more friends than rows, and spare rows are hidden.
 * Labels with no entries are parked at z 50. updateInfo places the labels first and then the rows,
 * because each row's y comes from its label or from the row above it. It then sizes the content to
 * the last row and writes a game-friend count against the limit.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendListScrollAdder : UIScrollFieldAdder {
	DatabaseManager dbManager;
	FriendListPage friendListPage;
	PvPSelectFriendDialog pvpSelectFriendDialog;

	/// <summary>
	/// Rows per line. Row y steps back by this count to find the row above, but x never changes
	/// with the column.
	/// </summary>
	public int itemInRow = 1;
	List<FriendInfoObject> fbFriendsList = new List<FriendInfoObject>();
	List<FriendInfoObject> gameFriendsList = new List<FriendInfoObject>();
	List<Transform> items = new List<Transform>();

	Transform fbFriendsLabel, gameFriendsLabel, friendNumLabel, noFriendInfoLabel;
	TextMeshEx fbFriendsLabelText, gameFriendsLabelText, friendNumLabelText, noFriendInfoLabelText;
	public Transform friendDisplayPrefab;

	int gameFriendsLimit, fbFriendsCnt, gameFriendsCnt;
	/// <summary>
	/// Refers to the same list object as socialHub.myFriendList, so changes to that list's contents
	/// show on the next updateInfo.
	/// </summary>
	List<FriendInfoObject> data;

	/// <summary>
	/// Pass the list page or the PvP dialog; createNewElement uses whichever page is non-null to
	/// set up each row.
	/// </summary>
	public void initializingAdder(FriendListPage friendListPalge, PvPSelectFriendDialog pvpSelectFriendDialog) {
		dbManager = DatabaseManager.getRuntime();
		this.friendListPage = friendListPalge;
		this.pvpSelectFriendDialog = pvpSelectFriendDialog;
		this.data = dbManager.socialHub.myFriendList;
		this.gameFriendsLimit = dbManager.socialHub.gameFriendsUpperLimit;
		fbFriendsLabel = transform.Find("Content/FBFriends");
		gameFriendsLabel = transform.Find("Content/GameFriends");
		friendNumLabel = transform.Find("Content/FriendNumber");
		noFriendInfoLabel = transform.Find("Content/Hint");
		fbFriendsLabelText = fbFriendsLabel.GetComponent<TextMeshEx>();
		gameFriendsLabelText = gameFriendsLabel.GetComponent<TextMeshEx>();
		friendNumLabelText = friendNumLabel.GetComponent<TextMeshEx>();
		noFriendInfoLabelText = noFriendInfoLabel.GetComponent<TextMeshEx>();
		fbFriendsLabelText.setText(dbManager.localeString("dialogs", "friendList", "fbFriend"));
		gameFriendsLabelText.setText(dbManager.localeString("dialogs", "friendList", "gameFriend"));
		base.initializingAdder();
	}

	public override void updateScrollFieldElements() {

	}

	public override void updateInfo() {
		getList();
		if (fbFriendsCnt > 0) {
			fbFriendsLabel.localPosition = new Vector3(0.15f, -0.15f, -0.1f);
			if (gameFriendsCnt > 0) {
				// Integer division runs before the multiply. With 3 Facebook friends and itemInRow
				// 1 the label y is 4 × -0.86 − 0.5 = -3.94, and with itemInRow 2 it is 2 × -0.86 −
				// 0.5 = -2.22.
				gameFriendsLabel.localPosition = new Vector3(0.15f, (fbFriendsCnt+1)/itemInRow * -0.86f - 0.5f, -0.1f);
				friendNumLabel.localPosition = new Vector3(7.5f, (fbFriendsCnt+1)/itemInRow * -0.86f - 0.5f, -0.1f);
			}
			else {
				gameFriendsLabel.localPosition = new Vector3(0, 0, 50);
				friendNumLabel.localPosition = new Vector3(0, 0, 50);
			}
		}
		else {
			fbFriendsLabel.localPosition = new Vector3(0, 0, 50);
			if (gameFriendsCnt > 0) {
				gameFriendsLabel.localPosition = new Vector3(0.15f, -0.15f, -0.1f);
				friendNumLabel.localPosition = new Vector3(7.5f, -0.15f, -0.1f);
			}
			else {
				gameFriendsLabel.localPosition = new Vector3(0, 0, 50);
				friendNumLabel.localPosition = new Vector3(0, 0, 50);
			}
		}

		// create new items when needed
		if (items.Count < data.Count) {
			for(int i=items.Count ; i<data.Count ; i++) {
				createNewElement(i);
			}
		}
		// show or hide items
		for(int i=0 ; i<items.Count ; i++) {
			// Row indices are split by group: 0 up to fbFriendsCnt−1 are Facebook friends, the
			// next gameFriendsCnt are game friends, and any leftover pooled rows are hidden.
			if (i < fbFriendsCnt) {
				items[i].GetComponent<FriendDisplay>().setItem(fbFriendsList[i]);
				updateElementPosition(i);
				showAnItem(items[i]);
			}
			else if (i - fbFriendsCnt < gameFriendsCnt) {
				items[i].GetComponent<FriendDisplay>().setItem(gameFriendsList[i - fbFriendsCnt]);
				updateElementPosition(i);
				showAnItem(items[i]);
			}
			else {
				hideAnItem(items[i]);
			}
		}

		content.width = scrollField.width;

		if (data != null && data.Count > 0) {
			// The row at data.Count−1 is the lowest one shown, so the content reaches 0.4 past its
			// centre and is never shorter than the viewport.
			content.height = Mathf.Abs(items[data.Count-1].localPosition.y) + 0.4f;
			if (content.height < scrollField.height) {
				content.height = scrollField.height;
			}
			noFriendInfoLabelText.setText(string.Empty);
		}
		else {
			content.height = scrollField.height;
			noFriendInfoLabelText.setText(dbManager.localeString("dialogs", "friendList", "noFriendRemind"));
		}

		// The count is wrapped in a color tag once it reaches or passes the limit. For example, 20
		// game friends with a limit of 20 gives the colored "20" followed by "/20".
		friendNumLabelText.text = (gameFriendsCnt >= gameFriendsLimit ? "<color=#bb0016ff>" + gameFriendsCnt.ToString() + "</color>" : gameFriendsCnt.ToString()) + "/" + gameFriendsLimit.ToString();
	}

	public void resetScrollPosition() {
		content.transform.localPosition = new Vector3(0f, 0f, 0f);
	}

	void getList() {
		fbFriendsList.Clear();
		gameFriendsList.Clear();
		for (int i=0 ; i<data.Count ; i++) {
			if (data[i].isFbFriend) {
				fbFriendsList.Add(data[i]);
			}
			else {
				gameFriendsList.Add(data[i]);
			}
		}
		// The comparison is reversed, so the highest rank comes first. List.Sort is not stable, so
		// friends with equal rank may change order between refreshes.
		fbFriendsList.Sort((FriendInfoObject x, FriendInfoObject y) => y.rank.CompareTo(x.rank));
		gameFriendsList.Sort((FriendInfoObject x, FriendInfoObject y) => y.rank.CompareTo(x.rank));
		fbFriendsCnt = fbFriendsList.Count;
		gameFriendsCnt = gameFriendsList.Count;
	}

	void updateElementPosition(int i) {
		Transform item = items[i];
		Vector3 position = new Vector3(0f, 0f, -0.1f);
		float width = item.GetComponent<UIComponent>().width;
		float height = item.GetComponent<UIComponent>().height;
		int rowIndex;
		if (i < fbFriendsCnt) {
			rowIndex = i / itemInRow;
			// Every row gets the same x: the left padding and margin plus half the row width.
			position.x = padding.x + margin.x + width / 2;
			if (rowIndex == 0) {
				// The first row sits 0.25 below its section label, so the label must already be
				// placed, as updateInfo does before positioning rows.
				position.y = fbFriendsLabel.localPosition.y - 0.25f - height/2;
			}
			else {
				// Rows after the first copy y from the row itemInRow places earlier, which was
				// placed earlier in the same ascending loop.
				position.y = items[i - itemInRow].localPosition.y;
				position.y -= padding.y + margin.y + height;
			}
		}
		else if (gameFriendsCnt > 0) {
			rowIndex = (i - fbFriendsCnt) / itemInRow;
			position.x = padding.x + margin.x + width / 2;
			if (rowIndex == 0) {
				position.y = gameFriendsLabel.localPosition.y - 0.25f - height/2;
			}
			else {
				position.y = items[i - itemInRow].localPosition.y;
				position.y -= height + padding.y + margin.y;
			}
		}

		item.localPosition = position;
	}

	protected override void createNewElement(int i) {
		Transform item = Object.Instantiate(friendDisplayPrefab) as Transform;
		if (friendListPage != null){
			// Each row is bound to this adder's owner page so its taps go back to that page.
			item.GetComponent<FriendDisplay>().initialize(FriendDialog.FriendPages.list, friendListPage, null, null);
		}
		else{
			item.GetComponent<FriendDisplay>().initialize(FriendDialog.FriendPages.list, null, null, pvpSelectFriendDialog);
		}
		items.Add(item);
		content.addChild(item.GetComponent<UIIcon>());
		// New rows are parked at z 50 until updateInfo places and shows them.
		item.localPosition = new Vector3(0, 0, 50);
	}
}
