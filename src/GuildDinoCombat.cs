/*
 * Hands initialize a callback opening the guild dialogs at dinoCombat.
 */
using UnityEngine;

public class GuildDinoCombat : UIGeneralHouse
{
	void Start()
	{
		initialize(() => 
		{
			WindowManager.getRuntime().open("guildDialogs", GuildDialogs.GuildDialogEntry.dinoCombat, transform);
		});
	}
}
