/*
 * Lays out the recommend page's results in a grid of itemInRow columns. Search results come first,
 * and recommended friends follow in one combined data list. The two section labels are placed only
 * when there is at least one search result. Rows are pooled as in the friend list: new ones are
 * made on demand, spare ones are hidden, and each row's y comes from the label, from a fixed top
 * offset, or from the row one line above.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendRecommandScrollAdder : UIScrollFieldAdder {
	DatabaseManager dbManager;
	FriendRecommandPage friendRecommandPage;

	public int itemInRow = 2;
	List<FriendInfoObject> data = new List<FriendInfoObject>();
	List<Transform> items = new List<Transform>();
	Transform searchLabel, recommandLabel;
	public Transform friendDisplayPrefab;

	/// <summary>
	/// The number of leading entries in data that came from the search. getList sets it, and every
	/// row split uses it.
	/// </summary>
	int searchCnt;

	public override void initializingAdder() {
		dbManager = DatabaseManager.getRuntime();
		friendRecommandPage = transform.parent.GetComponent<FriendRecommandPage>();
		searchLabel = transform.Find("Content/SearchResult");
		recommandLabel = transform.Find("Content/RecommandResult");
		searchLabel.GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "friendList", "recommand", "searchResult"));
		recommandLabel.GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "friendList", "recommand", "recommandList"));
		base.initializingAdder();
	}

	public override void updateScrollFieldElements() {
		getList();
		if (searchCnt > 0) {
			searchLabel.localPosition = new Vector3(0.15f, -1.0f, -0.1f);
			// Integer division counts the lines of search results. One result gives (1+3)/2 = 2,
			// so the label y is 2 × -0.86 − 0.5 = -2.22. Three results give 6/2 = 3, so y is
			// -3.08.
			recommandLabel.localPosition = new Vector3(0.15f, ((searchCnt+3)/2) * -0.86f - 0.5f, -0.1f);
		}
		else {
			searchLabel.position = new Vector3(0f, 0f, 50f);
			recommandLabel.position = new Vector3(0f, 0f, 50f);
		}

		// create new items when needed
		if (items.Count < data.Count) {
			for (int i=items.Count ; i<data.Count ; i++) {
				createNewElement(i);
			}
		}
		// show or hide items and update positions
		for (int i=0 ; i<items.Count ; i++) {
			if (i < data.Count) {
				items[i].GetComponent<FriendDisplay>().setItem(data[i]);
				updateElementPosition(i);
				showAnItem(items[i]);
				// updateElementPosition always resets z to -0.1, so this gives -1.1 on each
				// refresh and does not build up.
				items[i].localPosition += new Vector3(0f, 0f, -1f);;
			}
			else {
				hideAnItem(items[i]);
			}
		}

		content.width = scrollField.width;

		if (data != null && data.Count > 0) {
			content.height = Mathf.Abs(items[data.Count-1].localPosition.y) + 0.4f;
			if (content.height < scrollField.height) {
				content.height = scrollField.height;
			}
		}
		else {
			content.height = scrollField.height;
		}
	}

	void getList() {
		// The count is read before the two lists are merged; entries from index searchCnt onward
		// are recommendations.
		searchCnt = dbManager.socialHub.searchResult.Count;
		data.Clear();
		data.AddRange(dbManager.socialHub.searchResult);
		data.AddRange(dbManager.socialHub.recommendList);
	}

	void updateElementPosition(int i) {
		Transform item = items[i];
		Vector3 position = new Vector3(0f, 0f, -0.1f);
		float width = item.GetComponent<UIComponent>().width;
		float height = item.GetComponent<UIComponent>().height;
		int rowIndex;
		if (i < searchCnt) {
			rowIndex = i / itemInRow;
			position.x = padding.x + margin.x + width / 2;
			// Column offset: index 3 with itemInRow 2 is column 1, moved right by one width plus
			// the horizontal margins.
			position.x += (i % itemInRow) * (width + margin.z + margin.x);
			if (rowIndex == 0) {
				position.y = -0.9f - (padding.y + margin.y + height / 2);
				// Inside this branch i < searchCnt, so searchCnt is at least 1 and the extra 0.25
				// drop always applies.
				if (searchCnt > 0) position.y -= 0.25f;
			}
			else {
				position.y = items[i - itemInRow].localPosition.y;
				position.y -= (height + margin.w + margin.y);
			}
		}
		else {
			rowIndex = (i - searchCnt) / itemInRow;
			position.x = padding.x + margin.x + width / 2;
			position.x += ((i - searchCnt) % itemInRow) * (width + margin.z + margin.x);
			if (rowIndex == 0) {
				if (searchCnt > 0) {
					position.y = recommandLabel.localPosition.y - 0.25f - height/2;
				}
				else {
					// With no search results, the recommendations start at the same fixed top
					// offset, without the 0.25 label gap.
					position.y = -0.9f - (padding.y + margin.y + height / 2);
				}
			}
			else {
				// Rows after the first step down from the row in the same column one line up,
				// already placed by the ascending loop.
				position.y = items[i - itemInRow].localPosition.y;
				position.y -= (height + margin.w + margin.y);
			}
		}
		item.localPosition = position;
	}

	protected override void createNewElement(int i) {
		Transform item = Object.Instantiate(friendDisplayPrefab) as Transform;
		item.GetComponent<FriendDisplay>().initialize(FriendDialog.FriendPages.recommand, null, friendRecommandPage, null);
		items.Add(item);
		content.addChild(item.GetComponent<UIIcon>());
		// New rows are parked at z 50 until updateScrollFieldElements places and shows them.
		item.localPosition = new Vector3(0, 0, 50);
	}
}
