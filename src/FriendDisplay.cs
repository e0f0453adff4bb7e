#define ALLOW_NON_FB_FRIEND

using System;
using UnityEngine;
using UnityEngine.UI;

using TMPro;

/// <summary>
/// Friend display.
/// </summary>
public class FriendDisplay : UIIcon
{
	private SocialHub socialHub;
	
	private FriendListPage friendListPage;
	private FriendRecommandPage friendRecommandPage;

	private PvPSelectFriendDialog pvpSelectFriendDialog;
	
	private SpriteRenderer friendIconSpriteRenderer;
	private SpriteRenderer fbFriendIconSpriteRenderer;
	private TextMeshEx friendNameLabel;
	
	private SpriteRenderer countryMark, realCountryMark;
	
	private UILabel levelLabel;
	private TextMeshEx lastOnlineTime, rankPoint;
	
	private UIButton listActionBtn, recommandActionBtn, pvpActionBtn;
	
	private UIIcon friendIcon, fbFriendIcon, fbTag, nonFbTag;
	
	private TextMeshEx fbName, fbFriendName, fbFriendNameUp, fbFriendGuildName,
		nonFbFriendName, nonFbFriendNameUp, nonFbGuildName;

	private FriendInfoObject data;
	
	private FriendDialog.FriendPages currentMode;
	
	//------------------------------------------------
	public void initialize(FriendDialog.FriendPages currentMode, FriendListPage friendListPage, FriendRecommandPage friendRecommandPage, PvPSelectFriendDialog pvpSelectFriendDialog)
	{
		socialHub = DatabaseManager.getRuntime().socialHub;
		
		this.currentMode = currentMode;
		
		this.friendListPage = friendListPage;
		this.friendRecommandPage = friendRecommandPage;

		this.pvpSelectFriendDialog = pvpSelectFriendDialog;
		
		countryMark = transform.Find("CountryMark").GetComponent<SpriteRenderer>();
		
		levelLabel = transform.Find("Level").GetComponent<UILabel>();
		
		listActionBtn =  transform.Find("ListAction").GetComponent<UIButton>();
		recommandActionBtn =  transform.Find("RecommandAction").GetComponent<UIButton>();
		pvpActionBtn =  transform.Find("PvPAction").GetComponent<UIButton>();
		
		friendIcon = transform.Find("FriendIcon").GetComponent<UIIcon>();
		fbFriendIcon = transform.Find("FBFriendIcon").GetComponent<UIIcon>();
		
		friendIconSpriteRenderer = transform.Find("FriendIcon").GetComponent<SpriteRenderer>();
		fbFriendIconSpriteRenderer = transform.Find("FBFriendIcon").GetComponent<SpriteRenderer>();
		
		realCountryMark = transform.Find("RealCountryMark").GetComponent<SpriteRenderer>();
		
		rankPoint = transform.Find("RankPoint").GetComponent<TextMeshEx>();

		lastOnlineTime = transform.Find("LastOnline/Time").GetComponent<TextMeshEx>();
		
		fbTag = transform.Find("FBFriendTag").GetComponent<UIIcon>();
		fbName = transform.Find("FBFriendTag/FBName").GetComponent<TextMeshEx>();
		fbFriendName = transform.Find("FBFriendTag/FriendName").GetComponent<TextMeshEx>();
		fbFriendNameUp = transform.Find("FBFriendTag/FriendNameUp").GetComponent<TextMeshEx>();
		fbFriendGuildName = transform.Find("FBFriendTag/GuildName").GetComponent<TextMeshEx>();
		
		nonFbTag = transform.Find("FriendTag").GetComponent<UIIcon>();
		nonFbFriendName = transform.Find("FriendTag/FriendName").GetComponent<TextMeshEx>();
		nonFbFriendNameUp = transform.Find("FriendTag/FriendNameUp").GetComponent<TextMeshEx>();
		nonFbGuildName = transform.Find("FriendTag/GuildName").GetComponent<TextMeshEx>();

		UIEventListener eventListener;
		
		eventListener = listActionBtn.GetComponent<UIEventListener>();
		eventListener.OnTapDelegateList += new VoidDelegate(this.onListAction);
		eventListener.OnPressEndDelegateList += new VoidDelegate(this.onListAction);
		
		eventListener = recommandActionBtn.GetComponent<UIEventListener>();
		eventListener.OnTapDelegateList += new VoidDelegate(this.onRecommandAction);
		eventListener.OnPressEndDelegateList += new VoidDelegate(this.onRecommandAction);

		eventListener = pvpActionBtn.GetComponent<UIEventListener>();
		eventListener.OnTapDelegateList += new VoidDelegate(this.onPvPAction);
		eventListener.OnPressEndDelegateList += new VoidDelegate(this.onPvPAction);

		hide();
	}
	public void setItem(FriendInfoObject friendData)
	{
		if (data != null && data.showId == friendData.showId)
			return;
			
		data = friendData;
		updateInfo();
	}
	private void updateInfo()
	{
		if (data == null)
			return;

#if ALLOW_NON_FB_FRIEND
		if (data.isFbFriend)
		{
#endif
			//--- fb display
		
			fbName.setText(data.fbName);
			if (string.IsNullOrEmpty(data.guildName))
			{
				fbFriendName.setText(data.name);
				if (fbFriendNameUp != null)
				{
					fbFriendNameUp.setText(string.Empty);
					fbFriendGuildName.setText(string.Empty);
				}
			}
			else
			{
				if (fbFriendNameUp == null)
					fbFriendName.setText(data.name);
				else
				{
					fbFriendName.setText(string.Empty);
					fbFriendNameUp.setText(data.name);
					fbFriendGuildName.setText(data.guildName);
				}
			}
			
			fbTag.show();
			nonFbTag.hide();
#if ALLOW_NON_FB_FRIEND
		}
		else
		{
			//--- non fb display
			
			if (string.IsNullOrEmpty(data.guildName))
			{
				nonFbFriendName.setText(data.name);
				if (nonFbFriendNameUp != null)
				{
					nonFbFriendNameUp.setText(string.Empty);
					nonFbGuildName.setText(string.Empty);
				}
			}
			else
			{
				if (nonFbFriendNameUp == null)
					nonFbFriendName.setText(data.name);
				else
				{
					nonFbFriendName.setText(string.Empty);
					nonFbFriendNameUp.setText(data.name);
					nonFbGuildName.setText(data.guildName);
				}
			}
			
			fbTag.hide();
			nonFbTag.show();
		}
#endif
		//--- common display
		
		if (data.fbImageURL.Contains("https://"))
		{
			fbFriendIconSpriteRenderer.sprite = null;
			friendIcon.hide();
			fbFriendIcon.show();
			
			fbFriendIconSpriteRenderer.transform.localScale = new Vector3(0.36f, 0.36f, 1f);

			socialHub.getFBimage(data.fbImageURL, (Sprite x)=>{ fbFriendIconSpriteRenderer.sprite = x; });
		}
		else
		{
			friendIconSpriteRenderer.sprite = null;
			friendIcon.show();
			fbFriendIcon.hide();
			
			friendIcon.transform.localScale = new Vector3(1.1f, 1.1f, 1f);
			
			friendIconSpriteRenderer.sprite = Resources.Load<Sprite>("Totem/Textures/TotemTop_" + data.totemId.ToString("000"));
		}
		
		Sprite realCM = Resources.Load<Sprite>("UI/MenuDialog/Textures/Country/" + data.countryName);
		if (realCM == null)
			realCountryMark.sprite = Resources.Load<Sprite>("UI/MenuDialog/Textures/Country/Secret");
		else
			realCountryMark.sprite = realCM;
		
		countryMark.sprite = Resources.Load<Sprite>("Totem/Textures/CountryMark_" + data.country.ToString());
		
		levelLabel.text = data.tribalLevel.ToString();

		rankPoint.setText(data.rank.ToString());

		lastOnlineTime.setText(getLastOnlineSTR(data.lastConnectionTime));

		//-------------

		if (pvpSelectFriendDialog != null)
		{
			listActionBtn.hide();
			recommandActionBtn.hide();
			pvpActionBtn.show();
		}
		else
		{
			switch (currentMode)
			{
				case FriendDialog.FriendPages.list:
					listActionBtn.show();
					recommandActionBtn.hide();
					break;

				case FriendDialog.FriendPages.recommand:
					listActionBtn.hide();
					recommandActionBtn.show();
					break;
			}

			pvpActionBtn.hide();
		}
	}

