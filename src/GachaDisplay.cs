/*
 * Renders one gacha draw entry: title, description, a subtitle that may be replaced by a
 * star-range image, and single and batch summon buttons that show the cost in the draw's currency.
 * setData stores the DrawData and redraws, and show redraws again, so setData must be called
 * before the first show. The batch button and its backdrop are shown and hidden separately, so
 * cutoff and hide are passed to them explicitly.
 */
using UnityEngine;


public class GachaDisplay : UIIcon {

	/// <summary>
	/// Database management which deals with loading and saving of databse
	/// </summary>
	DatabaseManager dbManager;

	
	[Header("---- Component Handlers ---------------------------")]
	
	
	public TextMeshEx title;
	
	public SpriteRenderer titleImg;

	public TextMeshEx subtitle;
	
	public SpriteRenderer subtitleImg;
	
	public TextMeshEx descLbl;
	
	public SpriteRenderer background;
	
	public UIIcon summon1ResourceIcn;
	
	public UILabel summon1ResourceLbl;
	
	public UIButton summon1Btn;
	
	public UIIcon summon10ResourceIcn;
	
	public UILabel summon10ResourceLbl;
	
	public UIButton summon10Btn;
	
	public UIIcon summon10BG;
	
	public TextMeshEx summon10Lbl;
	
	
	[Header("---- Resource Links -------------------------------")]
	
	public Sprite soulgemBG;
	public Sprite friendPtBG;
	public Sprite coinBG;
	public Sprite specialBG;

	public Sprite oneToFourStartIcn;
	public Sprite threeToFiveStarIcn;
	public Sprite FiveToFiveStarIcn;

	public DrawData data{get; private set;}
	

	public void initialize(GachaPage gachaPage){
		dbManager = DatabaseManager.getRuntime();
		
		// The single-summon label is fixed and is set once here; the batch label depends on the
		// draw and is set in updateInfo.
		transform.Find("Summon1BG/Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "gacha", "get1"));

		//---summon1
		UIEventListener listener = summon1Btn.GetComponent<UIEventListener>();
		// Tap and press-end both call purchase; GachaPage tells the two buttons apart by their
		// UIComponent id.
		listener.OnTapDelegateList += gachaPage.purchase;
		listener.OnPressEndDelegateList += gachaPage.purchase;

		//---summon10
		listener = summon10Btn.GetComponent<UIEventListener>();
		listener.OnTapDelegateList += gachaPage.purchase;
		listener.OnPressEndDelegateList += gachaPage.purchase;
	}

	public void setData(DrawData drawData) {
		data = drawData;
		updateInfo();
	}

	public void updateInfo(){
		titleImg.sprite = dbManager.getItemIcon(data.iconID);
		title.setText(data.title);

		descLbl.setText(data.desc);

		// The marker tags are checked in this order. When one is found, the subtitle text is
		// cleared and the matching star sprite is shown in its place.
		if(data.subtitle.Contains("<img=1to4star>")) {
			subtitle.setText(string.Empty);
			subtitleImg.sprite = oneToFourStartIcn;
		} else if(data.subtitle.Contains("<img=3to5star>")) {
			subtitle.setText(string.Empty);
			subtitleImg.sprite = threeToFiveStarIcn;
		} else if(data.subtitle.Contains("<img=5to5star>")) {
			subtitle.setText(string.Empty);
			subtitleImg.sprite = FiveToFiveStarIcn;
		} else {
			subtitle.setText(data.subtitle);
			subtitleImg.sprite = null;
		}

		//--- Single Summon Update
		summon1ResourceIcn.GetComponent<SpriteRenderer>().sprite = dbManager.getItemIcon(data.resourceType);
		summon1ResourceLbl.text = data.cost.ToString();
		summon1ResourceLbl.color = dbManager.getCurrencyColor((DatabaseManager.ItemType)data.resourceType);
		
		// Centres the currency icon and the cost label on the button, 0.1 back in z and passing
		// 0.08, then nudges both down by small fixed offsets.
		UILabel.centerWithIcon(
			summon1ResourceIcn,
			summon1ResourceLbl,
			summon1Btn.transform.position + Vector3.back * 0.1f,
			0.08f
		);
		
		summon1ResourceIcn.transform.localPosition += Vector3.down * 0.01f;
		summon1ResourceLbl.transform.localPosition += Vector3.down * 0.03f;

		//--- Summon 10 Update
		summon10ResourceIcn.GetComponent<SpriteRenderer>().sprite = dbManager.getItemIcon(data.resourceType);
		summon10ResourceLbl.text = data.batchCost.ToString();
		summon10ResourceLbl.color = dbManager.getCurrencyColor((DatabaseManager.ItemType)data.resourceType);
		
		UILabel.centerWithIcon(
			summon10ResourceIcn,
			summon10ResourceLbl,
			summon10Btn.transform.position + Vector3.back * 0.1f,
			0.08f
		);
		
		summon10ResourceIcn.transform.localPosition += Vector3.down * 0.01f;
		summon10ResourceLbl.transform.localPosition += Vector3.down * 0.03f;

		// A negative batch cost means the draw has no batch summon, so that button and its
		// backdrop are hidden.
		if(data.batchCost < 0){
			summon10Btn.hide();
			summon10BG.hide();
		}else{
			// The localised text is a format string whose first placeholder receives batchAmount.
			summon10BG.transform.Find("Label").GetComponent<TextMeshEx>().setText(string.Format(dbManager.localeString("dialogs", "gacha", "get10"), data.batchAmount));
			
			summon10Btn.show();
			summon10BG.show();
		}
		
		// A positive icon id takes precedence and selects the special background. Otherwise the
		// currency chooses it, with the friend-point background used for any other type.
		if(data.iconID > 0){
			background.sprite = specialBG;
		}else if(data.resourceType == (int)DatabaseManager.ItemType.soulGem){
			background.sprite = soulgemBG;
		}else if(data.resourceType == (int)DatabaseManager.ItemType.coin){
			background.sprite = coinBG;
		}else{
			background.sprite = friendPtBG;
		}
	}

	public override void setCutoff(bool _cutoff, Vector4 _cutoffArea){
		summon10Btn.setCutoff(_cutoff, _cutoffArea);
		summon10BG.setCutoff(_cutoff, _cutoffArea);
		base.setCutoff(_cutoff, _cutoffArea);
	}

	public override void show(){
		updateInfo();
		base.show();
	}
	
	public override void hide(){
		summon10Btn.hide();
		summon10BG.hide();
		base.hide();
	}
}
