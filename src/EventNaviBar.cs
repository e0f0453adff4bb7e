/*
 * Keeps a row of notification icons at the top of the screen in step with game state and, when one
 * is tapped, moves the camera to whatever raised it. initialize must run first: it fetches the
 * camera and managers, points every button at a method of this component by name, and measures how
 * many 0.9-wide icons fit between the camera's left and right markers. Each frame Update then
 * tests the conditions in a fixed priority order, putting each active icon into the next free slot
 * and hiding the rest once the slots run out. Several checks cache the object they found so the
 * matching go method can fly the camera to it, and show and hide only set a flag that Update
 * reads.
 */
using System;
using UnityEngine;

public class EventNaviBar : MonoBehaviour
{
    /// <summary>
    /// These are set in initialize. Until then cameraCtrl is null, so Update takes its
    /// hide-everything branch and never touches the other managers.
    /// </summary>
    CameraControl cameraCtrl;
    DatabaseManager dbManager;
    Mailbox mailbox;
    HouseManager houseManager;
    ZooManager zooManager;
    SLGpeopleManager slgPeopleManager;
    SLGtribalManager slgTribalManager;
    SLGHouseManager slgHouseManager;

    public PositionNaviBar positionNaviBar;

    public UIScreenButton newCommerBtn;
    public UIScreenButton tribalEventBtn;
    public UIScreenButton hocEventBtn;
    public UIScreenButton upgradeHouseBtn;
    public UIScreenButton newConstructedHouseBtn;
    public UIScreenButton newConstructedZooBtn;
    public UIScreenButton isAnyExploreDoneBtn;
    public UIScreenButton isAnyEvoItemDoneBtn;
    public UIScreenButton getFriendPointBtn;
    public UIScreenButton getNewMailBtn;
    public UIScreenButton getDailySoulgemBtn;
    public UIScreenButton nationWarStartBtn;
    public UIScreenButton foodAvailableBtn;
    public UIScreenButton materialAvailableBtn;
    public UIScreenButton honeyAvailableBtn;
    public UIScreenButton needHealingBtn;
    public UIScreenButton healingDoneBtn;
    public UIScreenButton newSpaceHintBtn;

    public Sprite maleIcon;
    public Sprite femaleIcon;
    public Sprite friendEventIcon;
    public Sprite salesEventIcon;

    bool isHiding;
    /// <summary>
    /// Measured once in initialize. maxIconCnt is recomputed from it every frame, after space is
    /// reserved for the position bar.
    /// </summary>
    int maxIconOnScreen;
    public int maxIconCnt;
    /// <summary>
    /// Each flag is true while its icon is showing, so the sound plays once when the icon appears.
    /// The else branch clears it whenever the icon is hidden, which includes losing its slot, so
    /// the sound plays again when the icon comes back. The hide-everything branch in Update does
    /// not clear these flags.
    /// </summary>
    bool newCommerAudioPlay;
    bool tribalEventAudioPlay;
    bool newConstructedHouseAudioPlay;
    bool newConstructedZooAudioPlay;

    /// <summary>
    /// Update refreshes these each frame it gets past the hiding check, and the go methods read
    /// them on tap. A tap therefore acts on the value from the last full Update, which can be stale
    /// while the bar is hidden.
    /// </summary>
    Tower upgradeTower;
    Tower newConstructedTower;
    Zoo exploreDoneZoo;
    Zoo newConstructedZoo;
    Villager backpacker;

