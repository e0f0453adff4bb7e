/*
 * Fills a TextMeshEx label with the offensive guild (type 1) or the defence guild (any other type)
 * from the PVP game manager, written as name then initials in parentheses, or left empty when the
 * name is empty; hide and show switch its renderer.
 */
using UnityEngine;

public class GuildNameTag : MonoBehaviour {

	public int type;

	void Start () {

		PVPGameManager pvpManager = PVPGameManager.getRuntime();
		string offensiveGuild = pvpManager.pvpOffensiveGuildSummaryInfoObject.name.Equals(string.Empty) ? string.Empty : pvpManager.pvpOffensiveGuildSummaryInfoObject.name + " (" + pvpManager.pvpOffensiveGuildSummaryInfoObject.initials + ")";
		string defenceGuild = pvpManager.pvpDefenceGuildSummaryInfoObject.name.Equals(string.Empty) ? string.Empty : pvpManager.pvpDefenceGuildSummaryInfoObject.name + " (" + pvpManager.pvpDefenceGuildSummaryInfoObject.initials + ")";

		string guildName = type == 1 ? offensiveGuild : defenceGuild;

		this.GetComponent<TextMeshEx>().text = guildName;
	}

	public void hide() {
		this.GetComponent<TextMeshEx>().GetComponent<Renderer>().enabled = false;
	}

	public void show() {
		this.GetComponent<TextMeshEx>().GetComponent<Renderer>().enabled = true;
	}
}
