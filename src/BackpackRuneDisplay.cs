using UnityEngine;

/// <summary>
/// A rune in the rune editor's backpack list; its RuneDrager child drags the rune onto the dino's
/// slots.
/// </summary>
public class BackpackRuneDisplay : ItemDisplay
{
	public void initialize(RuneEditDialog runeEditDialog)
	{
		initialize(true, false);
		RuneDrager drager = GetComponentInChildren<RuneDrager>();
		if (drager != null)
			drager.initialize(runeEditDialog);
	}
}