    /// <summary>
    /// tribalManager supplies the house and zoo managers, and the three SLG managers must be
    /// components on its GameObject. Each button gets this transform plus a method name as a
    /// string, so renaming any go method means updating its string here. Both healing buttons share
    /// goHealingShrine.
    /// </summary>
    public void initialize(TribalManager tribalManager)
    {
        cameraCtrl = CameraControl.getRuntime();
        dbManager = DatabaseManager.getRuntime();
        mailbox = dbManager.mailbox;
        houseManager = tribalManager.houseManager;
        zooManager = tribalManager.zooManager;
        slgPeopleManager = tribalManager.GetComponent<SLGpeopleManager>();
        slgTribalManager = tribalManager.GetComponent<SLGtribalManager>();
        slgHouseManager = tribalManager.GetComponent<SLGHouseManager>();

        newCommerBtn.target = transform;
        newCommerBtn.methodName = "goNewCommer";

        tribalEventBtn.target = transform;
        tribalEventBtn.methodName = "goTribalEvent";

        hocEventBtn.target = transform;
        hocEventBtn.methodName = "startHOCconstruction";

        upgradeHouseBtn.target = transform;
        upgradeHouseBtn.methodName = "goUpgradeTower";

        newConstructedHouseBtn.target = transform;
        newConstructedHouseBtn.methodName = "goNewConstructedTower";

        newConstructedZooBtn.target = transform;
        newConstructedZooBtn.methodName = "goNewConstructedZoo";

        isAnyExploreDoneBtn.target = transform;
        isAnyExploreDoneBtn.methodName = "goIsAnyExploreDone";

        isAnyEvoItemDoneBtn.target = transform;
        isAnyEvoItemDoneBtn.methodName = "goIsAnyEvoItemDone";

        getFriendPointBtn.target = transform;
        getFriendPointBtn.methodName = "goBackpacker";

        getNewMailBtn.target = transform;
        getNewMailBtn.methodName = "goMailbox";

        getDailySoulgemBtn.target = transform;
        getDailySoulgemBtn.methodName = "goHOC";

        nationWarStartBtn.target = transform;
        nationWarStartBtn.methodName = "goNationWar";

        foodAvailableBtn.target = transform;
        foodAvailableBtn.methodName = "goFarmhouse";

        materialAvailableBtn.target = transform;
        materialAvailableBtn.methodName = "goGatheringCamp";

        honeyAvailableBtn.target = transform;
        honeyAvailableBtn.methodName = "goApiary";

        needHealingBtn.target = transform;
        needHealingBtn.methodName = "goHealingShrine";

        healingDoneBtn.target = transform;
        healingDoneBtn.methodName = "goHealingShrine";

        newSpaceHintBtn.target = transform;
        newSpaceHintBtn.methodName = "goHouseNewSpace";

        // This needs a child named "Version" with a TextMesh. If Find returns null, the
        // GetComponent call throws.
        transform.Find("Version").GetComponent<TextMesh>().text = GlobalSettings.version;

        isHiding = false;
        // This must run after cameraCtrl is assigned, because the count is read from the camera's
        // left and right markers. It is not measured again later.
        maxIconOnScreen = getMaximumIconCountOnScreen();
    }

