/*
 * Shows one dino-piece stack in the exchange list: the dino's icon, name, stars and abilities, a
 * pieces/rate progress bar, and an exchange button that is enabled only once the pieces reach the
 * rate. initialize must run before setData, because updateInfo reads the database reference it
 * stores. A button press is passed to the owning page's exchangeDino, and touching the icon asks
 * that page to open its name bubble at this row. startExchangeAnimation greys the button while the
 * page's shared animation plays, then refreshes the row and bounces its center.
 */
using System.Collections;
using UnityEngine;

public class MarketDinoExchangeDisplay : UIIcon
{
	private DatabaseManager dbManager;
	private MarketDinoExchangePage dinoExchangePage;
	
	private MarketDinoExchangeAnimation anim;
	
	[Header("---- Components -----------------------------------")]
	public UIIcon center;
	public SpriteRenderer icon;
	public TextMeshEx dinoNameLabel;
	public StarDisplay starDisplay;
	public DinoAbilityDesc dinoAbilityDesc;
	public HealthBar progressBar;
	public UILabel progressLabel;
	public UIButton exchangeBtn;
    
	[Header("---- Data -----------------------------------------")]
	public ItemInfoObject data;
	
	public void initialize(MarketDinoExchangePage dinoExchangePage)
	{
		dbManager = DatabaseManager.getRuntime ();
		this.dinoExchangePage = dinoExchangePage;
		// The animation object belongs to the page, so every row on that page drives the same
		// instance.
		anim = dinoExchangePage.dinoExchangeAnim;	
		
		dinoAbilityDesc.initialize(false);
		progressBar.initialize(1.0f);
		
		// exchange btn.
		exchangeBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "shop", "exchange"));
		UIEventListener exchangeBtnListener = exchangeBtn.GetComponent<UIEventListener>();
		// Tap and press-end are both routed to the same handler.
		exchangeBtnListener.OnTapDelegateList += onExchangeBtnPressed;
		exchangeBtnListener.OnPressEndDelegateList += onExchangeBtnPressed;
		
		// inherits info bubble procedure from missionBtnList
		UIEventListener iconListener = icon.GetComponent<UIEventListener>();
		iconListener.OnTouchStartDelegateList += startShowingInfo;
	}
	
	public void setData(ItemInfoObject data)
	{
		// Only item types 1000 to 1999 are dino pieces; any other type is ignored and leaves the
		// previous data and display unchanged.
		if (data.type < 1000 || 2000 <= data.type) {
			return;
		}
		
		this.data = data;
		updateInfo ();
	}
	
	private void updateInfo()
	{
		if (data == null)
			return;

		// The dino settings index is the item type minus 1000, e.g. type 1005 reads
		// dinoSettings[5].
		DinoStaticInfoObject dino = dbManager.dinoSettings [data.type - 1000];
		// The skin id is zero-padded to five digits, so skin 12 loads "DinoPick_No00012".
		icon.sprite = Resources.Load<Sprite> ("Dino/Icons/DinoPick_No" + dino.defaultSkinId.ToString("00000"));
		dinoNameLabel.setText (dbManager.localeString ("dinos", dino.id, "name"));
		// The second argument is how many stars are left to reach the maximum, not the maximum
		// itself.
		starDisplay.show (dino.starLevel, Dino.getMaxStarLevel(dino.id, dbManager) - dino.starLevel);
		
		dinoAbilityDesc.setDino (dino);
		progressLabel.text = data.amount.ToString () + "/" + dbManager.dinoPiecesToDinoRate.ToString ();
		
		// With 4 pieces and a rate of 10 the bar shows 0.4 and the button is greyed; at 10 or more
		// the bar is full and the button turns white.
		if (data.amount < dbManager.dinoPiecesToDinoRate)
        {
			progressBar.setHPimmed((float)data.amount / (float)dbManager.dinoPiecesToDinoRate);
			UIButton.disableLabeledButton(exchangeBtn, exchangeBtn.transform.Find("Label").GetComponent<UILabel>(), new Color(0.5f, 0.5f, 0.5f, 1f));
		}
		else
        {
			progressBar.setHPimmed(1f);
			UIButton.enableLabeledButton(exchangeBtn, exchangeBtn.transform.Find("Label").GetComponent<UILabel>(), Color.white);
		}
	}
	
	public override void show ()
	{
		updateInfo ();
		progressBar.show ();
		base.show ();
	}
	
	public override void hide ()
	{
		starDisplay.hide ();
		progressBar.hide ();
		base.hide ();
	}
	
	public override void setCutoff(bool _cutoff, Vector4 _cutoffArea)
	{	
		starDisplay.setCutoff (_cutoff, _cutoffArea);
		progressBar.setCutoff (_cutoff, _cutoffArea);
		base.setCutoff (_cutoff, _cutoffArea);
	}
    
	public void onExchangeBtnPressed(GameObject go)
	{
		dinoExchangePage.exchangeDino (this);
	}
	
	public IEnumerator startExchangeAnimation()
	{
		int rate = dbManager.dinoPiecesToDinoRate;
		
		// The animation's first count is amount plus rate and its step is the rate, e.g. 3 pieces
		// left and a rate of 10 gives 13 and 10.
		anim.start (transform.position, data.amount + rate, rate);
		progressLabel.hide ();
		UIButton.disableLabeledButton(exchangeBtn, exchangeBtn.transform.Find("Label").GetComponent<UILabel>(), new Color(0.5f, 0.5f, 0.5f, 1f));
		
		// Polls once per frame until the shared animation stops, so the row refresh happens after
		// it ends.
		while (anim.isPlaying)
			yield return null;
		
		updateInfo ();
		progressLabel.show ();
		// A new BouncyEffect component is added to the center on every call.
		center.gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
        yield return new WaitForSeconds (0.1f);
		
	}
	
	public void startShowingInfo(GameObject go)
	{
		dinoExchangePage.startShowingInfo (transform.position, data.type);
	}
}
