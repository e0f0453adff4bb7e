/*
 * Shows the skins of one series one page at a time, with an ability panel and a price block for
 * the centered skin. open must run first: it fills currentSeries and staticIDs, which the scroll
 * adder reads. Whenever the adder centers a page it calls setCenteredSkin, which picks the sale
 * state and redraws the ability panel, price and title. While a discount is shown, Update
 * refreshes the countdown each frame. When the discount has ended, the dialog drops back to the
 * full price.
 */
using UnityEngine;
using System;

public class SkinBrowseDialog : UIDialog {
	private DatabaseManager dbManager;
	private DinoDialogs dinoDialogs;

	[Header("---- Component Handlers ---------------------------")]
	public TextMeshEx title;
	public SkinBrowserScrollAdder skinBrowserScrollAdder;
	public PageHintBarController pageHint;
	[Header("---- Ability Display ------------------------------")]
	public Transform abilityBGtop;
	public Transform abilityBGmid;
	public Transform abilityLabel;
	public SkinAbilityList abilityList;
	[Header("---- 'For Sale' Display ---------------------------")]
	public UIIcon forSaleDispaly;
	public UIIcon forSaleSoulgem;
	public UILabel forSaleCost;
	public UIButton forSaleBtn;
	[Header("---- 'On Sale' Display ----------------------------")]
	public UIIcon onSaleDisplay;
	public UIIcon onSaleOriginSoulgem;
	public UILabel onSaleOriginCost;
	public UIIcon onSaleOriginBtn;
	public UIIcon onSaleSoulgem;
	public UILabel onSaleCost;
	public UIButton onSaleBtn;
	public UILabel onSaleDiscount;
	public TextMeshEx onSaleTime;
	[Header("---- Data -----------------------------------------")]
	public int centeredSkinID;
	public int centeredStaticID;
	public int[] currentSeries;
	public int[] staticIDs;
	/// <summary>
	/// 0 shows no price, 1 the full price, 2 the discounted price; set by setCenteredSkin and
	/// lowered to 1 by updateTime.
	/// </summary>
	public int currentSalingState;


	public SkinBrowseDialog(){}

	public override void initialize(){
		dbManager = DatabaseManager.getRuntime();
		// Needs the dialog to be a child of the object that holds DinoDialogs.
		dinoDialogs = transform.parent.GetComponent<DinoDialogs>();

		skinBrowserScrollAdder.initializingAdder(this);

		abilityLabel.GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs","equipSkin","totalBuff"));
		onSaleDisplay.transform.Find("PriceOffBG/Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs","skinBrowser","onSale"));
		forSaleDispaly.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs","skinBrowser","forSale"));

		UIEventListener listener;

		listener = transform.Find("ButtonCancel").GetComponent<UIEventListener>();
		// Tap and press end both trigger the same action, here and for each button below.
		listener.OnTapDelegateList += dinoDialogs.exit.turnOn;
		listener.OnPressEndDelegateList += dinoDialogs.exit.turnOn;

		listener = transform.Find("ButtonBack").GetComponent<UIEventListener>();
		listener.OnTapDelegateList += dinoDialogs.back.turnOn;
		listener.OnPressEndDelegateList += dinoDialogs.back.turnOn;

		listener = forSaleDispaly.transform.Find("BuyBtn").GetComponent<UIEventListener>();
		listener.OnTapDelegateList += dinoDialogs.purchaseSkin.turnOn;
		listener.OnPressEndDelegateList += dinoDialogs.purchaseSkin.turnOn;

		listener = onSaleDisplay.transform.Find("BuyBtn").GetComponent<UIEventListener>();
		listener.OnTapDelegateList += dinoDialogs.purchaseSkin.turnOn;
		listener.OnPressEndDelegateList += dinoDialogs.purchaseSkin.turnOn;

