/*
 * Dialog listing the tribe's people in a horizontal scroll list with three sort buttons and a
 * floating ability-info bubble. Rows call back with a person's id; the dialog stores it in
 * activatedPeopleID and turns on a MenuDialogs switch for refill stamina, go to house or show
 * detail. A sort press stores the pressed button's id in sortingOption, re-highlights the buttons
 * and rebuilds the list, which the scroll adder sorts by that option.
 */
using UnityEngine;

public class PeopleListDialog : UIDialog {

    DatabaseManager dbManager;
    MenuDialogs menuDialogs;


    public AbilityInfo abilityInfo;
    public PeopleListScrollAdder peopleListScrollAdder;
    private bool isAbilityInfoShowing;

    /// <summary>
    /// Written before each MenuDialogs switch is turned on so the step it triggers knows which
    /// person was chosen.
    /// </summary>
    public int activatedPeopleID;

    /// <summary>
    /// 0 sorts by profession, 1 by rank, 2 by stamina, matching btnNames and the scroll adder's
    /// switch.
    /// </summary>
    public int sortingOption = 0;
    public UIButton[] sortingOptionBtns;
    string[] btnNames = { "profession", "rank", "stamina" };

    public override void initialize() {
        dbManager = DatabaseManager.getRuntime();
        menuDialogs = transform.parent.GetComponent<MenuDialogs>();

        abilityInfo.initialize();
        peopleListScrollAdder.initializingAdder();

         transform.Find( "Title" ).GetComponent<TextMeshEx>().setText( dbManager.localeString( "dialogs", "mainMenu", "peopleList" ) );
         
        UIEventListener eventListener;
        eventListener = transform.Find( "ButtonCancel" ).GetComponent<UIEventListener>();
        eventListener.OnTapDelegateList += menuDialogs.exit.turnOn;
        eventListener.OnPressEndDelegateList += menuDialogs.exit.turnOn;
        eventListener = transform.Find( "ButtonBack" ).GetComponent<UIEventListener>();
        eventListener.OnTapDelegateList += menuDialogs.back.turnOn;
        eventListener.OnPressEndDelegateList += menuDialogs.back.turnOn;

        eventListener = peopleListScrollAdder.GetComponent<UIEventListener>();
        // Dragging the list hides the bubble so it does not float over moved rows.
        eventListener.OnDragStartDelegateList += ( GameObject go, Vector2 v ) => {
            hideAbilityInfo();
        };

        for ( int i = 0; i < sortingOptionBtns.Length; i++ ) {
            sortingOptionBtns[i].transform.Find( "Label" ).GetComponent<TextMeshEx>().setText( dbManager.localeString( "dialogs", "peopleList", btnNames[i] ) );
            eventListener = sortingOptionBtns[i].GetComponent<UIEventListener>();
            eventListener.OnTapDelegateList += sortingOptionBtnPressed;
            eventListener.OnPressEndDelegateList += sortingOptionBtnPressed;
            // Button 0 starts disabled as the active sort, matching the default sortingOption of
            // 0.
            if ( i == 0 ) {
                disableLabeledButton( sortingOptionBtns[i] );
            }
            else {
                enableLabeledButton( sortingOptionBtns[i] );
            }
        } 
        hide();
    }

    void Update() {
        // Checked each frame: any release of the primary button while the bubble shows closes it.
        if ( !isHiding() && isAbilityInfoShowing && Input.GetMouseButtonUp( 0 ) ) {
            hideAbilityInfo();
        }
    }

    public void updateInfo() {
        peopleListScrollAdder.updateInfo();
    }

    public void open( bool animated ) {
        isAbilityInfoShowing = false;
        show();
        if ( animated ) {
            gameObject.AddComponent<BouncyEffect>().begin( 0.4f, 1.5f, 1.5f, 0.05f, -0.1f );
            SFXspeaker.play( gameObject, "SE_Fuse", 0.5f );
        }
    }

    public void close() {
        hide();
    }

    public override void show() {
        // The list is rebuilt before the dialog becomes visible.
        updateInfo();
        base.show();
    }

    public override void hide() {
        hideAbilityInfo();
        base.hide();
    }

    public void sortingOptionBtnPressed( GameObject go ) {
        // The tapped button's UIButton.id is used as the sort option, so each button's id must
        // equal its index in sortingOptionBtns for the highlight to land on it.
        sortingOptionBtnPressed( go.GetComponent<UIButton>().id );
    }

    public void sortingOptionBtnPressed( int option ) {
        sortingOption = option;
        for ( int i = 0; i < sortingOptionBtns.Length; i++ ) {
            // The active sort button is disabled and tinted green so it cannot be pressed again;
            // the others are re-enabled in white.
            if ( i == sortingOption ) {
                disableLabeledButton( sortingOptionBtns[i] );
            }
            else {
                enableLabeledButton( sortingOptionBtns[i] );
            }
        }
        updateInfo();
    }

    void disableLabeledButton( UIButton btn ) {
        btn.enabled = false;
        btn.transform.Find( "Label" ).GetComponent<TextMesh>().color = new Color( 0.56f, 1.0f, 0.71f );
    }

    void enableLabeledButton( UIButton btn ) {
        btn.enabled = true;
        btn.transform.Find( "Label" ).GetComponent<TextMesh>().color = new Color( 1.0f, 1.0f, 1.0f );
    }

    public void onRefillStamina( int peopleID ) {
        activatedPeopleID = peopleID;
        menuDialogs.refillStamina.turnOn();
    }

    public void onToHouseBtnPressed( int peopleID ) {
        activatedPeopleID = peopleID;
        menuDialogs.goToHouse.turnOn();
    }

    public void showProfessionInfo( People.Profession profession, Vector3 launchPosition ) {
        // The bubble opens 0.3 units above the touch point.
        abilityInfo.show( dbManager.localeString( "profession", profession.ToString(), "desc" ), launchPosition + Vector3.up * 0.3f );
        isAbilityInfoShowing = true;
    }

    public void hideAbilityInfo() {
        abilityInfo.hide();
        isAbilityInfoShowing = false;
    }

    public void onDetailBtnPressed( int peopleID ) {
        activatedPeopleID = peopleID;
        menuDialogs.showDetail.turnOn();
    }
}
