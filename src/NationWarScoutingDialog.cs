/*
 * Full-screen panel that shows a nation-war opponent's name, level, country marks and guild before
 * an attack. initialize pins the Left and Top groups to the window corners and wires the exit
 * button to the dialogs' back action. open reads the opponent at an absolute index from the
 * parallel DatabaseManager lists, lays the header out in a row centred on the name, and then shows
 * the panel.
 */
using System;
using UnityEngine;

public class NationWarScoutingDialog : UIIcon {
    private DatabaseManager dbManager;
    private NationWarDialogs nationWarDialogs;

    private TextMeshEx nameLabel;
    private SpriteRenderer countryMark;
    private SpriteRenderer realCountryMark;
    private UIIcon levelIcon;
    private UILabel levelLabel;

    private PvPGuildInfoDisplay guildInfo;

    public void initialize(WindowManager windowManager) {
        dbManager = DatabaseManager.getRuntime();
        nationWarDialogs = transform.parent.GetComponent<NationWarDialogs>();

        // Anchors are taken from the window manager when the panel starts up, so they are not
        // updated afterwards.
        transform.Find("Left").transform.position = windowManager.topLeft.position + Vector3.back * 0.1f;
        transform.Find("Top").transform.position = windowManager.top.position + new Vector3(0, -0.4f, 0);

        nameLabel = transform.Find("Top/Name").GetComponent<TextMeshEx>();
        countryMark = transform.Find("Top/CountryMark").GetComponent<SpriteRenderer>();
        realCountryMark = transform.Find("Top/RealCountryMark").GetComponent<SpriteRenderer>();
        levelIcon = transform.Find("Top/Level_BG").GetComponent<UIIcon>();
        levelLabel = transform.Find("Top/Level_BG/Level").GetComponent<UILabel>();

        guildInfo = transform.Find("Left/GuildInfo").GetComponent<PvPGuildInfoDisplay>();
        guildInfo.initialize();

        UIEventListener ev = transform.Find("Left/ExitBtn").GetComponent<UIEventListener>();
        ev.OnTapDelegateList += nationWarDialogs.back.turnOn;
        ev.OnPressEndDelegateList += nationWarDialogs.back.turnOn;

        hide();
    }

    /// <summary>
    /// activatedID is an absolute index into the opponent lists, as computed by the select dialog's
    /// scouting method.
    /// </summary>
    public void open(int activatedID) {
        // An out-of-range index or a missing summary leaves the panel closed.
        if (dbManager.nationWarOpponentSummaries.Count <= activatedID || dbManager.nationWarOpponentSummaries[activatedID] == null)
            return;

        PvPSetInfoObject setInfo = dbManager.nationWarOpponentSummaries[activatedID];
        TribalInfoObject tribeInfo = dbManager.nationWarOpponentTribes[activatedID];

        nameLabel.setText(setInfo.memberName);
        countryMark.sprite = Resources.Load<Sprite>("Totem/Textures/CountryMark_" + tribeInfo.country);
        realCountryMark.sprite = Resources.Load<Sprite>("UI/MenuDialog/Textures/Country/" + setInfo.memberCountryName);
        levelLabel.text = tribeInfo.tribalLevel.ToString();

        // x is minus half of the name width plus one unit, so the row is centred. With a name 3
        // units wide, x = -2; the level icon lands at -1.8, the country mark at -1.5, the name at
        // -1.32, and the real country mark at -2 + 3 + 0.9 = 1.9.
        float x = (nameLabel.GetComponent<Renderer>().bounds.size.x + 1.0f) * -0.5f;
        levelIcon.transform.localPosition = new Vector3(x + 0.2f, 0, -0.1f);
        countryMark.transform.localPosition = new Vector3(x + 0.5f, 0, -0.1f);
        nameLabel.transform.localPosition = new Vector3(x + 0.68f, -0.03f, -0.1f);
        realCountryMark.transform.localPosition = new Vector3(x + nameLabel.GetComponent<Renderer>().bounds.size.x + 0.9f, -0.015f, -0.1f);

        // The guild panel appears only when the opponent has a guild entry with a non-empty name.
        if (dbManager.nationWarOpponentGuildList[activatedID] == null || string.IsNullOrEmpty(dbManager.nationWarOpponentGuildList[activatedID].name)) {
            guildInfo.hide();
        } else {
            guildInfo.setGuild(dbManager.nationWarOpponentGuildList[activatedID]);
            guildInfo.show();
        }

        show();
    }

    public void close() {
        hide();
    }

    public override void hide() {
        guildInfo.hide();
        base.hide();
    }
}