		hide();
	}

	public void updateInfo(){
		skinBrowserScrollAdder.updateInfo();
	}

	private void updateSkinInfo(){
		// The panel grows with the ability rows. With one row, the list height is 0.32 and height
		// is 0.72, so the middle background is centered at 0.36 and scaled to 60 in y.
		abilityList.setData(dbManager.dinoSkinsStatic[centeredSkinID].skills);
		float height = 0.4f + abilityList.height;
		abilityLabel.localPosition = new Vector3(0,height-0.2f,-0.1f);
		abilityList.transform.localPosition = abilityLabel.localPosition + new Vector3(-0.54f,-0.14f,0);
		abilityBGtop.localPosition = new Vector3(0,height-0.06f,0);
		abilityBGmid.localPosition = new Vector3(0,height*0.5f,0);
		abilityBGmid.localScale = new Vector3(150,(height-0.12f)*100,1);

		DinoSkinStaticInfoObject skinData = dbManager.dinoSkinsStatic[centeredSkinID];
		switch(currentSalingState){
			case 0:
				forSaleDispaly.hide();
				onSaleDisplay.hide();
				break;
			case 1:
				forSaleDispaly.show();
				onSaleDisplay.hide();
				forSaleCost.text = skinData.cost.ToString();
				UILabel.centerWithIcon(forSaleSoulgem,forSaleCost,forSaleBtn.transform.position+Vector3.back*0.1f,0.08f);
				break;
			case 2:
				forSaleDispaly.hide();
				onSaleDisplay.show();
				onSaleOriginCost.text = skinData.cost.ToString();
				UILabel.centerWithIcon(onSaleOriginSoulgem,onSaleOriginCost,onSaleOriginBtn.transform.position+Vector3.back*0.1f,0.08f);
				// The discount is a fraction: a cost of 300 with discount 0.25 shows 225 and
				// "25%\nOFF".
				onSaleCost.text = Mathf.FloorToInt(skinData.cost*(1-skinData.discount)).ToString();
				UILabel.centerWithIcon(onSaleSoulgem,onSaleCost,onSaleBtn.transform.position+Vector3.back*0.1f,0.08f);
				onSaleDiscount.text = (skinData.discount*100).ToString("#")+"%\nOFF";

				updateTime();
				break;
		}

		title.setText(dbManager.localeString("dinos", centeredStaticID.ToString(), "name"));
	}

	private void Update(){
		if(isHiding()){return;}

		if(currentSalingState==2){updateTime();}
	}

	private void updateTime(){
		DinoSkinStaticInfoObject skinData = dbManager.dinoSkinsStatic[centeredSkinID];
		// Times are treated as milliseconds; one millisecond is 10000 TimeSpan ticks.
		TimeSpan restTime = new TimeSpan((skinData.discountEndTime-DatabaseManager.now)*10000);
		// After expiry the state falls to 1 and the panel is redrawn at full price; Update then
		// stops calling here, because it only does so in state 2.
		if(skinData.discountEndTime<DatabaseManager.now){
			currentSalingState = 1;
			updateSkinInfo();
		}else if(restTime.Days>1){
			onSaleTime.setText(string.Format(dbManager.localeString("dialogs","skinBrowser","countdown"),restTime.Days));
		}else{
			onSaleTime.setText(UILabel.getTimeLeftString(skinData.discountEndTime-DatabaseManager.now));
		}
	}

	public void open(bool animated,int skinID,int[] series){
		centeredSkinID = -1;
		currentSeries = series;
		// Swaps the requested skin to the front so the reset scroll lands on it; the caller's
		// array is changed too, as it is the same array object.
		int index = Array.FindIndex(series,x=>x==skinID);
		int temp = series[index];
		series[index] = series[0];
		series[0] = temp;

		// Runs parallel to series and holds the dino that owns each skin, or -1.
		staticIDs = new int[series.Length];
		for(index=0;index<staticIDs.Length;index++){
			staticIDs[index] = findDinoBySkin(series[index]);
		}
		// Rebuilds the pages and snaps to the first one, which calls setCenteredSkin.
		skinBrowserScrollAdder.resetScroll();
		show();
		if(animated){
			gameObject.AddComponent<BouncyEffect>().begin(0.4f,1.5f,1.5f,0.05f,-0.1f);
			SFXspeaker.play(gameObject,"SE_Fuse",0.5f);
		}
	}

	/// <summary>
	/// Scans dino IDs 0 to 999 in order and returns the first whose available skins include skinID,
	/// or -1 if none does.
	/// </summary>
	private int findDinoBySkin(int skinID){
		int dinoStaticID = -1;
		for(int i=0;i<1000;i++){
			if(!dbManager.dinoSettings.ContainsKey(i)){continue;}
			if(dbManager.dinoSettings[i].availableSkinIdList.FindIndex(x=>x==skinID)>=0){
				dinoStaticID = i;
				break;
			}
		}
		return dinoStaticID;
	}

	public void close(){
		hide();
	}

	public override void show(){
		updateInfo();
		base.show();
	}

	public override void hide(){
		pageHint.hide();
		forSaleDispaly.hide();
		onSaleDisplay.hide();
		base.hide();
	}

	public void setCenteredSkin(int centeredSkinID,int centeredStaticID){
		this.centeredSkinID = centeredSkinID;
		this.centeredStaticID = centeredStaticID;

		DinoSkinStaticInfoObject skinData = dbManager.dinoSkinsStatic[centeredSkinID];
		currentSalingState = 0;
		// A skin is for sale only if it is unowned, has a positive cost and its sale has not
		// ended. A running discount above zero raises it to state 2.
		if(!dbManager.possessDinoSkinsList.Contains(centeredSkinID) && skinData.cost>0 && skinData.sellEndTime>DatabaseManager.now){
			currentSalingState = 1;
			if(skinData.discount>0 && skinData.discountEndTime>DatabaseManager.now){
				currentSalingState = 2;
			}
		}

		updateSkinInfo();
	}
}
