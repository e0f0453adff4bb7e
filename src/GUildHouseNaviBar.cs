using UnityEngine;

/// <summary>
/// Left and right arrows over an open guild building dialog that step to the neighbouring guild
/// building, in the order the guild dialogs number them (0 dino combat, 1 tribal combat, 2 tribal
/// skill, 3 hall, 4 recruit, 5 guild skill, 6 altar). No arrow leads past either end.
/// </summary>
public class GUildHouseNaviBar : MonoBehaviour
{
	WindowManager windowManager;
	GuildDialogs guildDialogs;
	public UIScreenButton leftBtn, rightBtn;

	static readonly GuildDialogs.GuildDialogEntry[] entries = new GuildDialogs.GuildDialogEntry[] {
		GuildDialogs.GuildDialogEntry.dinoCombat,
		GuildDialogs.GuildDialogEntry.tribalCombat,
		GuildDialogs.GuildDialogEntry.tribalSkill,
		GuildDialogs.GuildDialogEntry.hall,
		GuildDialogs.GuildDialogEntry.recruit,
		GuildDialogs.GuildDialogEntry.guildSkill,
		GuildDialogs.GuildDialogEntry.altar,
	};

	int current = -1;

	public void initialize()
	{
		windowManager = WindowManager.getRuntime();
		guildDialogs = transform.parent.GetComponent<GuildDialogs>();

		leftBtn.transform.position = windowManager.left.position + new Vector3(0, -1, -2);
		leftBtn.target = this.transform;
		leftBtn.methodName = "moveToLeft";

		rightBtn.transform.position = windowManager.right.position + new Vector3(0, -1, -2);
		rightBtn.target = this.transform;
		rightBtn.methodName = "moveToRight";

		hide();
	}

	public void show(int index)
	{
		current = index;
		if (index > 0) leftBtn.show(); else leftBtn.hide();
		if (index < entries.Length - 1) rightBtn.show(); else rightBtn.hide();
	}

	public void hide()
	{
		leftBtn.hide();
		rightBtn.hide();
	}

	public void moveToLeft()
	{
		moveTo(current - 1);
	}

	public void moveToRight()
	{
		moveTo(current + 1);
	}

	/// <summary>
	/// Puts the neighbour's dialog under the current one and leaves it by back, as the house
	/// arrows do.
	/// </summary>
	void moveTo(int index)
	{
		if (index < 0 || index >= entries.Length)
			return;
		Transform building = findBuilding(index);
		if (building == null)
			return;

		if (entries[index] == GuildDialogs.GuildDialogEntry.altar)
			windowManager.insert("guildDialogs", entries[index], building, false);
		else
			windowManager.insert("guildDialogs", entries[index], building);
		guildDialogs.back.turnOn();
	}

	Transform findBuilding(int index)
	{
		switch (entries[index]) {
		case GuildDialogs.GuildDialogEntry.dinoCombat: return transformOf(FindObjectOfType<GuildDinoCombat>());
		case GuildDialogs.GuildDialogEntry.tribalCombat: return transformOf(FindObjectOfType<GuildVilliageCombat>());
		case GuildDialogs.GuildDialogEntry.tribalSkill: return transformOf(FindObjectOfType<GuildVilliageSkill>());
		case GuildDialogs.GuildDialogEntry.hall: return transformOf(FindObjectOfType<GuildHall>());
		case GuildDialogs.GuildDialogEntry.recruit: return transformOf(FindObjectOfType<GuildRecruitCenter>());
		case GuildDialogs.GuildDialogEntry.guildSkill: return transformOf(FindObjectOfType<GuildSkill>());
		default:
			GuildTemple temple = FindObjectOfType<GuildTemple>();
			return temple != null ? temple.root : null;
		}
	}

	static Transform transformOf(Component c)
	{
		return c != null ? c.transform : null;
	}
}
