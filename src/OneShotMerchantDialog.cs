/*
 * Confirmation dialog for a one-off merchant offer: it shows an avatar with a line of text, the
 * offered item and its price, and records the player's answer in result. open sets result to -1
 * and the OK and cancel buttons set it to 1 or 0, so the caller reads result after open to learn
 * the answer. The OK button is disabled when the player's points of the price's currency are below
 * the cost.
 */
using UnityEngine;

public class OneShotMerchantDialog : UIDialog {

    DatabaseManager dbManager;


    public Villager avatar;
    public ItemDisplay itemDisplay;
    public TextMeshEx label;

    public UIButton okBtn;
    public UIButton cancelBtn;

    public SpriteRenderer resourceIcon;
    public UILabel costLabel;

    
    /// <summary>
    /// -1 while unanswered, 1 after OK, 0 after cancel.
    /// </summary>
    public int result;


    #region Public
	
    public override void initialize() {

        dbManager = DatabaseManager.getRuntime();

	    itemDisplay.initialize(true, false);
	    UIEventListener eventListener = itemDisplay.GetComponent<UIEventListener>();
	    // Touching the item starts its info bubble.
	    eventListener.OnTouchStartDelegateList += itemDisplay.showInfoBubble;


        eventListener = okBtn.GetComponent<UIEventListener>();
        eventListener.OnTapDelegateList += yes;
        eventListener.OnPressEndDelegateList += yes;


        eventListener = cancelBtn.GetComponent<UIEventListener>();
        eventListener.OnTapDelegateList += no;
        eventListener.OnPressEndDelegateList += no;


        hide();
    }

    public void open( bool animated, People avatarSetting, string punchline, OneShotMerchant item ) {
        // The avatar is built from a new People made from avatarSetting, with body set to 0.
        People tmpPeople = new People( avatarSetting );
        tmpPeople.avatar.body = 0;
        avatar.gameObject.SetActive( true );

        avatar.initialize( tmpPeople, 0, true );
        avatar.setCutoff( true, new Vector4( -1000.0f, avatar.transform.position.y + 0.4f, 2000.0f, 500.0f ) );

        label.setText( punchline );
        itemDisplay.setItem( new ItemInfoObject( item.itemID, item.amount, 1.0f ) );
        resourceIcon.sprite = dbManager.getItemIcon( item.resourceType );
        costLabel.text = item.cost.ToString();
        Color color = dbManager.getCurrencyColor( (DatabaseManager.ItemType)item.resourceType );
        bool isAffordable = true;
        // Only resource types 3 and 4 are checked, against summonPoint and friendlyPoint; any
        // other type counts as affordable. E.g. type 3 costing 50 with 40 summon points leaves the
        // icon and cost label at half alpha and OK disabled.
        if ( item.resourceType == 3 ) {
            isAffordable = ( dbManager.tribeInfo.summonPoint >= item.cost );
        }
        else if ( item.resourceType == 4 ) {
            isAffordable = ( dbManager.tribeInfo.friendlyPoint >= item.cost );
        }
        if ( isAffordable ) {
            resourceIcon.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
        }
        else {
            resourceIcon.color = new Color( 1.0f, 1.0f, 1.0f, 0.5f );
            color.a = 0.5f;
        }
        costLabel.color = color;
        okBtn.enabled = isAffordable;
        // Icon and cost are centred together on the OK button, 0.1 in front of it.
        UILabel.centerWithIcon( resourceIcon.GetComponent<UIIcon>(), costLabel,
            okBtn.transform.position + new Vector3( 0.0f, 0.0f, -0.1f ), 0.08f );

        // Reset before showing so an answer from an earlier opening is not read as this one.
        result = -1;

        show();
        if ( animated ) {
            gameObject.AddComponent<BouncyEffect>().begin( 0.4f, 1.5f, 1.5f, 0.05f, -0.1f );
            SFXspeaker.play( gameObject, "SE_Fuse", 0.5f );
        }
    }

    public void close() {
        hide();
    }

    public override void hide() {
        // The avatar is deactivated with the dialog; open activates it again.
        avatar.gameObject.SetActive( false );
        base.hide();
    }

    #endregion

    #region Private

    public void yes( GameObject go ) {
        result = 1;
    }

    public void no( GameObject go ) {
        result = 0;
    }

    #endregion
}
