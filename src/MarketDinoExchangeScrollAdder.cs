/*
 * Builds the dino-piece list from the backpack and lays out one display row per piece type inside
 * the scroll content. updateInfo rebuilds the data, grows the row pool to fit, assigns or hides
 * rows, then sizes the content; rows are created but never destroyed. items and data share
 * indices, which getSpecificElement and hideAllAbilityInfoBubble rely on.
 */
using UnityEngine;
using System.Collections.Generic;

public class MarketDinoExchangeScrollAdder : UIScrollFieldAdder
{
	private DatabaseManager dbManager;
	private SLGgameManager slgGameManager;
	private MarketDinoExchangePage dinoExchangePage;
	private TextMeshEx hint;
	
	public Transform dinoExchangeDisplayPrefab;
	
	private List<Transform> items = new List<Transform>();
	private List<ItemInfoObject> data = new List<ItemInfoObject>();
	
	public void initialize(MarketDinoExchangePage dinoExchangePage)
	{
		dbManager = DatabaseManager.getRuntime ();
		slgGameManager = SLGgameManager.getRuntime ();
		this.dinoExchangePage = dinoExchangePage;
		// The hint label is looked up under the page's transform, not this adder's.
		hint = dinoExchangePage.transform.Find ("Hint").GetComponent<TextMeshEx>();
		
		initializingAdder ();
		
		// Starting a drag on the scroll field closes every row's ability bubbles.
		scrollField.GetComponent<UIEventListener>().OnDragStartDelegateList += hideAllAbilityInfoBubble;
	}

	public override void updateScrollFieldElements()
	{
	}
	
	public override void updateInfo()
	{
		getData ();
		
		if (data.Count <= 0)
			hint.setText (dbManager.localeString ("dialogs", "market", "noDinoPieces"));
		else
			hint.setText (string.Empty);
		
		// The pool only grows; surplus rows from a longer earlier list are hidden below.
		if (items.Count < data.Count) {
			for (int i = items.Count; i < data.Count; i++)
				createNewElement(i);
		}
		
		for (int i = 0; i < items.Count; i++) {			
			if (i < data.Count) {
				items[i].GetComponent<MarketDinoExchangeDisplay>().setData(data[i]);
				showAnItem(items[i]);
			} else {
				hideAnItem(items[i]);
			}
		}
		
		content.width = scrollField.width;
		
		// Two or fewer rows use the viewport height; otherwise, with padding 0.1/0.1, row height
		// 1, margins 0.05/0.05 and 3 rows, the height is 0.2 + 3 + 0.3 = 3.5. items[0] exists here
		// because the pool was grown to data.Count.
		if (data.Count <= 2) {
			content.height = scrollField.height;
		} else {
			content.height = padding.y + padding.w;
			content.height += items[0].GetComponent<UIComponent>().height * data.Count;
			content.height += (margin.y + margin.w) * data.Count;
		}
	}
	
	// This function will be called by updateInfo().
	private void getData()
	{
		data.Clear ();
		
		// get all dino pieces.
		foreach (ItemInfoObject item in dbManager.tribeInfo.backpack) {
			// Only types 1000 to 1999 with a positive amount are listed.
			if (1000 <= item.type && item.type < 2000 && item.amount > 0) {
				data.Add (item);
			}
		}
		
		// sort the items by amount.
		data.Sort((x, y) => y.amount.CompareTo(x.amount));
		
		// special rule for mission tutorial
		if (slgGameManager.missionTutorialTutor == null)
			return;
		if (dbManager.missionCenter.isMissionTutorialFinished(510))
			return;
		
		// While that tutorial is running, the first reward of mission settings entry 509 is
		// treated as the piece the tutorial wants.
		ItemInfoObject itemWantedByMissionCenter = dbManager.missionCenter.settings[509].rewards[0];
		
		for (int i = 0; i < data.Count; i++) {
			if (data[i].type == itemWantedByMissionCenter.type) {
				// This swaps rather than shifts, so the piece that was first lands at index i and
				// the descending order is broken there.
				ItemInfoObject temp = data[0];
				data[0] = data[i];
				data[i] = temp;
				break;
			}
		}
	}	
	
	protected override void createNewElement(int i)
	{
		Transform item = Instantiate (dinoExchangeDisplayPrefab) as Transform;
		item.GetComponent<MarketDinoExchangeDisplay>().initialize(dinoExchangePage);
		
		items.Add (item);
		content.addChild (item.GetComponent<UIIcon>());
		
		Vector3 position = new Vector3 (0.02f, 0f, -0.1f);
		float height = item.GetComponent<UIComponent>().height;
		
		// the first position in turn is always fixed
		if (i == 0) {
			// Rows stack downward: the first sits at -(padding.y + margin.y), each later one at
			// the previous y minus (height + margin.w + margin.y), e.g. -0.15 then -1.25 with
			// height 1 and margins 0.05.
			position.y = -(padding.y + margin.y);
		} else {
			position.y = items[i-1].localPosition.y;
			position.y -= height + margin.w + margin.y;
		}
		
		item.localPosition = position;
	}
	
	public MarketDinoExchangeDisplay getSpecificElement(int type)
	{
		for (int i = 0; i < items.Count; i++) {
			// Matches on the current data list, so the result is the row showing that type after
			// the last updateInfo.
			if (i < data.Count && data[i].type == type)
				return items[i].GetComponent<MarketDinoExchangeDisplay>();
		}
		
		return null;
	}
	
	public void hideAllAbilityInfoBubble(GameObject go, Vector2 delta)
	{
		// Loops over data.Count, relying on updateInfo having made items at least that long.
		for (int i = 0; i < data.Count; i++)
			items[i].GetComponent<MarketDinoExchangeDisplay>().dinoAbilityDesc.hideAllInfoBubble();
	}
}