    void Update()
    {    
        // While hidden or not yet initialized, every button is hidden and no state is refreshed.
        if(cameraCtrl == null || this.isHiding == true)
        {
            newCommerBtn.hide();
            tribalEventBtn.hide();
            hocEventBtn.hide();
            upgradeHouseBtn.hide();
            newConstructedHouseBtn.hide();
            newConstructedZooBtn.hide();
            isAnyExploreDoneBtn.hide();
            isAnyEvoItemDoneBtn.hide();
            getFriendPointBtn.hide();
            getNewMailBtn.hide();
            getDailySoulgemBtn.hide();
            nationWarStartBtn.hide();
            foodAvailableBtn.hide();
            materialAvailableBtn.hide();
            honeyAvailableBtn.hide();
            needHealingBtn.hide();
            healingDoneBtn.hide();
            newSpaceHintBtn.hide();

            return;
        }
       
        // For example, 8 slots on screen with positionNaviBar.size 3.7 leaves 8 - 3 = 5 icons.
        // Without a position bar, 3 slots are reserved. A result of zero or less shows nothing.
        maxIconCnt = maxIconOnScreen - ((positionNaviBar != null) ? Mathf.FloorToInt(positionNaviBar.size) : 3);
        // count is both the number of icons placed so far and the next slot index. An icon's x is
        // -0.45 - 0.9*count, so slots 0, 1 and 2 sit at -0.45, -1.35 and -2.25, filling leftward.
        // The blocks run in priority order, so earlier checks take slots first.
        int count = 0;

        // The icon shows only strictly between startTime and endTime. Both ends are excluded.
        if(count < maxIconCnt && DatabaseManager.now > dbManager.nationWarSettings.startTime && DatabaseManager.now < dbManager.nationWarSettings.endTime)
        {
            nationWarStartBtn.transform.localPosition = new Vector3(-0.45f +  (-0.9f*count), 0.45f, 0);
            nationWarStartBtn.show();
            ++count;
        }
        else
        {
            nationWarStartBtn.hide();
        }

        // These lookups run every frame even when no slot is left, so the cached fields stay
        // current for the go methods.
        backpacker = slgPeopleManager.getBackpacker();
        if(count < maxIconCnt && backpacker != null)
        {
            getFriendPointBtn.transform.localPosition = new Vector3(-0.45f +  (-0.9f*count), 0.45f, 0);
            getFriendPointBtn.show();
            ++count;
        }
        else
        {
            getFriendPointBtn.hide();
        }

        newConstructedZoo = zooManager.getNewConstructedZoo();
        if(count < maxIconCnt && newConstructedZoo != null)
        {
            newConstructedZooBtn.transform.localPosition = new Vector3(-0.45f +  (-0.9f*count), 0.45f, 0);
            // The build sound plays only on the first frame this icon becomes visible.
            if(this.newConstructedZooAudioPlay == false)
            {
                SFXspeaker.play(this.gameObject, "build_zoo", 0.9f);
                this.newConstructedZooAudioPlay = true;
            }
            newConstructedZooBtn.show();
            ++count;
        }
        else
        {
            // Clearing the flag here means a zoo that reappears, or regains a slot, plays the
            // sound again.
            newConstructedZooBtn.hide();
            this.newConstructedZooAudioPlay = false;
        }

        exploreDoneZoo = slgHouseManager.isAnyExploreDone();
        if(count < maxIconCnt && exploreDoneZoo != null)
        {
            isAnyExploreDoneBtn.transform.localPosition = new Vector3(-0.45f +  (-0.9f*count), 0.45f, 0);
            isAnyExploreDoneBtn.show();
            ++count;
        }
        else
        {
            isAnyExploreDoneBtn.hide();
        }

        if(count < maxIconCnt && slgPeopleManager.isAnyoneNeedToHeal())
        {
            needHealingBtn.transform.localPosition = new Vector3(-0.45f +  (-0.9f*count), 0.45f, 0);
            needHealingBtn.show();
            ++count;
        }
        else
        {
            needHealingBtn.hide();
        }

        if(count < maxIconCnt && slgPeopleManager.isAnyoneHealedDone())
        {
            healingDoneBtn.transform.localPosition = new Vector3(-0.45f +  (-0.9f*count), 0.45f, 0);
            healingDoneBtn.show();
            ++count;
        }
        else
        {
            healingDoneBtn.hide();
        }

        // apiary is null-checked before isAnythingDone is read, and the farmhouse and gathering
        // camp checks below follow the same pattern.
        if(count < maxIconCnt && houseManager.apiary != null && houseManager.apiary.isAnythingDone)
        {
            honeyAvailableBtn.transform.localPosition = new Vector3(-0.45f + (-0.9f * count), 0.45f, 0);
            honeyAvailableBtn.show();
            ++count;
        }
        else
        {
            honeyAvailableBtn.hide();
        }

        if(count < maxIconCnt && houseManager.farmhouse != null && houseManager.farmhouse.isAnythingDone)
        {
            foodAvailableBtn.transform.localPosition = new Vector3(-0.45f +  (-0.9f*count), 0.45f, 0);
            foodAvailableBtn.show();
            ++count;
        }
        else
        {
            foodAvailableBtn.hide();
        }

        if(count < maxIconCnt && houseManager.gatheringCamp != null && houseManager.gatheringCamp.isAnythingDone)
        {
            materialAvailableBtn.transform.localPosition = new Vector3(-0.45f +  (-0.9f*count), 0.45f, 0);
            materialAvailableBtn.show();
            ++count;
        }
        else
        {
            materialAvailableBtn.hide();
        }

        if(count < maxIconCnt && houseManager.evoWorkshop != null && houseManager.evoWorkshop.isSomethingDone)
        {
            isAnyEvoItemDoneBtn.transform.localPosition = new Vector3(-0.45f +  (-0.9f*count), 0.45f, 0);
            isAnyEvoItemDoneBtn.show();
            ++count;
        }
        else
        {
            isAnyEvoItemDoneBtn.hide();
        }

        // The is test is false for null or any other type, so the as cast after && always yields a
        // HOCconstruction.
        if(count < maxIconCnt && houseManager.houseOfChiefs is HOCconstruction && (houseManager.houseOfChiefs as HOCconstruction).isActivating)
        {
            hocEventBtn.transform.localPosition = new Vector3(-0.45f +  (-0.9f*count), 0.45f, 0);
            hocEventBtn.show();
            ++count;
        }
        else
        {
            hocEventBtn.hide();
        }

        if(count < maxIconCnt && houseManager.fortuneSculpture.canBeCollected)
        {
            getDailySoulgemBtn.transform.localPosition = new Vector3(-0.45f +  (-0.9f*count), 0.45f, 0);
            getDailySoulgemBtn.show();
            ++count;
        }
        else
        {
            getDailySoulgemBtn.hide();
        }

        if(count < maxIconCnt && slgTribalManager.eventIssuer != null)
        {
            // A friendlyPoint reward gets the friend icon, and any other item ID gets the sales
            // icon. The sprite is reassigned every frame the icon shows.
            if(slgTribalManager.currentEventReward.itemID != (int)DatabaseManager.ItemType.friendlyPoint)
            {
                tribalEventBtn.renderer.sprite = salesEventIcon;
            }
            else
            {
                tribalEventBtn.renderer.sprite = friendEventIcon;
            }

            tribalEventBtn.transform.localPosition = new Vector3(-0.45f + (-0.9f * count), 0.45f, 0);
            if(this.tribalEventAudioPlay == false)
            {
                SFXspeaker.play(this.gameObject, "randomevent", 0.9f);
                this.tribalEventAudioPlay = true;
            }
            tribalEventBtn.show();
            ++count;
        }
        else
        {
            tribalEventBtn.hide();
            this.tribalEventAudioPlay = false;
        }

        newConstructedTower = slgHouseManager.getNewConstructedHouse();
        if(count < maxIconCnt && newConstructedTower != null)
        {
            newConstructedHouseBtn.transform.localPosition = new Vector3(-0.45f + (-0.9f*count), 0.45f, 0);
            if(this.newConstructedHouseAudioPlay == false)
            {
                SFXspeaker.play(this.gameObject, "build_done", 0.9f);
                this.newConstructedHouseAudioPlay = true;
            }
            newConstructedHouseBtn.show();
            ++count;
        }
        else
        {
            newConstructedHouseBtn.hide();
            this.newConstructedHouseAudioPlay = false;
        }

        // The upgradeable house is cached for goUpgradeTower, just as the new house above is
        // cached for goNewConstructedTower.
        upgradeTower = slgHouseManager.getUpgardeableHouse();
        if(count < maxIconCnt && upgradeTower != null)
        {
            upgradeHouseBtn.transform.localPosition = new Vector3(-0.45f + (-0.9f*count), 0.45f, 0);
            upgradeHouseBtn.show();
            ++count;
        }
        else
        {
            upgradeHouseBtn.hide();
        }

        if(count < maxIconCnt && mailbox.newMailArrives)
        {
            getNewMailBtn.transform.localPosition = new Vector3(-0.45f +  (-0.9f*count), 0.45f, 0);
            getNewMailBtn.show();
            ++count;
        }
        else
        {
            getNewMailBtn.hide();
        }

        if(count < maxIconCnt && slgPeopleManager.showNewPeopleNotification)
        {
            // male gets maleIcon, and any other gender value gets femaleIcon.
            if(slgPeopleManager.newPeople.data.gender == People.Gender.male)
            {
                newCommerBtn.renderer.sprite = maleIcon;
            }
            else
            {
                newCommerBtn.renderer.sprite = femaleIcon;
            }

            if(this.newCommerAudioPlay == false)
            {
                SFXspeaker.play(this.gameObject, "movein", 0.9f);
                this.newCommerAudioPlay = true;
            }
            newCommerBtn.transform.localPosition = new Vector3(-0.45f +  (-0.9f*count), 0.45f, 0);
            newCommerBtn.show();
            ++count;
        }
        else
        {
            newCommerBtn.hide();
            this.newCommerAudioPlay = false;
        }

        if(count < maxIconCnt && houseManager.isAnyHouseNewSpace())
        {
            newSpaceHintBtn.transform.localPosition = new Vector3(-0.45f +  (-0.9f*count), 0.45f, 0);
            
            newSpaceHintBtn.show();
            ++count;
        }
        else
        {
            newSpaceHintBtn.hide();
        }
 
    }//update()

