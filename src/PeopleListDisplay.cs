/*
 * One entry in the people list: it wraps a PeopleInfoDisplay created in initialize and, from the
 * person's type and busy state, chooses which buttons are enabled, what they say and whether a
 * billboard hint replaces the villager. Button presses are forwarded to the owning
 * PeopleListDialog with people.id, or with the profession for the info bubble. setData must run
 * before show, since show and isVillagerBusy read people.
 */
using UnityEngine;

public class PeopleListDisplay : UIIcon {

    DatabaseManager dbManager;
    PeopleListDialog peopleListDialog;

    public PeopleInfoDisplay peopleInfo { get; private set; }

    public UIIcon billboard;
    public TextMeshEx billboardHint;

    /// <summary>
    /// The scroll adder uses this width to space and size the list.
    /// </summary>
    public float width { get { return peopleInfo.getDisplayWidth(); } }

    public People people;

    public void initialize( PeopleListDialog peopleListDialog ) {
        dbManager = DatabaseManager.getRuntime();
        this.peopleListDialog = peopleListDialog;

        // The info display is placed at this entry's local origin and added as a child UI element.
        peopleInfo = PeopleInfoDisplay.Create( null, PeopleInfoDisplay.Type.Complete, PeopleInfoDisplay.DataType.People );
        peopleInfo.transform.parent = transform;
        peopleInfo.transform.localPosition = Vector3.zero;
        addChild( peopleInfo );

        peopleInfo.functionBtnText.setText( dbManager.localeString( "dialogs", "dinoInfo", "locate" ) );

        peopleInfo.completeAddStaminaBtnEventListener.OnTapDelegateList += onPressRefillStaminaBtn;
        peopleInfo.completeAddStaminaBtnEventListener.OnPressEndDelegateList += onPressRefillStaminaBtn;

        peopleInfo.functionBtnEventListener.OnTapDelegateList += onLocateBtnPressed;
        peopleInfo.functionBtnEventListener.OnPressEndDelegateList += onLocateBtnPressed;

        peopleInfo.completeProfessionIconEventListener.OnTouchStartDelegateList += onPressProfessionIcon;

        peopleInfo.equipBtnEventListener.OnTapDelegateList += onDetailBtnPressed;
        peopleInfo.equipBtnEventListener.OnPressEndDelegateList += onDetailBtnPressed;
    }

    public void setData( People people ) {
        this.people = people;
        peopleInfo.setPeople( people );
        // Busy cases: an equipped attacker gets the equipped hint, an enabled recall button and
        // stamina refill; a working worker gets the unknown hint with both buttons disabled; a
        // defending defender gets the defending hint, a disabled kick-out button and refill only
        // if it has a house.
        if ( isVillagerBusy() ) {
            billboard.show();
            peopleInfo.hideVillager();
            // isVillagerBusy is true only for attackers, workers and defenders, so this branch
            // sees only workers or defenders.
            if ( people.type != People.Type.attacker ) {
                if ( people.type == People.Type.worker ) {
                    billboardHint.setText( dbManager.localeString( "dialogs", "produceArea", "unknown" ) );
                    peopleInfo.setAddStaminaBtnEnabled( false );
                }
                else if ( people.type == People.Type.defender ) {
                    billboardHint.setText( dbManager.localeString( "dialogs", "tower", "defending" ) );
                    HouseDynamicInfoObject workDest = people.livedHouse;
                    // Refill needs a lived house that is not damaged, e.g. a null livedHouse
                    // disables it.
                    peopleInfo.setAddStaminaBtnEnabled( ( workDest != null ) && !workDest.damaged );
                }
                peopleInfo.functionBtnText.setText( dbManager.localeString( "dialogs", "barrack", "kickOut" ) );
                peopleInfo.setFunctionBtnEnabled( false );
            }
            else {
                billboardHint.setText( dbManager.localeString( "dialogs", "warriorSelection", "equipped" ) );
                peopleInfo.functionBtnText.setText( dbManager.localeString( "dialogs", "barrack", "recallBtn" ) );
                peopleInfo.setFunctionBtnEnabled( true );
                peopleInfo.setAddStaminaBtnEnabled( true );
            }
        }
        else {
            billboard.hide();
            peopleInfo.showVillager();

            peopleInfo.functionBtnText.setText( dbManager.localeString( "dialogs", "barrack", "kickOut" ) );
            // An idle person can be kicked out unless the tribe is healing that person.
            peopleInfo.setFunctionBtnEnabled( !dbManager.tribeInfo.isHealingSomeone( people.id ) );
            peopleInfo.setAddStaminaBtnEnabled( true );
        }
    }

    /// <summary>
    /// Busy is chosen by type; any other type is never busy.
    /// </summary>
    bool isVillagerBusy() {
        if ( people.type == People.Type.attacker ) {
            return people.isEquippedByDino;
        }
        else if ( people.type == People.Type.worker ) {
            return people.isWorking;
        }
        else if ( people.type == People.Type.defender ) {
            return people.isDefending;
        }
        return false;
    }

    public void onPressRefillStaminaBtn( GameObject go ) {
        peopleListDialog.onRefillStamina( people.id );
    }

    public void onLocateBtnPressed( GameObject go ) {
        peopleListDialog.onToHouseBtnPressed( people.id );
    }

    public void onPressProfessionIcon( GameObject go ) {
        // The bubble opens from the touched icon's world position.
        peopleListDialog.showProfessionInfo( people.profession, go.transform.position );
    }

    public void onDetailBtnPressed( GameObject go ) {
        peopleListDialog.onDetailBtnPressed( people.id );
    }

    public override void show() {
        base.show();
        // Busy state is read again on show, so villager visibility follows changes made since
        // setData.
        if ( isVillagerBusy() ) {
            peopleInfo.hideVillager();
        }
        else {
            peopleInfo.showVillager();
        }
    }

    public override void setCutoff( bool _cutoff, Vector4 _cutoffArea = new Vector4() ) {
        // The billboard gets the same clip area so it scrolls out together with the entry.
        billboard.setCutoff( _cutoff, _cutoffArea );
        base.setCutoff( _cutoff, _cutoffArea );
    }

    public override void hide() {
        billboard.hide();
        base.hide();
    }
}
