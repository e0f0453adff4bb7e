/*
 * One row in the notification list, showing a single PvP defence log. It displays the attacker's
 * level, name, guild, country marks and avatar, how long ago the attack happened, a win or lose
 * background, and the coin or rank change. The scroll adder calls initialize with the owning
 * dialog, then setItem, then updateInfo and endRollAnim. updateInfo leaves a sign prefix in the
 * amount label, and endRollAnim appends the number to it. Pressing revenge first waits on the
 * weekly reset check, then passes the log to the dialog.
 */
using System.Collections;
using UnityEngine;

public class PvPNotificationDisplay : UIIcon {
	private DatabaseManager dbManager;

	//--- property Inspector ------------------------------------------------------------
    private UILabel attackerLevelLabel;
    private TextMeshEx attackNameLabel;       
    public TextMeshEx guildNameLabel;         
    private SpriteRenderer countryMark;       
    private SpriteRenderer realCountryMark;   
    private UILabel timeLabel;                
    private UILabel resultAmount;             
    private UIButton revengeBtn;              
	public SpriteRenderer bg;                 
	public UIIcon coinIcon;                   
	public UIIcon rankIcon;                   
	//--- AttackerIcon -----
	private UIIcon attackerFBIcon;                     
	private UIIcon attackerIcon;                              
	private SpriteRenderer attackerFBIconSpriteRender;
	private SpriteRenderer attackerIconSpriteRender;  

	//--- Resource Link ----------
	[Header ("---- Resource Link --------------------------------")]
	public Sprite winSprite = null;
	public Sprite loseSprite = null;
	//-----------------------------------------------------------------------------------
	private SocialHub socialHub;
	private PvPNotificationDialog pvpNotificationDialog;
	private PvPlogSummaryInfoObject data;
	//-----------------------------------------------------------------------------------
	private Color plusColor = new Color (187.0f / 255.0f, 1, 1.0f / 255.0f);
	private Color minusColor = new Color (1, 1.0f / 255.0f, 43.0f / 255.0f);

