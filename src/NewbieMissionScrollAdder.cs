/*
 * Builds the vertical list of NewbieMissionDisplay rows for the mission set in focus on the
 * dialog, chosen by day and page. updateInfo grows a pool of rows on demand and never destroys
 * them; it fills and stacks the first N, hides the rest, resets the scroll to the top and sizes
 * the content. initializingAdder(dialog) must be called first because row creation and updateInfo
 * both read the dialog.
 */
using UnityEngine;
using System.Collections.Generic;

public class NewbieMissionScrollAdder : UIScrollFieldAdder {
    public NewbieMissionDisplay missionDisplayPrefab;

    List<MissionDynamicInfoObject> missionList = new List<MissionDynamicInfoObject>();
    List<NewbieMissionDisplay> items = new List<NewbieMissionDisplay>();
    NewbieMissionDialog newbieMissionDialog;

    public void initializingAdder( NewbieMissionDialog newbieMissionDialog ) {
        this.newbieMissionDialog = newbieMissionDialog;
        base.initializingAdder();
    }

    /// <summary>
    /// Left empty: this list changes only when updateInfo is called.
    /// </summary>
    public override void updateScrollFieldElements() {
    }

    public override void updateInfo() {
        // missions is indexed by day focus, then by page focus.
        missionList = newbieMissionDialog.missions[newbieMissionDialog.daySelectionFocus][newbieMissionDialog.pageSelectionFocus];

        if ( items.Count < missionList.Count ) {
            for ( int i = items.Count; i < missionList.Count; i++ ) {
                createNewElement( i );
            }
        }
        for ( int i = 0; i < items.Count; i++ ) {
            if ( i < missionList.Count ) {
                items[i].setMissionData( missionList[i] );
                // The first row sits at -(padding.y + margin.y); each later row sits below the
                // previous one by its own height plus margin.w and margin.y. With padding.y 0.1,
                // margins 0.05 and height 1: -0.15, then -0.15 - 1.1 = -1.25.
                Vector3 pos = new Vector3( 0.02f, 0.0f, -0.1f );
                float height = items[i].GetComponent<UIComponent>().height;
                if ( i == 0 ) {
                    pos.y = -( padding.y + margin.y );
                }
                else {
                    pos.y = items[i-1].transform.localPosition.y;
                    pos.y -= ( height + margin.w + margin.y );
                }
                items[i].transform.localPosition = pos;
                items[i].show();
                showAnItem( items[i].transform );
            }
            else {
                items[i].hide();
                hideAnItem( items[i].transform );
            }
        }

        // Resetting content to the origin scrolls back to the top on every refresh.
        content.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );

        content.width = scrollField.width;
        content.height = padding.y + padding.w;

        // Content height is padding top and bottom plus, per mission, the first pooled row's
        // height and both vertical margins; it is then raised to at least the scroll field's
        // height.
        content.height += ( items.Count > 0 ? items[0].GetComponent<UIComponent>().height : 0.0f ) * missionList.Count;
        content.height += ( margin.y + margin.w ) * missionList.Count;

        if ( content.height < scrollField.height ) content.height = scrollField.height;
    }

    protected override void createNewElement( int i ) {
        // Each new row is initialized with the dialog before it is pooled and parented under
        // content.
        GameObject newObj = Instantiate( missionDisplayPrefab.gameObject ) as GameObject;
        NewbieMissionDisplay newEle = newObj.GetComponent<NewbieMissionDisplay>();
        newEle.initialize( newbieMissionDialog );
        items.Add( newEle );
        content.addChild( newEle.GetComponent<UIIcon>() );
    }
}
