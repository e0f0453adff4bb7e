/*
 * Shows a guild's name, level and four guild skills on one panel. initialize must be called before
 * show; until then, and until setGuild supplies a guild with a non-empty name, show returns
 * without drawing or showing anything. Each skill row reads a level from guild.skillInfo and picks
 * a colour or grey sprite from it. It also formats a localized short description with that level's
 * effect from dbManager.guildSettings.
 */
using UnityEngine;

public class PvPGuildInfoDisplay : UIIcon {
	private DatabaseManager dbManager;

	//--- property Inspector ------------------------------------------------------------
	[Header("---- Component Handlers ---------------------------")]
	public TextMeshEx guildNameLabel;
	public UILabel guildLevel;
	public SpriteRenderer houseAtkIcon;
	public SpriteRenderer houseDefIcon;
	public SpriteRenderer towerAtkIcon;
	public SpriteRenderer towerDefIcon;
	public UILabel houseAtkLv;
	public UILabel houseDefLv;
	public UILabel towerAtkLv;
	public UILabel towerDefLv;
	public TextMeshEx houseAtkDesc;
	public TextMeshEx houseDefDesc;
	public TextMeshEx towerAtkDesc;
	public TextMeshEx towerDefDesc;

	[Header("---- Resources ------------------------------------")]
	public Sprite houseAtkColor;
	public Sprite houseAtkBW;
	public Sprite houseDefColor;
	public Sprite houseDefBW;
	public Sprite towerAtkColor;
	public Sprite towerAtkBW;
	public Sprite towerDefColor;
	public Sprite towerDefBW;
	//----------------------------------------------------------------------------------
	private GuildSummaryInfoObject guild;
	//----------------------------------------------------------------------------------
	public void initialize () {
		dbManager = DatabaseManager.getRuntime ();
	}
	public void setGuild (GuildSummaryInfoObject guild) {
		this.guild = guild;
	}
	//----------------------------------------------------------------------------------
	void updateInfo () {
		if (dbManager == null || guild == null || string.IsNullOrEmpty (guild.name)) {
			return;
		}

		guildNameLabel.setText (guild.name);
		guildLevel.text = guild.level.ToString ();

		// Each block follows one pattern. For example, a level of 3 shows the colour sprite and
		// the label "3". A level of 0 shows the grey sprite and an empty label. In both cases the
		// description uses skillInfo[index][level], so each settings table also needs a row at
		// level 0.
		int index = 9;
		int skillLv = guild.skillInfo [index];
		if (skillLv > 0) {
			houseAtkIcon.sprite = houseAtkColor;
			houseAtkLv.text = skillLv.ToString ();
		} else {
			houseAtkIcon.sprite = houseAtkBW;
			houseAtkLv.text = string.Empty;
		}
		houseAtkDesc.setText (string.Format (dbManager.localeString ("guildSkills", "shortDesc", index.ToString ()), dbManager.guildSettings.skillInfo [index] [skillLv].effect));

		index = 10;
		skillLv = guild.skillInfo [index];
		if (skillLv > 0) {
			houseDefIcon.sprite = houseDefColor;
			houseDefLv.text = skillLv.ToString ();
		} else {
			houseDefIcon.sprite = houseDefBW;
			houseDefLv.text = string.Empty;
		}
		houseDefDesc.setText (string.Format (dbManager.localeString ("guildSkills", "shortDesc", index.ToString ()), dbManager.guildSettings.skillInfo [index] [skillLv].effect));

		index = 11;
		skillLv = guild.skillInfo [index];
		if (skillLv > 0) {
			towerAtkIcon.sprite = towerAtkColor;
			towerAtkLv.text = skillLv.ToString ();
		} else {
			towerAtkIcon.sprite = towerAtkBW;
			towerAtkLv.text = string.Empty;
		}
		towerAtkDesc.setText (string.Format (dbManager.localeString ("guildSkills", "shortDesc", index.ToString ()), dbManager.guildSettings.skillInfo [index] [skillLv].effect));

		index = 12;
		skillLv = guild.skillInfo [index];
		if (skillLv > 0) {
			towerDefIcon.sprite = towerDefColor;
			towerDefLv.text = skillLv.ToString ();
		} else {
			towerDefIcon.sprite = towerDefBW;
			towerDefLv.text = string.Empty;
		}
		towerDefDesc.setText (string.Format (dbManager.localeString ("guildSkills", "shortDesc", index.ToString ()), dbManager.guildSettings.skillInfo [index] [skillLv].effect));
	}
	//----------------------------------------------------------------------------------
	public override void show () {
		if (dbManager == null || guild == null || string.IsNullOrEmpty (guild.name)) {
			return;
		}
		updateInfo ();
		base.show ();
	}
}
