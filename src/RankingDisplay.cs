/*
 * Renders one ranking row from a RankingInfoObject: background, standing and trophy, rank points,
 * country marks, level, name and guild text, and a portrait. initialize caches child components by
 * path and must run before setItem. setItem stores the data and redraws at once, and show redraws
 * again. Each row has two alternative name tabs and two portraits. The fbFriend flag picks the
 * tab, and an https image URL picks the portrait; hide turns both off.
 */
using UnityEngine;
using System;

public class RankingDisplay : UIIcon
{
    DatabaseManager dbManager;

    SpriteRenderer background;
    SpriteRenderer trophyIcon;
    UILabel standingLabel;
    UILabel rankLabel;
    SpriteRenderer countryMark;
    UILabel levelLabel;
    SpriteRenderer realCountryMark;

    UIIcon fbPlayerIcon;
    UIIcon nonFbPlayerIcon;

    UIIcon fbTag;
    TextMeshEx fbName;
    TextMeshEx fbPlayerName;
    TextMeshEx fbPlayerNameUp;
    TextMeshEx fbPlayerGuildName;

    UIIcon nonFbTag;
    TextMeshEx nonFbPlayerName;
    TextMeshEx nonFbPlayerNameUp;
    TextMeshEx nonFbGuildName;

    public Sprite selfBG;
    public Sprite normalBG;

    public Sprite firstPlace;
    public Sprite secondPlace;
    public Sprite thridPlace;
    public Sprite otherPlace;

    bool isSelf;

    RankingInfoObject data;

    /// <summary>
    /// Looks up children by fixed names. FriendNameUp and GuildName are optional, so those fields
    /// stay null when absent and updateInfo falls back to the single name label.
    /// </summary>
    public void initialize()
    {
        dbManager = DatabaseManager.getRuntime();

        background = GetComponent<SpriteRenderer>();
        trophyIcon = transform.Find("TrophyIcon").GetComponent<SpriteRenderer>();
        standingLabel = transform.Find("Standings").GetComponent<UILabel>();
        rankLabel = transform.Find("RankPoint").GetComponent<UILabel>();
        countryMark = transform.Find("CountryMark").GetComponent<SpriteRenderer>();
        levelLabel = transform.Find("Level").GetComponent<UILabel>();
        realCountryMark = transform.Find("RealCountryMark").GetComponent<SpriteRenderer>();

        fbPlayerIcon = transform.Find("FBFriendIcon").GetComponent<UIIcon>();
        nonFbPlayerIcon = transform.Find("FriendIcon").GetComponent<UIIcon>();

        fbTag = transform.Find("FBFriendTab").GetComponent<UIIcon>();
        fbName = transform.Find("FBFriendTab/FBName").GetComponent<TextMeshEx>();
        fbPlayerName = transform.Find("FBFriendTab/FriendName").GetComponent<TextMeshEx>();
        if (transform.Find("FBFriendTab/FriendNameUp") != null)
        {
            fbPlayerNameUp = transform.Find("FBFriendTab/FriendNameUp").GetComponent<TextMeshEx>();
        }
        if (transform.Find("FBFriendTab/GuildName") != null)
        {
            fbPlayerGuildName = transform.Find("FBFriendTab/GuildName").GetComponent<TextMeshEx>();
        }

        nonFbTag = transform.Find("FriendTab").GetComponent<UIIcon>();
        nonFbPlayerName = transform.Find("FriendTab/FriendName").GetComponent<TextMeshEx>();
        if (transform.Find("FriendTab/FriendNameUp") != null)
        {
            nonFbPlayerNameUp = transform.Find("FriendTab/FriendNameUp").GetComponent<TextMeshEx>();
        }
        if (transform.Find("FriendTab/GuildName") != null)
        {
            nonFbGuildName = transform.Find("FriendTab/GuildName").GetComponent<TextMeshEx>();
        }

        hide();
    }

    public void setItem(RankingInfoObject info, bool isSelf = false)
    {
        this.data = info;
        this.isSelf = isSelf;
        updateInfo();
    }

