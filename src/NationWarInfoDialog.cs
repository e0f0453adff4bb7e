/*
 * Builds a dialog that shows the nation war's start and end times, converted to the player's local
 * time zone, inside a scrolling text field. initialize wires everything once and leaves the dialog
 * hidden. open shows it, optionally with a bounce and a sound, and close hides it. The close
 * button fires the parent NationWarDialogs exit trigger instead of hiding the dialog itself.
 */
using System;
using UnityEngine;

public class NationWarInfoDialog : UIDialog
{
    private NationWarDialogs nationWarDialogs;

    public override void initialize ()
    {
        DatabaseManager dbManager = DatabaseManager.getRuntime ();

        // The dialog must be a direct child of the NationWarDialogs object, because the exit
        // trigger is reached through the parent.
        nationWarDialogs = transform.parent.GetComponent<NationWarDialogs> ();

        TextMeshEx infoIndex = transform.Find ( "ScrollField/Content/InfoIndex" ).GetComponent<TextMeshEx> ();

        // Settings hold times as milliseconds since 1970. The two converted values fill the first
        // and second slots of the localized template below.
        DateTime startTime = DatabaseManager.Jan1st1970.AddMilliseconds ( dbManager.nationWarSettings.startTime );
        DateTime endTime = DatabaseManager.Jan1st1970.AddMilliseconds ( dbManager.nationWarSettings.endTime );

        infoIndex.setText ( string.Format ( dbManager.localeString ( "dialogs", "nationWar", "nationWarInfo" ),
                                            UILabel.getLocalTimeZone ( startTime, true ),
                                            UILabel.getLocalTimeZone ( endTime, true ) ) );

        // The content height follows the rendered text height plus a 0.2 margin, so the scroll
        // range covers the whole text whatever its length.
        transform.Find ( "ScrollField/Content" ).GetComponent<UIContent> ().height = infoIndex.GetComponent<Renderer> ().bounds.size.y + 0.2f;

        UIEventListener closeBtn = transform.Find ( "InfoCloseBtn" ).GetComponent<UIEventListener> ();
        closeBtn.OnTapDelegateList += nationWarDialogs.exit.turnOn;
        closeBtn.OnPressEndDelegateList += nationWarDialogs.exit.turnOn;

        hide ();
    }

    public void open ( bool animated )
    {
        show ();

        if ( animated ) {
            gameObject.AddComponent<BouncyEffect> ().begin ( 0.4f, 1.5f, 1.5f, 0.05f, -0.1f );
            SFXspeaker.play ( gameObject, "SE_Fuse", 0.5f );
        }
    }

    public void close ()
    {
        hide ();
    }
}
