/*
 * Shows a dino's battle item slots from a list of item ids, where the negative ids mark empty or
 * locked slots.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A dino's three battle item slots: the item's icon, an empty slot (-1) or a locked one (-2).
/// </summary>
public class BattleItemDisplay : UIIcon
{
	public const int emptySlot = -1;
	public const int lockedSlot = -2;

	private DatabaseManager dbManager;

	public SpriteRenderer[] itemIcons = new SpriteRenderer[3];
	public Renderer[] lockIcons = new Renderer[3];

	public void initialize()
	{
		dbManager = DatabaseManager.getRuntime();
		hide();
	}

	public void show(List<int> items)
	{
		for (int i = 0; i < itemIcons.Length; i++)
		{
			// Missing entries and a null list show as empty slots.
			int item = (items != null && i < items.Count) ? items[i] : emptySlot;
			if (itemIcons[i] != null)
			{
				// Only non-negative ids get an icon, so a locked slot shows its lock alone.
				itemIcons[i].enabled = item >= 0;
				if (item >= 0)
					itemIcons[i].sprite = dbManager.getItemIcon(item);
			}
			if (i < lockIcons.Length && lockIcons[i] != null)
				lockIcons[i].enabled = item == lockedSlot;
		}
		show();
	}

	/// <summary>
	/// Turns every icon and lock off before hiding, so a later show starts with nothing left over.
	/// </summary>
	public override void hide()
	{
		foreach (SpriteRenderer icon in itemIcons)
		{
			if (icon != null) icon.enabled = false;
		}
		foreach (Renderer l in lockIcons)
		{
			if (l != null) l.enabled = false;
		}
		base.hide();
	}
}