    /// <summary>
    /// The flag is checked again at tap time, since the newcomer may be gone by then.
    /// </summary>
    public void goNewCommer()
    {
        if(slgPeopleManager.showNewPeopleNotification)
        {
            cameraCtrl.moveTo(slgPeopleManager.newPeople.transform.position);
        }
    }

    public void goTribalEvent()
    {
        if(slgTribalManager.eventIssuer != null)
        {
            cameraCtrl.moveTo(slgTribalManager.eventIssuer.transform.position);
        }
    }

    public void goHOC()
    {
        if(houseManager.houseOfChiefs != null)
        {
            cameraCtrl.moveTo(houseManager.houseOfChiefs.transform.position);
        }
    }

    /// <summary>
    /// Update shows this button only when houseOfChiefs is a HOCconstruction that is activating.
    /// This method moves the camera there and then turns on its startMission.
    /// </summary>
    public void startHOCconstruction()
    {
        if(houseManager.houseOfChiefs != null)
        {
            cameraCtrl.moveTo(houseManager.houseOfChiefs.transform.position);
            (houseManager.houseOfChiefs as HOCconstruction).startMission.turnOn();
        }
    }

    /// <summary>
    /// Vector3.right shifts the target one unit along +x from the tower's position, and the same
    /// offset is used for new towers, the evo workshop and the post office.
    /// </summary>
    public void goUpgradeTower()
    {
        if(upgradeTower != null)
        {
            cameraCtrl.moveTo(upgradeTower.transform.position + Vector3.right);
        }
    }

