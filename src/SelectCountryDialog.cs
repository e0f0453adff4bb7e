/*
 * Lets the player pick a country and hands the choice back to AccountResetDialog. open is a
 * coroutine: it copies the current country name and shows a connecting splash while updateInfo
 * waits on the scroll adder. It then shows the dialog and checks result each frame until
 * selectNewCountry or the cancel button sets it to 1. initialize must run first, since it finds
 * the sibling and child components that open uses.
 */
using UnityEngine;
using System.Collections;

public class SelectCountryDialog : UIDialog 
{
    // My Components
    private DatabaseManager                 dbManager;
    private AccountResetDialog              accountResetDialog;
    private SelectCountryScrollAdder        selectCountryScrollAdder;

    // Variables
    public string                           countryName;
    private int                             result;

    public override void initialize ()
    {
        // My Components
        dbManager	    = DatabaseManager.getRuntime ();
        // AccountResetDialog is looked up as a sibling under the same parent.
        accountResetDialog = transform.parent.Find ("AccountResetDialog").GetComponent<AccountResetDialog> ();
        selectCountryScrollAdder = transform.Find ("ScrollField").GetComponent<SelectCountryScrollAdder> ();
        selectCountryScrollAdder.initialize (this);

        // String
        transform.Find ("Title").GetComponent<TextMeshEx> ().setText (dbManager.localeString ("dialogs", "setting", "selectCountry"));

        // Listners
        UIEventListener listener         = transform.Find ("ButtonCancel").GetComponent<UIEventListener>();
        listener.OnTapDelegateList      += onExit;
        // Tap and press-end both call onExit, which only sets result to 1, so if both fire the
        // effect is the same.
        listener.OnPressEndDelegateList += onExit;

        // Initial State
        hide ();
    }

    public IEnumerator open()
    {
        // Reset to -1 so a 1 left over from an earlier run does not close the dialog at once.
        result                  = -1;
        countryName             = accountResetDialog.countryName;

        SystemDialog.showConnectingSplash (0.1f);
        yield return StartCoroutine (updateInfo ());
        SystemDialog.hideConnectingSplash ();

        show ();
        gameObject.AddComponent<BouncyEffect> ().begin (0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
        SFXspeaker.play (gameObject, "SE_Fuse", 0.5f);

        while (true) {
            if (result == 1) {
                break;
            }
            yield return null;
        }

        close ();
    }

    private IEnumerator updateInfo()
    {
        selectCountryScrollAdder.updateInfo ();
        // The adder sets updateDone when it finishes. The flag is cleared afterwards so the next
        // open waits again.
        while (!selectCountryScrollAdder.updateDone) 
        {
            yield return null;
        }
        selectCountryScrollAdder.updateDone = false;
    }

    public void selectNewCountry(string countryName)
    {
        this.countryName        = countryName;
        // The choice goes to the reset dialog before the open loop sees result and closes.
        accountResetDialog.resetCountry (countryName);
        result                  = 1;
    }

    public override void show ()
    {
        base.show ();
    }

    public void close ()
    {
        hide ();
    }

    public void onExit(GameObject go)
    {
        // Cancel closes the dialog without calling resetCountry.
        result                  = 1;
    }
}