    /// <summary>
    /// Returns early when no data is set, so showing an unbound row only makes it visible.
    /// </summary>
    void updateInfo()
    {
        if (data == null)
        {
            return;
        }

        if (isSelf)
        {
            background.sprite = selfBG;
        }
        else
        {
            background.sprite = normalBG;
        }

        // Standings above 1000 display as "--"; exactly 1000 still prints the number.
        if (data.standingsPoint > 1000)
        {
            standingLabel.text = "--";
        }
        else
        {
            standingLabel.text = data.standingsPoint.ToString();
        }

        // Standings 1, 2 and 3 get their own trophy sprites; every other value, including those
        // shown as "--", uses otherPlace.
        if (data.standingsPoint == 1)
        {
            trophyIcon.sprite = firstPlace;
        }
        else if (data.standingsPoint == 2)
        {
            trophyIcon.sprite = secondPlace;
        }
        else if (data.standingsPoint == 3)
        {
            trophyIcon.sprite = thridPlace;
        }
        else
        {
            trophyIcon.sprite = otherPlace;
        }

        rankLabel.text = data.ranking.ToString();

        countryMark.sprite = Resources.Load<Sprite>("Totem/Textures/CountryMark_" + data.country.ToString());

        levelLabel.text = data.tribalLevel.ToString();

        if(data.fbFriend)
        {
            fbName.setText(data.fbName);
            string playerName;
            // The player's own entry shows the locally held name instead of the name in the list
            // data.
            if (dbManager.id == data.memeberID)
            {
                playerName = dbManager.userInfo.name;
            }
            else
            {
                playerName = data.name;
            }
            // With a null or empty guild, the name goes in the single label and the two-line
            // labels are cleared. With a guild and two-line labels present, the name moves up, the
            // guild goes below it and the single label is emptied.
            if (data.guildFullName == null || data.guildFullName == string.Empty)
            {
                fbPlayerName.setText(playerName);
                if (fbPlayerNameUp != null)
                {
                    fbPlayerNameUp.setText(string.Empty);
                    fbPlayerGuildName.setText(string.Empty);
                }
            }
            else
            {
                if (fbPlayerNameUp == null)
                {
                    fbPlayerName.setText(playerName);
                }
                else
                {
                    fbPlayerName.setText(string.Empty);

                    fbPlayerNameUp.setText(playerName);
                    fbPlayerGuildName.setText(data.guildFullName);
                }
            }

            fbTag.show();
            nonFbTag.hide();
        }
        else
        {
            // Same name and guild layout as the fbFriend branch, applied to the other tab's
            // labels.
            string playerName;
            if (dbManager.id == data.memeberID)
            {
                playerName = dbManager.userInfo.name;
            }
            else
            {
                playerName = data.name;
            }
            if (data.guildFullName == null || data.guildFullName == string.Empty)
            {
                nonFbPlayerName.setText(playerName);
                if (nonFbPlayerNameUp != null)
                {
                    nonFbPlayerNameUp.setText(string.Empty);
                    nonFbGuildName.setText(string.Empty);
                }
            }
            else
            {
                if (nonFbPlayerNameUp == null)
                {
                    nonFbPlayerName.setText(playerName);
                }
                else
                {
                    nonFbPlayerName.setText(string.Empty);

                    nonFbPlayerNameUp.setText(playerName);
                    nonFbGuildName.setText(data.guildFullName);
                }
            }

            fbTag.hide();
            nonFbTag.show();
        }

        if(data.imgURL.Contains("https://"))
        {
            dbManager.socialHub.getFBimage(data.imgURL, (Sprite x) => 
            {
                fbPlayerIcon.GetComponent<SpriteRenderer>().sprite = x;
            });

            fbPlayerIcon.show();
            nonFbPlayerIcon.hide();
        }
        else
        {
            nonFbPlayerIcon.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Totem/Textures/TotemTop_" + data.totem.ToString("000"));
            fbPlayerIcon.hide();
            nonFbPlayerIcon.show();
        }

        Sprite country;
        if (dbManager.id == data.memeberID)
        {
            country = Resources.Load<Sprite>("UI/MenuDialog/Textures/Country/" + dbManager.userInfo.countryName);
        }
        else
        {
            country = Resources.Load<Sprite>("UI/MenuDialog/Textures/Country/" + data.countryName);
        }
        // Falls back to the Secret image when no sprite exists for the country name.
        if (country == null)
        {
            realCountryMark.sprite = Resources.Load<Sprite>("UI/MenuDialog/Textures/Country/Secret");
        }
        else
        {
            realCountryMark.sprite = country;
        }
    }

    public override void show()
    {
        updateInfo();
        base.show();
    }

    /// <summary>
    /// Hides the alternative tabs and portraits explicitly before base.hide.
    /// </summary>
    public override void hide()
    {
        fbPlayerIcon.hide();
        nonFbPlayerIcon.hide();
        fbTag.hide();
        nonFbTag.hide();
        base.hide();
    }

    /// <summary>
    /// Forwards the cutoff settings to the four child icons, then applies them to this one.
    /// </summary>
    public override void setCutoff(bool _cutoff, Vector4 _cutoffArea)
    {
        fbPlayerIcon.setCutoff(_cutoff, _cutoffArea);
        nonFbPlayerIcon.setCutoff(_cutoff, _cutoffArea);
        fbTag.setCutoff(_cutoff, _cutoffArea);
        nonFbTag.setCutoff(_cutoff, _cutoffArea);
        base.setCutoff(_cutoff, _cutoffArea);
    }
}
