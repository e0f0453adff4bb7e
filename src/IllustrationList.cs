/*
 * Maps a building type string to the ordered list of illustration titles shown for it.
 */
using UnityEngine;

public class IllustrationList {
	
	public string illustrationType;
	public string[] illustrationTitles;
	
	public IllustrationList(string type){
		// Matching is exact and case-sensitive; an unknown type leaves both fields null.
		switch(type){
		case "totem":
			illustrationType = "totem";
			illustrationTitles = new string[]{"changeTotem", "totemBlessing", "tribeInfo"};
			break;
		case "zoo":
			illustrationType = "zoo";
			illustrationTitles = new string[]{"leveling", "growing", "evolute", "explore"};
			break;
		case "mailBox":
			illustrationType = "mailBox";
			illustrationTitles = new string[]{"inbox"};
			break;
		case "evoWorkshop":
			illustrationType = "evoWorkshop";
			illustrationTitles = new string[]{"workshop", "craft", "battleItem"};
			break;
		case "watchtower":
			illustrationType = "watchtower";
			illustrationTitles = new string[]{"explore", "upgrade", "backPack"};
			break;
		case "house":
			illustrationType = "house";
			illustrationTitles = new string[]{"element", "upgrade", "move", "soulEquip"};
			break;
		}
	}
}
