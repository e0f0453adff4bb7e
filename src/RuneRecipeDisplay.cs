using UnityEngine;

/// <summary>
/// One rune recipe on the craft page: the rune it makes. Dragging it onto the merge area sets
/// it as the page's recipe; its icon follows the finger until release.
/// </summary>
public class RuneRecipeDisplay : UIIcon
{
	private DatabaseManager dbManager;
	private CraftRunePage craftRunePage;
	private ItemStaticInfoObject targetItem;
	private bool isDragging;

	public SpriteRenderer runeIcon;
	public UILabel levelLabel;
	/// <summary>
	/// The copy of the icon that follows the finger while dragging.
	/// </summary>
	public Transform dragIcon;

	public void initialize(CraftRunePage craftRunePage)
	{
		dbManager = DatabaseManager.getRuntime();
		this.craftRunePage = craftRunePage;

		GetComponent<UIEventListener>().OnDragStartDelegateList += startDrag;
		hide();
	}

	public void setItem(ItemStaticInfoObject item)
	{
		targetItem = item;
		if (runeIcon != null)
			runeIcon.sprite = dbManager.getItemIcon(item.id);
		if (levelLabel != null)
			levelLabel.text = "LV" + item.level;
	}

	public ItemStaticInfoObject getTargetItem()
	{
		return targetItem;
	}

	void Update()
	{
		if (!isDragging)
			return;

		if (dragIcon != null)
			dragIcon.position = CameraControl.convertMousePositionToWorld(Input.mousePosition, transform.position.z) + new Vector3(0f, 0.6f, -1.2f);

		if (!Input.GetMouseButton(0))
		{
			isDragging = false;
			if (dragIcon != null)
				dragIcon.localPosition = new Vector3(0, 0, 30);
			craftRunePage.releaseRecipe();
		}
	}

	public void startDrag(GameObject go, Vector2 delta)
	{
		if (targetItem == null || craftRunePage.isAnimating)
			return;
		if (dragIcon != null)
		{
			SpriteRenderer s = dragIcon.GetComponent<SpriteRenderer>();
			if (s != null) s.sprite = dbManager.getItemIcon(targetItem.id);
		}
		craftRunePage.startDragging(targetItem);
		isDragging = true;
	}
}
