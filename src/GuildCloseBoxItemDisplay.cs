/*
 * One icon in the close-box grid, for the pool entry at its display id. initialize loads the
 * dino's picture, star level and localised name, then hides the icon. updateInfo shows the
 * remaining count and a black overlay when none is left. Touching the icon opens a name bubble
 * that Update closes when the mouse button is released.
 */
using UnityEngine;

public class GuildCloseBoxItemDisplay : UIIcon {
	
	private DatabaseManager dbManager;
	
	private SpriteRenderer dinoImage;
	
	private UIIcon sellOutBlackImage;
	
	private UILabel starLevelLabel;
	private UILabel amountNumberLable;
	
	private UIIcon infoBubble;
	private TextMeshEx itemLabel;
	
	private int amount;
	private bool isShowInfo;
	
	private GuildStaticAltarCloseBox staticAltarCloseBoxInfo;

	public void initialize(int displayID)
	{
		id = displayID;
		dbManager = DatabaseManager.getRuntime ();
		
		dinoImage = GetComponent<SpriteRenderer> ();
		sellOutBlackImage = transform.Find ("blackImage").GetComponent<UIIcon> ();
	
		starLevelLabel = transform.Find ("starLevel").GetComponent<UILabel> ();
		amountNumberLable = transform.Find ("amount").GetComponent<UILabel> ();
		
		// displayID indexes the static close-box list, so it must lie within that list's range.
		staticAltarCloseBoxInfo = dbManager.guildStaticAltarDevoteInfo.altarDevoteCloseBox [id];

		DinoStaticInfoObject dinoStaticInfo = dbManager.dinoSettings [staticAltarCloseBoxInfo.dinoId];
		dinoImage.sprite = Resources.Load<Sprite>("Dino/Icons/DinoPick_No" + dinoStaticInfo.defaultSkinId.ToString ());
		starLevelLabel.text = dinoStaticInfo.starLevel.ToString ();

		infoBubble = transform.Find ("ItemInfo").GetComponent<UIIcon> ();
		itemLabel = infoBubble.transform.Find ("Label").GetComponent<TextMeshEx> ();
		itemLabel.setText (dbManager.localeString ("dinos", staticAltarCloseBoxInfo.dinoId, "name"));

		TextMeshEx leftText = transform.Find ("left").GetComponent<TextMeshEx> ();
		leftText.setText (dbManager.localeString ("dialogs", "guildAltarCloseBox", "left"));

		hideInfoBubble ();
		
		UIEventListener listener = GetComponent<UIEventListener>();
		listener.OnTouchStartDelegateList += showInfoBubble;
		hide ();
	}
		
	private void Update() {
		// mouse touch start trigger is to smaller than the icon, use OnTouch is triggered many times
		// so, the Show/Hide is handled here
		
		if (!isHiding () && isShowInfo) {
			if(Input.GetMouseButtonUp(0)) {
				hideInfoBubble ();
			}
		}
	}
	
	public void updateInfo () {
		GuildCloseBoxItemInfoObjec existInfo = dbManager.guildCloseBoxItemList.Find (x => x.dinoId == staticAltarCloseBoxInfo.dinoId);
		// An entry missing from the live pool counts as 0, so the icon is shown as sold out.
		amount = existInfo == null ? 0 : existInfo.amount;
		if (amount == 0) {
			sellOutBlackImage.show ();
		} else {
			sellOutBlackImage.hide ();
		}
		amountNumberLable.text = amount.ToString ();
		
	}

	public override void show ()
	{
		base.show ();
		updateInfo ();
		hideInfoBubble ();
	}

	public override void hide ()
	{
		base.hide ();
		// The overlay is hidden along with the icon; show calls updateInfo again, which restores
		// the overlay when the count is 0.
		sellOutBlackImage.hide ();
		hideInfoBubble ();
	}

	public override void setCutoff (bool _cutoff, Vector4 _cutoffArea)
	{
		base.setCutoff (_cutoff, _cutoffArea);
		// Forwarded so that the overlay is clipped to the same area as the icon.
		sellOutBlackImage.setCutoff (_cutoff, _cutoffArea);
	}

	public void showInfoBubble (GameObject go)
	{
		infoBubble.show ();
		// Only marks the bubble as open; closing it is left to Update.
		isShowInfo = true;
	}

	private void hideInfoBubble()
	{
		infoBubble.hide ();
		isShowInfo = false;
	}
}