	//-----------------------------------------------------------------------------------
	public void initialize (PvPNotificationDialog pvpNotificationDialog) {
		dbManager = DatabaseManager.getRuntime ();
		socialHub = DatabaseManager.getRuntime ().socialHub;
		this.pvpNotificationDialog = pvpNotificationDialog;

		attackerLevelLabel = transform.Find ("AttackerLevel").GetComponent<UILabel> ();
		attackNameLabel = transform.Find ("AttackerName").GetComponent<TextMeshEx> ();
		countryMark = transform.Find ("CountryMark").GetComponent<SpriteRenderer> ();
		realCountryMark = transform.Find ("RealCountryMark").GetComponent<SpriteRenderer> ();
		timeLabel = transform.Find ("Time").GetComponent<UILabel> ();
		resultAmount = transform.Find ("resultAmount").GetComponent<UILabel> ();
		revengeBtn = transform.Find ("Revenge").GetComponent<UIButton> ();
		revengeBtn.transform.Find ("Label").GetComponent<TextMeshEx> ().setText (dbManager.localeString ("dialogs", "revenge"));

		resultAmount.text = "0";

		//--- AttackerIcon  -----
		attackerFBIcon = transform.Find ("AttackerFBIcon").GetComponent<UIIcon> ();
		attackerFBIconSpriteRender = attackerFBIcon.transform.GetComponent<SpriteRenderer> ();
		attackerIcon = transform.Find ("FriendIcon").GetComponent<UIIcon> ();
		attackerIconSpriteRender = attackerIcon.transform.GetComponent<SpriteRenderer> ();
		//----
		UIEventListener btn = revengeBtn.GetComponent<UIEventListener> ();
		// Both tap and press-end are wired to the same handler, so one gesture can raise both.
		btn.OnTapDelegateList += startRevenge;
		btn.OnPressEndDelegateList += startRevenge;

		hide ();
	}
	//-----------------------------------------------------------------------------------
	public void setItem (PvPlogSummaryInfoObject data) {
		this.data = data;
	}
	//-----------------------------------------------------------------------------------
	public IEnumerator rollAnim () {
		int curDefAddPoint = data.isRaidMode () ?
			data.defAddCoin : 
			data.defAddRank;

		float t = 0.9f;
		float point = 0;
		float pointRate = curDefAddPoint / t;

		resultAmount.text = "0";
		if (data.defAddCoin < 0) {
			resultAmount.color = minusColor;
		} else {
			resultAmount.color = plusColor;
		}

		while (t > 0) {
			point += pointRate * Time.deltaTime;
			resultAmount.text = Mathf.FloorToInt (point).ToString ();

			t -= Time.deltaTime;
			yield return null;	
		}

		resultAmount.text = curDefAddPoint.ToString ();
	}
	//-----------------------------------------------------------------------------------
	public void updateInfo () {
		//---- set bg --------------------------------------------------------
		if (data == null) {
			return;
		}

		if (data.result == 1) {
			bg.sprite = loseSprite;
		} else {
			bg.sprite = winSprite;
		}

		//---- set for animation ---------------------------------------------
		resultAmount.text = string.Empty;
		// A negative coin or rank turns the row minusColor with no prefix, since the number brings
		// its own minus sign. Otherwise the label starts with "+". For example, a raid log with
		// defAddCoin 30 ends as "+30" after endRollAnim, and a rank log with defAddRank -5 ends as
		// "-5".
		if (data.defAddCoin < 0 || data.defAddRank < 0) {
			resultAmount.color = minusColor;
		} else {
			resultAmount.color = plusColor;
			resultAmount.text = "+";
		}
		//---- set left top coin / rank icon ---------------------------------
		if (data.isRaidMode ()) {
			coinIcon.show ();
			rankIcon.hide ();
		} else {
			coinIcon.hide ();
			rankIcon.show ();
		}
		//---- set attacker info ---------------------------------------------
		attackerLevelLabel.text = data.opponentLv.ToString ();
		attackNameLabel.setText (data.opponentName);
		guildNameLabel.text = data.opponentGuildName;
		// opponentCountry is formatted with no padding, while an unknown country name falls back
		// to the Secret sprite instead of leaving the mark empty.
		countryMark.sprite = Resources.Load<Sprite> ("Totem/Textures/CountryMark_" + data.opponentCountry.ToString ("0"));
		Sprite country = Resources.Load<Sprite> ("UI/MenuDialog/Textures/Country/" + data.opponentCountryName);
		if (country == null) {
			country = Resources.Load<Sprite> ("UI/MenuDialog/Textures/Country/Secret");
		}
		realCountryMark.sprite = country;

		timeLabel.text = UILabel.getTimePastString (DatabaseManager.now - data.startTime);

		//---- update revenge button -----------------------------------------
		if (data.revengeCost < 0) {
			revengeBtn.enabled = false;
			revengeBtn.transform.Find ("Label").GetComponent<TextMesh> ().color = new Color (0.5f, 0.5f, 0.5f, 1.0f);
		} else {
			revengeBtn.enabled = true;
			revengeBtn.transform.Find ("Label").GetComponent<TextMesh> ().color = new Color (1, 1, 1, 1);
		}
		//---- set attacker icon ---------------------------------------------
		if (data.opponentImage.Contains ("https://")) {
			//--- fb ---------------------
			attackerFBIconSpriteRender.sprite = null;
			attackerIcon.hide ();
			attackerFBIcon.show ();
			attackerFBIcon.transform.localScale = new Vector3 (0.36f, 0.36f, 1.0f);

			socialHub.getFBimage (data.opponentImage, x=> { attackerFBIconSpriteRender.sprite = x; });
		} else {
			attackerIconSpriteRender.sprite = null;
			attackerIcon.show ();
			attackerFBIcon.hide ();
			attackerIcon.transform.localScale = new Vector3 (1.1f, 1.1f, 1.1f);
			attackerIconSpriteRender.sprite = Resources.Load<Sprite> ("Totem/Textures/TotemTop_" + data.opponentTotemId.ToString ("000"));
		}
	}
	//-----------------------------------------------------------------------------------
	public void endRollAnim () {
		if (data.isRaidMode ()) {
			resultAmount.text += data.defAddCoin.ToString ();
		} else {
			resultAmount.text += data.defAddRank.ToString ();
		}
	}
	//-----------------------------------------------------------------------------------
	private void startRevenge (GameObject go) {
		StartCoroutine (checkWeeklyResetTime ());
	}
	//-----------------------------------------------------------------------------------
	//-----------------------------------------------------------------------------------
	private IEnumerator checkWeeklyResetTime () {
		bool isBillingTime = false;
		yield return StartCoroutine (dbManager.checkResetTime (r => { isBillingTime = r; }));
        if (isBillingTime)
            yield break;
		//--------------------------------------------------------------------
		pvpNotificationDialog.startRevenge (data);
	}
	//-----------------------------------------------------------------------------------
	//-----------------------------------------------------------------------------------
	public override void hide () {
		attackerFBIcon.hide ();
		attackerIcon.hide ();
		coinIcon.hide ();
		rankIcon.hide ();
		base.hide ();
	}
	//-----------------------------------------------------------------------------------
	public override void setCutoff (bool _cutoff, Vector4 _cutoffArea) {
		attackerFBIcon.setCutoff (_cutoff, _cutoffArea);
		attackerIcon.setCutoff (_cutoff, _cutoffArea);
		coinIcon.setCutoff (_cutoff, _cutoffArea);
		rankIcon.setCutoff (_cutoff, _cutoffArea);
		base.setCutoff (_cutoff, _cutoffArea);
	}
}
