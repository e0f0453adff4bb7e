/*
 * Renders one guild member row in the guild hall list and forwards taps on its action button to
 * the owning GuildHallDialog. initialize caches the runtime database and social hub, wires the
 * button, and hides the row. setItem stores a GuildMemberInfoObject and redraws. setDisplayIcon
 * picks which contribution figure the row shows. updateInfo is the single redraw path, run from
 * both setItem and show, and it does nothing until a member has been set.
 */
using UnityEngine;
using System;

public class GuildMemberDisplay : UIIcon
{
    DatabaseManager dbManager;
    SocialHub socialHub;
    GuildHallDialog guildHallDialog;

    [Header("---- Component handlers ---------------------------")]
    public SpriteRenderer bg;
    public UIIcon crown;
    public SpriteRenderer friendIconSpriteRenderer;
    public SpriteRenderer fbFriendIconSpriteRenderer;
    public SpriteRenderer countryMark;
    public UILabel levelLabel;
    public SpriteRenderer realCountryMark;
    public TextMeshEx friendNameLabel;
    public UILabel lastOnlineLabel;
    public UILabel xpLabel;
    public UIButton actionBtn;
    public UIIcon typeIcon;

    [Header("---- Resource Links -------------------------------")]
    public Sprite normalBG;
    public Sprite leaderBG;
    public Sprite[] typeIconsSpriteList = new Sprite[3];

    public enum Type
    {
        GuilExp,
        GuildSkillExp,
        GuilPVPRank
    }
    /// <summary>
    /// Set by setDisplayIcon and defaults to GuilExp (enum value 0); it chooses both the type icon
    /// and the figure written to xpLabel.
    /// </summary>
    Type displayType;
    GuildMemberInfoObject data;

    /// <summary>
    /// Call this once before use: tap and press-end on the action button both call onAction, and
    /// the row starts hidden.
    /// </summary>
    public void initialize( GuildHallDialog _guildHallDialog)
    {
        dbManager = DatabaseManager.getRuntime();
        socialHub = dbManager.socialHub;
        guildHallDialog = _guildHallDialog;

		var eventListener = actionBtn.GetComponent<UIEventListener>();
		eventListener.OnTapDelegateList += onAction;
		eventListener.OnPressEndDelegateList += onAction;

        hide();
    }

    public void setItem( GuildMemberInfoObject _data )
    {
        data = _data;
        updateInfo();
    }

    public void setDiplayType()
    {
    }

    void updateInfo()
    {
        if (data == null) return;

        // title icon & selectable only if member and leader
        if (data.type == 2)
        {
            // Type 2 gets the plain background with no crown; every other type value gets the
            // leader background and the crown. GuildRecruitDialog.acceptCandidate sets type 2 on
            // newly accepted members.
            bg.sprite = normalBG;
            crown.hide();
        }
        else
        {
            bg.sprite = leaderBG;
            crown.show();
        }

        // icon image
        if (data.fbImageURL.Contains("https://"))
        {
            // Both sprites are cleared first so the previous member's picture is not left showing
            // while getFBimage fetches; the callback later fills only the FB renderer.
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
            // Without an https URL the totem sprite is used, with the id zero-padded to three
            // digits, e.g. totemId 7 loads TotemTop_007.
            friendIconSpriteRenderer.sprite = Resources.Load<Sprite>("Totem/Textures/TotemTop_" + data.totemId.ToString("000"));
        }

        // country secret image
        Sprite newOne = Resources.Load<Sprite>("UI/MenuDialog/Textures/Country/" + data.countryName);
        // Resources.Load returns null when no sprite matches countryName, so unknown names fall
        // back to the Secret sprite.
        if (newOne == null)
        {
            realCountryMark.sprite = Resources.Load<Sprite>("UI/MenuDialog/Textures/Country/Secret");
        }
        else
        {
            realCountryMark.sprite = newOne;
        }

        // connection time
        TimeSpan lastOnlineTimeSpan = new TimeSpan((DatabaseManager.now - data.lastConnectionTime) * TimeSpan.TicksPerMillisecond);
		// The elapsed time is the millisecond gap between DatabaseManager.now and
		// lastConnectionTime, scaled to ticks. Past one day only whole days show; otherwise hours
		// appear once past one hour, followed by minutes. For example, 5,400,000 ms gives 1H30M
		// AGO and 3.2 days gives 3D AGO.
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
        int value = 0;
        // The figure follows displayType: battle contribution, skill contribution, or rank.
        switch (displayType)
        {
            case Type.GuilExp: value = data.battleExpDevote; break;
            case Type.GuildSkillExp: value = data.skillExpDevote; break;
            case Type.GuilPVPRank: value = data.rank; break;
            default: break;
        }

        // Values of 100000 or more take their order from UILabel.getMagnitudeOrder; smaller ones
        // pass the fixed order "1" to the formatter.
        string order = value >= 100000 ? UILabel.getMagnitudeOrder(value) : "1"; ;
        xpLabel.text = UILabel.getGMK1formatedNumber(value, order);

		actionBtn.show();
    }

    public override void show()
    {
        // Redraws from the stored member before the base class shows the row.
        updateInfo();
        base.show();
    }

    public override void hide()
    {
        // updateInfo shows the action button again and, for members whose type is not 2, the
        // crown.
        crown.hide();
		actionBtn.hide();
        base.hide();
    }

	public override void setCutoff(bool _cutoff, Vector4 _cutoffArea)
	{
        // Child widgets get the same cutoff flag and area as the row so they clip together with
        // it.
        crown.setCutoff(_cutoff, _cutoffArea);
		actionBtn.setCutoff(_cutoff, _cutoffArea);

		base.setCutoff(_cutoff, _cutoffArea);
	}

	public void onAction(GameObject go)
	{
        // Passes this row's member and the tapped object's world position to showActionBubble on
        // the hall dialog.
        guildHallDialog.showActionBubble(data, go.transform.position);
	}

    public void setDisplayIcon(Type displayType)
    {
        this.displayType = displayType;
        // The enum value indexes typeIconsSpriteList, so the array needs one sprite per Type in
        // declaration order, three in all.
        typeIcon.GetComponent<SpriteRenderer>().sprite = typeIconsSpriteList[(int)displayType];
    }
}
