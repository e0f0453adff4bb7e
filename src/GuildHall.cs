/*
 * Hands initialize a callback opening the guild dialogs at hall.
 */
using UnityEngine;

public class GuildHall : UIGeneralHouse
{
	void Start()
	{
		initialize(() => 
		{
			WindowManager.getRuntime().open("guildDialogs", GuildDialogs.GuildDialogEntry.hall, transform);
		});
	}
}
