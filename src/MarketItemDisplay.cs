/*
 * Shows one market offer, its item, price, discount badge and sold-out state, and sends buy
 * presses to the owning MarketPage. initialize finds every child part by path and must run before
 * setItem or show. Dino pieces get their own name bubble, held open while mouse button 0 is down,
 * while other items use the item display's own bubble.
 */
using UnityEngine;

public class MarketItemDisplay : UIIcon
{
	private DatabaseManager dbManager;
	private MarketPage marketPage;
	
	private TextMeshEx itemDesc1;
	private TextMeshEx itemDesc2;	
	private Animator itemBubble;
	private ItemDisplay itemDisplay;
	private SpriteRenderer resourceIcon;
	private UILabel costLabel;
	private UIButton buyBtn;
	private UIIcon soldoutIcon;
	private UIIcon priceOffIcon;
	private UILabel priceOffLabel;
	
	private bool isShowingInfo;
	private MarketItemInfoObject goods;
	
	// Provide Operations:
	// 1.Init.
	public void initialize(MarketPage marketPage)
	{
		dbManager = DatabaseManager.getRuntime ();
		this.marketPage = marketPage;
		
		// The child paths must match the prefab; a missing child makes GetComponent fail here.
		itemDesc1 = transform.Find ("ItemInfo2/Label1").GetComponent<TextMeshEx>();
		itemDesc2 = transform.Find ("ItemInfo2/Label2").GetComponent<TextMeshEx>();
		itemBubble = transform.Find ("ItemInfo2").GetComponent<Animator>();
		
		itemDisplay = transform.Find ("ItemDisplay").GetComponent<ItemDisplay>();
		itemDisplay.initialize (true, true);
		
		buyBtn = transform.Find ("BuyBtn").GetComponent<UIButton>();
		resourceIcon = buyBtn.transform.Find ("Gold_Small").GetComponent<SpriteRenderer>();
		costLabel = buyBtn.transform.Find ("CostLabel").GetComponent<UILabel>();
		
		soldoutIcon = transform.Find ("icon_soldout").GetComponent<UIIcon>();
		priceOffIcon = transform.Find ("PriceOff").GetComponent<UIIcon>();
		priceOffLabel = priceOffIcon.transform.Find ("Discount").GetComponent<UILabel>();
		
		UIEventListener buyBtnListener = buyBtn.GetComponent<UIEventListener>();
		buyBtnListener.OnTapDelegateList += buy;
		// Tap and press-end both call buy.
		buyBtnListener.OnPressEndDelegateList += buy;
	}
	
	public void setItem(MarketItemInfoObject goods)
	{
		this.goods = goods;
		updateInfo ();
	}
	
	// 2. Update (Called by its own Update())
	private void Update()
	{
		if (isHiding ())
			return;
		
		// Releasing the touch closes the bubble on the next frame it is active.
		if (isShowingInfo && !Input.GetMouseButton (0)) {
			endShowingInfo();
			isShowingInfo = false;
		}
	}
	
	// 3.Update Info.
	private void updateInfo()
	{
		if (goods == null)
			return;
		
		int itemType = goods.item.type;
		
		// Item types 1000 to 1999 are dino pieces; the dino id is the type minus 1000.
		if (1000 <= itemType && itemType < 2000) {
			itemDesc1.setText (dbManager.localeString ("dinos", itemType-1000, "name") + "<p>　<p> ");
			itemDesc2.setText ("　<p> <p>" + string.Format(dbManager.localeString ("dialogs", "dinoPieceDesc"), dbManager.dinoPiecesToDinoRate));
			
			UIEventListener itemDisplayListener = itemDisplay.transform.GetComponent<UIEventListener>();
			// The handler list is cleared before adding, so repeated setItem calls keep exactly
			// one touch handler on the display.
			itemDisplayListener.OnTouchStartDelegateList.Clear();
			itemDisplayListener.OnTouchStartDelegateList += startShowingInfo;
			
		} else {
			itemDesc1.setText (string.Empty);			
			itemDesc2.setText (dbManager.getItemDesc (itemType));
			
			UIEventListener itemDisplayListener = itemDisplay.transform.GetComponent<UIEventListener>();
			itemDisplayListener.OnTouchStartDelegateList.Clear();
			itemDisplayListener.OnTouchStartDelegateList += itemDisplay.showInfoBubble;
		}
		
		itemDisplay.setItem (goods.item);		
		resourceIcon.sprite = dbManager.getItemIcon (goods.resourceType);
		// The discounted price is rounded up, e.g. 150 with a 0.25 discount gives 112.5 and shows
		// 113; the decimal step keeps the product from picking up float error before rounding.
		costLabel.text = Mathf.CeilToInt ((float)((decimal)goods.resourceAmount * (decimal)(1f - goods.discount))).ToString ();
		costLabel.color = dbManager.getCurrencyColor ((DatabaseManager.ItemType)goods.resourceType);
		UILabel.centerWithIcon(resourceIcon.GetComponent<UIIcon>(), costLabel, buyBtn.transform.position + Vector3.back * 0.1f, 0.08f);
		
		// A bought offer's button is disabled, its price is drawn at half alpha and the sold-out
		// icon replaces any discount badge.
		buyBtn.enabled = !goods.bought;
		
		if (goods.bought) {
			resourceIcon.color = new Color(1f, 1f, 1f, 0.5f);
			Color c = costLabel.color;
			c.a = 0.5f;
			costLabel.color = c;
			soldoutIcon.show ();
			priceOffIcon.hide ();
		} else {
			resourceIcon.color = Color.white;
			soldoutIcon.hide ();
			
			if (goods.discount > 0f) {
				// The discount is shown as a whole percent, e.g. 0.25 becomes "25%\nOFF".
				priceOffLabel.text = (goods.discount * 100f).ToString ("#") + "%\nOFF";
				priceOffIcon.show();
			} else {
				priceOffIcon.hide();
			}
		}
	}
	
	// 4.Display the Menu Dialog.
	public override void show()
	{
		updateInfo();
		base.show();
	}
	
	// 5.Hide the Menu Dialog.
	public override void hide()
	{
		soldoutIcon.hide ();
		priceOffIcon.hide ();
		
		endShowingInfo();
		base.hide();
	}
	
	// 6.Wish to Item Option.
	public void buy(GameObject go)
	{
		marketPage.buy (id);
	}
	
	public void showDinoPromote()
	{
		// Only dino pieces can open the promotion; other items are ignored.
		if (1000 <= goods.item.type && goods.item.type < 2000)
			marketPage.showDinoPromote (goods.item.type - 1000);
	}
	
	private void startShowingInfo(GameObject go)
	{
		itemBubble.gameObject.SetActive (true);
		isShowingInfo = true;
	}
	
	private void endShowingInfo()
	{
		// The bubble's animator is restarted at the start of ItemInfoGlow_Go on layer 0 before
		// being deactivated.
		itemBubble.Play ("ItemInfoGlow_Go",0,0);
		itemBubble.gameObject.SetActive (false);
	}	
}
