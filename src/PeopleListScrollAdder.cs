/*
 * Fills the people dialog's horizontal scroll list: it copies the tribe's people, sorts them by
 * the dialog's sortingOption, grows a pool of PeopleListDisplay rows positioned once at creation,
 * fills the first N, hides the rest and sizes the content width. updateScrollFieldElements
 * rebuilds only when the tribe's people count differs from the last list, so changes that keep the
 * count need an explicit updateInfo.
 */
using UnityEngine;
using System.Collections.Generic;

public class PeopleListScrollAdder : UIScrollFieldAdder {
    DatabaseManager dbManager;
    PeopleListDialog peopleListDialog;
    List<People> peopleList = new List<People>();

    public Transform peopleListDisplayPrefab;
    List<Transform> items = new List<Transform>();


    public override void initializingAdder() {
        dbManager = DatabaseManager.getRuntime();
        // The parent must carry PeopleListDialog, which supplies the sort option and receives row
        // callbacks.
        peopleListDialog = transform.parent.GetComponent<PeopleListDialog>();
        base.initializingAdder();
    }

    public override void updateScrollFieldElements() {
        if ( dbManager.tribeInfo.people.Count != peopleList.Count ) {
            updateInfo();
        }
    }

    public override void updateInfo() {
        getPeopleList();
        if ( items.Count < peopleList.Count ) {
            for ( int i = items.Count; i < peopleList.Count; i++ ) {
                createNewElement( i );
            }
        }
        for ( int i = 0; i < items.Count; i++ ) {
            if ( i < peopleList.Count ) {
                items[i].GetComponent<PeopleListDisplay>().setData( peopleList[i] );
                showAnItem( items[i] );
            }
            else {
                hideAnItem( items[i] );
            }
        }
        content.height = scrollField.height;

        // With fewer than 6 people the content matches the field; otherwise it is padding plus,
        // per person, row width and both margins. Padding 0.1 + 0.1, width 2, margins 0.05 + 0.05
        // and 8 people give 0.2 + 16 + 0.8 = 17.
        if ( peopleList.Count < 6 ) {
            content.width = scrollField.width;
        }
        else {
            content.width = padding.x + padding.z;
            content.width += items[0].GetComponent<PeopleListDisplay>().width * peopleList.Count;
            content.width += ( margin.x + margin.z ) * peopleList.Count;
        }
    }

    void getPeopleList() {
        peopleList.Clear();
        peopleList.AddRange( dbManager.tribeInfo.people );
        switch ( peopleListDialog.sortingOption ) {
            case 0:
                // Each sort compares y to x, so the highest value comes first; an unknown option
                // leaves tribe order.
                peopleList.Sort( ( x, y ) => ( ( int )y.profession ).CompareTo( ( int )x.profession ) );
                break;
            case 1:
                peopleList.Sort( ( x, y ) => ( ( int )y.rank ).CompareTo( ( int )x.rank ) );
                break;
            case 2:
                peopleList.Sort( ( x, y ) => ( y.stamina ).CompareTo( x.stamina ) );
                break;
        }
    }

    protected override void createNewElement( int i ) {
        Transform newObj = Instantiate( peopleListDisplayPrefab );
        newObj.GetComponent<PeopleListDisplay>().initialize( peopleListDialog );
        items.Add( newObj );
        content.addChild( newObj.GetComponent<UIComponent>() );

        // Positions are fixed at creation: the first row at padding.x + margin.x, each later one
        // at the previous x plus width, margin.z and margin.x. With padding.x 0.1, margins 0.05
        // and width 2: 0.15, then 2.25.
        Vector3 pos;
        pos = new Vector3();
        float width = newObj.GetComponent<PeopleListDisplay>().width;
        if ( i == 0 ) {
            pos.x = ( padding.x + margin.x );
        }
        else {
            pos.x = items[i - 1].localPosition.x;
            pos.x += width + margin.z + margin.x;
        }

        pos.y = -( padding.y + margin.y );
        newObj.localPosition = pos;
    }
}
