/*
 * Sets the map title from the current map id and initializes every battle point placed on the map.
 * updateInfo refreshes all the points together. Attacking a point opens the opponent selection
 * dialog, but only while the war is running.
 */
using UnityEngine;

public class NationWarMap : MonoBehaviour
{
    private WindowManager windowManager;
    private DatabaseManager dbManager;
    private TextMeshEx title;

    public NationWarBattlePoint[] nationWarBattlePoint;

    public void initialize ()
    {
        windowManager = WindowManager.getRuntime ();
        dbManager = DatabaseManager.getRuntime ();

        title = GameObject.Find ( "TitleBar/Title" ).GetComponent<TextMeshEx> ();
        title.setText ( dbManager.localeString ( "nationWar", "battle", dbManager.nationWarSettings.mapID.ToString () ) );

        for ( int i = 0; i < nationWarBattlePoint.Length; i++ ) {
            // Every battle point gets this map and the map id, so each point must be assigned in
            // the array before initialize runs.
            nationWarBattlePoint[i].initialize ( this, dbManager.nationWarSettings.mapID );
        }
    }

    public void updateInfo ()
    {
        for ( int i = 0; i < nationWarBattlePoint.Length; i++ ) {
            nationWarBattlePoint[i].updateInfo ();
        }
    }

    public void attackBattlePoint ( int pointID )
    {
        // Both bounds are strict, so a tap exactly at the start or end time, or outside that
        // window, does nothing.
        if ( dbManager.nationWarSettings.startTime < DatabaseManager.now && DatabaseManager.now < dbManager.nationWarSettings.endTime ) {
            windowManager.open ( "nationWarDialogs", NationWarDialogs.NationWarDialogEntry.selectOpponent,
                                 pointID, new int[] { -1, -1, -1 } );
        }
    }
}
