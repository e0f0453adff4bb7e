/*
 * Wires this house so activating it opens the guild dialogs at the tribal combat entry.
 */
using UnityEngine;

public class GuildVilliageCombat : UIGeneralHouse {
	
	//---------------------------------------------------
	void Start () {
		base.initialize(()=>WindowManager.getRuntime().open("guildDialogs", GuildDialogs.GuildDialogEntry.tribalCombat, transform));
	}
}
