/*
 * A single ability category button in the soul filter bubble. initialize gives it an icon and a
 * localized label for its category string, where an empty string means all. Pressing it reports
 * the category to the bubble and disables the button, which the bubble's updateInfo later
 * re-enables unless it is the current selection.
 */
using UnityEngine;

/// <summary>
/// Soul filter btn.
/// </summary>
public class SoulFilterBtn : UIIcon
{
	SoulFilterBubble soulFilterBubble;

    #region Component
    [Header("---- Components -----------------------------------")]
    public UIButton btn;
	public UIIcon icn;
	public UILabel lbl;
	#endregion

    #region Setting
    [Header("---- Settings -------------------------------------")]
	public string type;
    #endregion

    public void initialize (SoulFilterBubble soulFilterBubble, string type)
	{
		this.soulFilterBubble = soulFilterBubble;
		this.type = type;

		// An empty type shows no icon and the "all" label. The bubble treats an empty category as
		// the none filter.
		if (string.IsNullOrEmpty(type)) {
			icn.spriteRenderer.sprite = null;
			lbl.textEx = DatabaseManager.getRuntime().localeString("dialogs", "soulEquip", "catagory", "all");
		} else {
			icn.spriteRenderer.sprite = soulFilterBubble.soulEquipDialog.categoryIcons.get(type);
			lbl.textEx = DatabaseManager.getRuntime().localeString("dialogs", "soulEquip", "catagory", type);
		}

		// 置中
		UILabel.centerWithIcon(icn, lbl, btn.transform.position + Vector3.back * 0.1f, 0.08f);

		UIEventListener uiListener = btn.GetComponent<UIEventListener>();
		// Tap and press end both route to onPressed.
		uiListener.OnTapDelegateList += onPressed;
		uiListener.OnPressEndDelegateList += onPressed;
	}

	public void onPressed(GameObject go)
	{
		soulFilterBubble.onCategoryBtnPressed(type);
		// A disabled button marks the current choice. SoulFilterBubble.updateInfo re-enables the
		// buttons that do not match the filter.
		btn.enabled = false;
	}
}
