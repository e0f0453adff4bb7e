/*
 * Draws one guild applicant row with accept and decline buttons that call back into
 * GuildRecruitDialog. initialize caches the database and social hub, labels and wires both
 * buttons, and hides the row. setItem stores the applicant and redraws, and show redraws again
 * before displaying. The picture, country, last-online and level parts mirror GuildMemberDisplay,
 * while the figure column shows rank.
 */
using UnityEngine;
using System;

public class GuildRecruitDisplay : UIIcon
{
    DatabaseManager dbManager;
    SocialHub socialHub;
    GuildRecruitDialog guildRecruitDialog;

    public SpriteRenderer friendIconSpriteRenderer;
    public SpriteRenderer fbFriendIconSpriteRenderer;
    public SpriteRenderer countryMark;
    public UILabel levelLabel;
    public SpriteRenderer realCountryMark;
    public TextMeshEx friendNameLabel;
    public UILabel lastOnlineLabel;
    public UILabel xpLabel;
    public UIButton acceptBtn;
    public UIButton declineBtn;

    /// <summary>
    /// The applicant this row represents; accept and decline send it back to the dialog.
    /// </summary>
    GuildMemberInfoObject data;

    public void initialize(GuildRecruitDialog _guildRecruitDialog)
    {
        dbManager = DatabaseManager.getRuntime();
        socialHub = dbManager.socialHub;
        guildRecruitDialog = _guildRecruitDialog;

        // Button captions come from the mail dialog's accept and denied strings.
        acceptBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString(new object[] { "dialogs", "mail", "accept" }));
        declineBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString(new object[] { "dialogs", "mail", "denied" }));

        var eventListener = acceptBtn.GetComponent<UIEventListener>();
        eventListener.OnTapDelegateList += accept;
        eventListener.OnPressEndDelegateList += accept;

        eventListener = declineBtn.GetComponent<UIEventListener>();
        eventListener.OnTapDelegateList += decline;
        eventListener.OnPressEndDelegateList += decline;

        hide();
    }

    public void setItem( GuildMemberInfoObject _data )
    {
        data = _data;
        updateInfo();
    }

    void updateInfo()
    {
        // Nothing is drawn until setItem supplies an applicant.
        if (data == null) return;

        // icon image
        if (data.fbImageURL.Contains("https://"))
        {
            // Clearing both sprites first keeps the previous applicant's picture from showing
            // while the FB image loads; the callback fills only the FB renderer.
            friendIconSpriteRenderer.sprite = null;
            fbFriendIconSpriteRenderer.sprite = null;

            socialHub.getFBimage(data.fbImageURL, (x) =>
            {
                fbFriendIconSpriteRenderer.sprite = x;
            });
        }
        else
        {
            fbFriendIconSpriteRenderer.sprite = null;
            friendIconSpriteRenderer.sprite = Resources.Load<Sprite>("Totem/Textures/TotemTop_" + data.totemId.ToString("000"));
        }

        // country secret image
        Sprite newOne = Resources.Load<Sprite>("UI/MenuDialog/Textures/Country/" + data.countryName);
        if (newOne == null)
        {
            // A missing country sprite loads as null, so the Secret sprite is used.
            realCountryMark.sprite = Resources.Load<Sprite>("UI/MenuDialog/Textures/Country/Secret");
        }
        else
        {
            realCountryMark.sprite = newOne;
        }

        // connection time
        TimeSpan lastOnlineTimeSpan = new TimeSpan((DatabaseManager.now - data.lastConnectionTime) * TimeSpan.TicksPerMillisecond);
		// Builds the same elapsed-time text as the member rows: whole days beyond one day,
		// otherwise optional hours and then minutes. For example, 2 h 5 min gives 2H5M AGO.
		string timeSpanText = string.Empty;

		if (lastOnlineTimeSpan.TotalDays > 1) 
		{
			timeSpanText += Mathf.FloorToInt((float)lastOnlineTimeSpan.TotalDays).ToString() + "<color=#808080ff>D</color>";
		} 
		else 
		{
			if (lastOnlineTimeSpan.TotalHours > 1) timeSpanText += lastOnlineTimeSpan.Hours.ToString() + "<color=#808080ff>H</color>";
			timeSpanText += lastOnlineTimeSpan.Minutes.ToString() + "<color=#808080ff>M</color>";
		}
		lastOnlineLabel.text = timeSpanText + " AGO";

        // friend level, name and country
        friendNameLabel.setText(data.name);
        countryMark.sprite = Resources.Load<Sprite>("Totem/Textures/CountryMark_" + data.country.ToString());
        levelLabel.text = data.tribalLevel.ToString();

        // class specific level
        xpLabel.text = data.rank.ToString();

        // Buttons appear only when guildDetail.idType is 1; for any other value they stay hidden,
        // even after show.
        if (dbManager.guildDetail.idType == 1) // only leader can accept
        {
            acceptBtn.show();
            declineBtn.show();
        }
        else
        {
            acceptBtn.hide();
            declineBtn.hide();
        }
    }

    public override void show()
    {
        updateInfo();
        base.show();
    }

    public override void hide()
    {
        // Buttons hide with the row; updateInfo decides whether they come back.
        acceptBtn.hide();
        declineBtn.hide();
        base.hide();
    }

    public override void setCutoff(bool _cutoff, Vector4 _cutoffArea)
    {
        // Buttons clip with the same cutoff as the row.
        acceptBtn.setCutoff(_cutoff, _cutoffArea);
        declineBtn.setCutoff(_cutoff, _cutoffArea);

        base.setCutoff(_cutoff, _cutoffArea);
    }

    public void accept(GameObject go)
    {
        // The dialog checks the accounting window and population cap before acting.
        guildRecruitDialog.acceptCandidate(data);
    }

    public void decline(GameObject go)
    {
        guildRecruitDialog.declineCanditate(data);
    }
}
