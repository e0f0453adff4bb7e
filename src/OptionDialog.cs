/*
 * Options screen with switches for sound effects and music, plus rename, log out and
 * account-binding buttons. initialize finds the children by hierarchy path and wires each to a
 * handler; open snapshots gameSettings so close can push member data when the settings differ.
 * Rename and logout run as coroutines over other dialogs. Binding runs as a chain of GFManager
 * events: each handler removes itself before subscribing the next step, and the connecting splash
 * covers the whole chain.
 */
using UnityEngine;
using System.Collections;

public class OptionDialog : UIDialog {

    DatabaseManager dbManager;
    MenuDialogs menuDialogs;


    UISwitch sfxSwitch;
    UISwitch bgmSwitch;
	UIButton accountButton;
    /// <summary>
    /// Snapshot taken in open and compared in close.
    /// </summary>
    SettingsInfoObject backup;

    public override void initialize() {
        dbManager = DatabaseManager.getRuntime();
        // The parent must carry MenuDialogs; its exit and back switches receive the cancel and
        // back buttons.
        menuDialogs = transform.parent.GetComponent<MenuDialogs>();

        // Children are found by name, so these paths must match the prefab hierarchy.
        sfxSwitch = transform.Find( "SFXswitch" ).GetComponent<UISwitch>();
        bgmSwitch = transform.Find( "BGMswitch" ).GetComponent<UISwitch>();

        transform.Find( "Title" ).GetComponent<TextMeshEx>().setText( dbManager.localeString( "dialogs", "mainMenu", "options" ) );
        transform.Find( "Personal/Label" ).GetComponent<TextMeshEx>().setText( dbManager.localeString( "dialogs", "setting", "personalInfo" ) );
        transform.Find( "LogOut/Label" ).GetComponent<TextMeshEx>().setText( dbManager.localeString( "dialogs", "logout" ) );

		accountButton = transform.Find ("Account").GetComponent<UIButton> ();

        UIEventListener eventListener;
        eventListener = transform.Find( "ButtonCancel" ).GetComponent<UIEventListener>();
        eventListener.OnTapDelegateList += menuDialogs.exit.turnOn;
        eventListener.OnPressEndDelegateList += menuDialogs.exit.turnOn;
        eventListener = transform.Find( "ButtonBack" ).GetComponent<UIEventListener>();
        eventListener.OnTapDelegateList += menuDialogs.back.turnOn;
        eventListener.OnPressEndDelegateList += menuDialogs.back.turnOn;


        eventListener = sfxSwitch.GetComponent<UIEventListener>();
        eventListener.OnTapDelegateList += toggleSFXswitch;
        eventListener.OnPressEndDelegateList += toggleSFXswitch;
        eventListener = bgmSwitch.GetComponent<UIEventListener>();
        eventListener.OnTapDelegateList += toggleBGMswitch;
        eventListener.OnPressEndDelegateList += toggleBGMswitch;

        eventListener = transform.Find( "Personal" ).GetComponent<UIEventListener>();
        eventListener.OnTapDelegateList += rename;
        eventListener.OnPressEndDelegateList += rename;
        eventListener = transform.Find( "LogOut" ).GetComponent<UIEventListener>();
        eventListener.OnTapDelegateList += logOut;
        eventListener.OnPressEndDelegateList += logOut;

		eventListener = accountButton.GetComponent<UIEventListener>();
		eventListener.OnTapDelegateList += bindAccount;
		eventListener.OnPressEndDelegateList += bindAccount;


        hide();
    }

    public void open( bool animated ) {
		// Whether binding is offered is checked again on each open.
		accountButton.enabled = GFManager.Instance.isShowBindingPage();
        backup = new SettingsInfoObject( dbManager.gameSettings );
        show();
        if ( animated ) {
            gameObject.AddComponent<BouncyEffect>().begin( 0.4f, 1.5f, 1.5f, 0.05f, -0.1f );
            SFXspeaker.play( gameObject, "SE_Fuse", 0.5f );
        }
    }

    public void close() {
        // The switches write straight into dbManager.gameSettings, so the change is live at once;
        // this check only decides whether member data is sent on close.
        if ( backup != dbManager.gameSettings ) {
            dbManager.updateMemberData();
        }
        hide();
    }

    void updateInfo() {
        sfxSwitch.setValue( dbManager.gameSettings.sfx );
        bgmSwitch.setValue( dbManager.gameSettings.bgm );
    }

    public override void show() {
        // Switches are set from stored settings before the dialog becomes visible.
        updateInfo();
        base.show();
    }

    public void toggleSFXswitch( GameObject go ) {
        dbManager.gameSettings.sfx = sfxSwitch.getValue();
    }

    public void toggleBGMswitch( GameObject go ) {
        dbManager.gameSettings.bgm = bgmSwitch.getValue();
    }

    public void rename( GameObject go ) {
        StartCoroutine( renameRoutine() );
    }

    IEnumerator renameRoutine() {
        yield return StartCoroutine( menuDialogs.accountResetDialogFlowControl( dbManager.userInfo.name, dbManager.userInfo.countryName ) );
    }

    public void logOut( GameObject go ) {
        StartCoroutine( logOutRoutine() );
    }

    IEnumerator logOutRoutine() {
        int dialogResult = -1;
        // dialogResult starts at -1 and is set by the callback; only 1 goes on, so any other
        // answer leaves the dialog open.
        yield return StartCoroutine( SystemDialog.yesNoDialog( dbManager.localeString( "dialogs", "logout", "confirm" ), ( int r ) => { dialogResult = r; } ) );
        if ( dialogResult == 1 ) {
            // Closing first lets changed settings be sent before logging out.
            close();

            // Logout is started without waiting, while the fade-out is awaited before the Title
            // scene loads.
            StartCoroutine( DBClogoutExt.logout( dbManager ) );

            yield return StartCoroutine( CameraControl.getRuntime().fadeOut() );
            LoadingScreen.loadNextScene( "Title" );
        }
    }


	public void bindAccount(GameObject go){
        // The splash shown here is hidden in getTokenStatusFinish once both events have arrived.
        SystemDialog.showConnectingSplash();
        GFManager.Instance.exitBindFinishEvent += exitBind;
		GFManager.Instance.bind ();
	}

    public void exitBind() {
        // Unsubscribing here keeps repeated binds from stacking handlers on the event.
        GFManager.Instance.exitBindFinishEvent -= exitBind;
		GFManager.Instance.getTokenInfoFinishEvent += getTokenStatusFinish;
        GFManager.Instance.getLastTokenStatus();
    }

	public void getTokenStatusFinish(){
		GFManager.Instance.getTokenInfoFinishEvent -= getTokenStatusFinish;
        // Mission progress is refreshed once the token status has arrived.
        dbManager.missionCenter.updateMissionProgress();
        SystemDialog.hideConnectingSplash();
	}
}
