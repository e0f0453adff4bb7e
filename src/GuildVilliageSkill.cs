/*
 * Wires this house to open the guild dialogs at the tribal skill entry.
 */
using UnityEngine;

public class GuildVilliageSkill : UIGeneralHouse {
	
	//---------------------------------------------------
	void Start () {
		base.initialize(()=>WindowManager.getRuntime().open("guildDialogs", GuildDialogs.GuildDialogEntry.tribalSkill, transform));
	}
}
