using UnityEngine;

/// <summary>
/// One row of the formula category filter: the category's name and how many of its owned
/// formulas can be made now. The button's id is the category, which the bubble sorts by.
/// </summary>
public class BattleItemFormulaFilterButton : UIIcon
{
	SortingSelectBubble sortingSelectBubble;

	#region Component
	[Header("---- Components -----------------------------------")]
	public UIButton btn;
	public UILabel lbl;
	public UILabel countLbl;
	#endregion

	public void initialize(SortingSelectBubble sortingSelectBubble)
	{
		this.sortingSelectBubble = sortingSelectBubble;

		UIEventListener uiListener = btn.GetComponent<UIEventListener>();
		uiListener.OnTapDelegateList += onPressed;
		uiListener.OnPressEndDelegateList += onPressed;
	}

	/// <summary>
	/// catalog is a ManufacturePage.SortingCatalog value; okCount of unlockCount owned formulas can
	/// be made, shown as "2/3".
	/// </summary>
	public void setItem(int catalog, int okCount, int unlockCount)
	{
		btn.id = catalog;
		lbl.textEx = DatabaseManager.getRuntime().localeString("dialogs", "battleItem", "formulaSelect", ((ManufacturePage.SortingCatalog)catalog).ToString());
		if (countLbl != null)
			countLbl.text = okCount + "/" + unlockCount;
	}

	public void onPressed(GameObject go)
	{
		sortingSelectBubble.selectSort(go);
	}
}