	//---------------------
	public void onRecommandAction(GameObject go)
	{
		DatabaseManager dbManager = DatabaseManager.getRuntime();

		if (data.showId == dbManager.userInfo.showId)
			StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "friendList", "recommand", "addSelfMessage"), dbManager.localeString("dialogs", "confirm")));
		else
			friendRecommandPage.onAction(data);
	}
	public void onListAction(GameObject go)
	{
		friendListPage.onAction(this, data);
	}

	public void onPvPAction(GameObject go)
	{
		pvpSelectFriendDialog.onSelect(data);
	}

	//--------------
	public string getLastOnlineSTR(long time)
	{
		TimeSpan spanTime = new TimeSpan((DatabaseManager.now - time) * TimeSpan.TicksPerMillisecond);
		
		string buffer = string.Empty;
		if (spanTime.TotalDays > 1)
			buffer += Mathf.FloorToInt((float)spanTime.TotalDays).ToString() + "<color=#808080ff>D</color>";
		else
		{
			if (spanTime.TotalHours > 1)
				buffer += spanTime.Hours.ToString() + "<color=#808080ff>H</color>";
			buffer += spanTime.Minutes.ToString() + "<color=#808080ff>M</color>";
		}
		
		return buffer + " AGO";
	}
	
	//---------------------------------------------
	public override void show()
	{
		friendIcon.hide();
		fbFriendIcon.hide();
		
		fbFriendIconSpriteRenderer.sprite = null;
		friendIconSpriteRenderer.sprite = null;
		
		if (data != null)
			updateInfo();
		
		base.show();
	}
	
	public override void hide()
	{
		fbFriendIconSpriteRenderer.sprite = null;
		friendIconSpriteRenderer.sprite = null;
		
		friendIcon.hide();
		fbFriendIcon.hide();
		fbTag.hide();
		nonFbTag.hide();

		listActionBtn.hide();
		recommandActionBtn.hide();
		pvpActionBtn.hide();
		
		base.hide();
	}
	
	public override void setCutoff(bool _cutoff, Vector4 _cutoffArea)
	{
		friendIcon.setCutoff(_cutoff, _cutoffArea);
		fbFriendIcon.setCutoff(_cutoff, _cutoffArea);
		fbTag.setCutoff(_cutoff, _cutoffArea);
		nonFbTag.setCutoff(_cutoff, _cutoffArea);

		listActionBtn.setCutoff(_cutoff, _cutoffArea);
		recommandActionBtn.setCutoff(_cutoff, _cutoffArea);
		pvpActionBtn.setCutoff(_cutoff, _cutoffArea);

		base.setCutoff(_cutoff, _cutoffArea);
	}
}