    public void goNewConstructedTower()
    {
        if(newConstructedTower != null)
        {
            cameraCtrl.moveTo(newConstructedTower.transform.position + Vector3.right);
        }
    }

    public void goNewConstructedZoo()
    {
        if(newConstructedZoo != null)
        {
            cameraCtrl.moveTo(newConstructedZoo.transform.position);
        }
    }

    public void goIsAnyExploreDone()
    {
        if(exploreDoneZoo != null)
        {
            cameraCtrl.moveTo(exploreDoneZoo.transform.position);
        }
    }

    /// <summary>
    /// The camera targets one unit to the right of the evo workshop, matching the tower offsets.
    /// </summary>
    public void goIsAnyEvoItemDone()
    {
        cameraCtrl.moveTo(houseManager.evoWorkshop.transform.position + Vector3.right);
    }

    public void goFarmhouse()
    {
        if(houseManager.farmhouse != null)
        {
            cameraCtrl.moveTo(houseManager.farmhouse.transform.position);
        }
    }

    public void goGatheringCamp()
    {
        if(houseManager.gatheringCamp != null)
        {
            cameraCtrl.moveTo(houseManager.gatheringCamp.transform.position);
        }
    }

    public void goApiary()
    {
        if(houseManager.apiary != null)
        {
            cameraCtrl.moveTo(houseManager.apiary.transform.position);
        }
    }

    public void goHealingShrine()
    {
        if(houseManager.healingShrine != null)
        {
            cameraCtrl.moveTo(houseManager.healingShrine.transform.position);
        }
    }

    /// <summary>
    /// Targets are tried in order: first, a house whose hint value is true and whose id matches one
    /// in livingPlaces, skipping hints with no matching house. Next, when exploreUnlockZone is set,
    /// the first zoo whose dino has a negative discoverId. Last, the evo workshop when
    /// evoItemUnlock is set. If none applies, the camera stays put.
    /// </summary>
    public void goHouseNewSpace()
    {
        foreach(var houseUnlockHint in dbManager.houseNewSpaceUnlockHint)
        {
            if(houseUnlockHint.Value == true)
            {
                House house = houseManager.livingPlaces.Find(x => x.id == houseUnlockHint.Key);
                if(house == null)
                {
                    continue;
                }

                cameraCtrl.moveTo(house.transform.position);

                return;
            }
        }

        if(dbManager.exploreUnlockZone == true)
        {
            Zoo zoo = zooManager.zoos.Find(x => x.dino != null && x.dino.discoverId < 0);

            if(zoo != null)
            {
                cameraCtrl.moveTo(zoo.transform.position);

                return;
            }
        }

        if(dbManager.evoItemUnlock == true)
        {
            cameraCtrl.moveTo(houseManager.evoWorkshop.transform.position);
        }
    }

    public void goBackpacker()
    {
        if(backpacker != null)
        {
            cameraCtrl.moveTo(backpacker.transform.position);
        }
    }

    public void goMailbox()
    {
        cameraCtrl.moveTo(houseManager.postoffice.transform.position + Vector3.right);
    }

    /// <summary>
    /// The camera goes to x = mouseBoundary.xMax with y and z at zero, the right edge of its
    /// movement bounds.
    /// </summary>
    public void goNationWar()
    {
        cameraCtrl.moveTo(Vector3.right * cameraCtrl.mouseBoundary.xMax);
    }

    /// <summary>
    /// show and hide only set the flag, and the buttons change on the next Update.
    /// </summary>
    public void show()
    {
        isHiding = false;
    }
    
    public void hide()
    {
        isHiding = true;
    }
    
    /// <summary>
    /// Example: left marker at x -3 and right marker at x 3.6 give a width of 6.6, and 6.6 / 0.9 =
    /// 7.33 floors to 7 slots. The 0.9 divisor matches the icon spacing used in Update.
    /// </summary>
    public int getMaximumIconCountOnScreen()
    {
        float diff = cameraCtrl.right.position.x - cameraCtrl.left.position.x;

        return Mathf.FloorToInt(diff / 0.9f);
    }
}//EventNaviBar
