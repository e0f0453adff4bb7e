/*
 * Hosts the dino exchange tab: it fills the scroll list through its adder, passes exchange
 * requests for rows with enough pieces to the parent MarketDialog, and owns a single name bubble
 * that rows open on touch. The bubble closes when a drag starts on the list, when the page hides,
 * or on the first frame that mouse button 0 is up. The dino id remembered for the bubble is what
 * showDinoPromote hands to the dialog.
 */
using UnityEngine;

public class MarketDinoExchangePage : UIIcon
{		
	private DatabaseManager dbManager;
	private MarketDialog marketDialog;
	
	public MarketDinoExchangeScrollAdder dinoExchangeScrollAdder;
	public MarketDinoExchangeAnimation dinoExchangeAnim;	
	public Animator longPressInfoBubble;
	
	public MarketDinoExchangeDisplay activatedItem;	
	public int currentLongPressDinoID;
	private bool isShowingInfo;
	
	// Provide Operations:
	// 1.Init.
	public void initialize()
	{
		dbManager = DatabaseManager.getRuntime ();
		// The page expects its parent object to carry the MarketDialog it forwards exchanges and
		// promotions to.
		marketDialog = transform.parent.GetComponent<MarketDialog>();
		
		dinoExchangeScrollAdder.initialize (this);
		
		// cancel info bubble.
		UIEventListener dinoExchangeScrollAdderListener = dinoExchangeScrollAdder.GetComponent<UIEventListener>();
		dinoExchangeScrollAdderListener.OnDragStartDelegateList += endShowingInfo;		
	}
	
	// 2.Update (Called by its own Update()).
	private void Update()
	{
		if (isHiding ())
			return;
		
		// Held touches keep the bubble open; the first unheld frame closes it, which is why only
		// Input.GetMouseButton is checked.
		if (isShowingInfo && !Input.GetMouseButton (0)) {
			endShowingInfo(gameObject, Vector2.zero);
		}
	}
	
	// 3.Update Info.
	private void updateInfo()
	{
		dinoExchangeScrollAdder.updateInfo();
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
		endShowingInfo(gameObject, Vector2.zero);
		base.hide();
	}
	
	public void exchangeDino(MarketDinoExchangeDisplay item)
	{
		// Rows below the exchange rate do nothing; the accepted row is kept in activatedItem.
		if (item.data.amount >= dbManager.dinoPiecesToDinoRate) {
			activatedItem = item;
			marketDialog.exchangeDino(item.data);
		}
	}
	
	public void showDinoPromote()
	{
		marketDialog.promoteDinoID = currentLongPressDinoID;
		marketDialog.menuDialogs.showPromote.turnOn();
	}
	
	public void startShowingInfo(Vector3 pos, int itemID)
	{
		// Item types 1000 to 1999 map to dino ids by subtracting 1000, e.g. item 1007 stores dino
		// 7.
		this.currentLongPressDinoID = itemID - 1000;				
		longPressInfoBubble.transform.Find("Label1").GetComponent<TextMeshEx>().setText(dbManager.getItemName(itemID));
		// The bubble is shifted right and slightly down from the row, and moved 2 units toward the
		// camera on z.
		longPressInfoBubble.transform.position = pos + new Vector3(0.65f, -0.05f, -2f);
		longPressInfoBubble.gameObject.SetActive(true);
		isShowingInfo = true;
	}
	
	public void endShowingInfo(GameObject go, Vector2 delta)
	{
		longPressInfoBubble.gameObject.SetActive (false);
		isShowingInfo = false;
	}
}
