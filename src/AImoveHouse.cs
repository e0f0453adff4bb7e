/*
 * Lets the player drag a villager to a new home or flick it out of the tribe. begin shows a hint
 * and sets tracking on the first drag; the update coroutine then highlights the nearest fitting
 * house each frame while tracking. On release it either walks the villager to that house's door
 * or, for a down-right flick, marks it banished. After a fade-out it asks for confirmation, moves
 * or removes the villager through slgHouseManager, and finally destroys the villager object.
 */
using System.Collections;
using UnityEngine;

public class AImoveHouse : AIbase
{
    /// <summary>
    /// A release needs a drag-route magnitude above this to count as a banishing flick.
    /// </summary>
    private const float throwThres = 0.15f;
    /// <summary>
    /// Used both as the pause before a banish and as the fade-out length, in seconds.
    /// </summary>
    private const float rate = 0.3f;
    private DatabaseManager dbManager;
    private CameraControl cameraControl;
    private TribalManager tribalManager;
    private WindowManager windowManager;
    private HouseDialogs houseDialogs;
    private Villager villager;
    private SLGwalker slgWalker;
    private SLGdrager slgDrager;
    private SLGtalker slgTalker;
    private bool tracking;
    private House targetHouse;
    private float alpha;

    public override void begin(float duration, params object[] param)
    {
        dbManager = DatabaseManager.getRuntime();
        base.begin(duration, param);
        cameraControl = CameraControl.getRuntime();
        tribalManager = GameObject.Find("Managers").GetComponent<TribalManager>();
        windowManager = WindowManager.getRuntime();
        houseDialogs = windowManager.houseDialogs;
        villager = slgPeople.villager;
        slgWalker = slgPeople.slgWalker;
        slgDrager = slgPeople.slgDrager;
        slgTalker = slgPeople.slgTalker;
        slgTalker.say("say:" + dbManager.localeString("dialogs", "moveVillagerHint"));

        UIEventListener eventListener = GetComponent<UIEventListener>();
        // Only the drag start sets tracking; update clears it again after a release that is not a
        // banish.
        eventListener.OnDragStartDelegateList += startTrackMouse;
        // Started by name so ending can stop it with StopCoroutine("update"), since Unity's string
        // overload stops only coroutines started by name.
        StartCoroutine("update");
    }

    private IEnumerator update()
    {
        yield return StartCoroutine(AIidle.idleAnim(slgPeople, new string[] { "action_scratch_ass", "action_hello", "action_hello", "action_hello" }, -1f));
        slgTalker.say(string.Empty);
        bool banish = false;
        Rect originBoundary = cameraControl.mouseBoundary;
        // Limits the camera's mouse boundary along x to between the last house's position and
        // position 0.1, at the old top edge; it is restored after the loop.
        cameraControl.mouseBoundary = Rect.MinMaxRect(HouseManager.getPositionX(tribalManager.tribe.houses.Count - 1), originBoundary.yMax, HouseManager.getPositionX(0.1f), originBoundary.yMax);
        while (true)
        {
            if (tracking)
            {
                findTarget();
                if (Input.GetMouseButtonUp(0))
                {
                    Vector3 gesture = slgDrager.route.value();
                    // Example: a route of (0.2, -0.1) has magnitude about 0.22, above 0.15, so it
                    // banishes; (0.1, -0.05) at about 0.11 does not.
                    if (gesture.y < 0f && gesture.x > 0f && gesture.magnitude > throwThres)
                    {
                        banish = true;
                        targetHouse = null;
                    }

                    if (banish)
                    {
                        slgHouseManager.turnOffGlows();

                        yield return new WaitForSeconds(rate);

                        break;
                    }
                    slgWalker.setTarget(targetHouse.getDoorPosition().x, 2);

                    tracking = false;
                }
            }
            else if (slgWalker.isReachTarget)
            {
                break;
            }
            yield return null;
        }
        cameraControl.mouseBoundary = originBoundary;
        slgTalker.say(string.Empty);
        alpha = 1.0f;
        while (alpha > 0.0f)
        {
            // alpha drops by deltaTime / 0.3 each frame, so the fade takes 0.3 seconds, about 18
            // frames at 60 fps.
            alpha -= Time.deltaTime / rate;
            if (alpha < 0.0f)
            {
                alpha = 0.0f;
            }
            villager.setAlpha(alpha);
            yield return null;
        }
        // Stays -1 when the target is the current home, so no dialog opens and nothing moves.
        int dialogResult = -1;
        if (banish)
        {
            yield return StartCoroutine(SystemDialog.yesNoDialog(string.Format(dbManager.localeString("dialogs", "AI", "comfirmBanish"), villager.name), delegate (int r)
            {
                dialogResult = r;
            }));
        }
        else if (houseManager.getHouseByPeople(villager.data.id) != targetHouse)
        {
            yield return StartCoroutine(SystemDialog.yesNoDialog(string.Format(dbManager.localeString("dialogs", "AI", "comfirmMoveTo"), villager.name, targetHouse.name, "x"), delegate (int r)
            {
                dialogResult = r;
            }));
        }
        if (dialogResult == SystemDialog.SystemDialogButtonID.YES)
        {
            if (banish)
            {
                yield return StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "AI", "banishSuccess")));
            }
            else
            {
                houseDialogs.moveHouseTarget = targetHouse;
            }
            bool isSuccess = true;
            // For a banish targetHouse is null and is passed as the destination; the leave message
            // below depends on that null.
            yield return StartCoroutine(slgHouseManager.movePeopleCoroutine(villager.data, targetHouse, false, delegate (bool x)
            {
                isSuccess = x;
            }));
            if (!isSuccess)
            {
                houseDialogs.movePeopleError.turnOn();
            }
            if (targetHouse == null)
            {
                windowManager.naviBars.toastNaviBar.addPeopleLeaveMessage(villager.data);
            }
        }
        // These steps run whatever the dialog answer was, so the villager is removed from
        // peopleInTribe and its object destroyed either way.
        houseDialogs.movePeopleDone.turnOn();
        slgHouseManager.turnOffGlows();
        slgPeopleManager.peopleInTribe.Remove(villager);
        Destroy(villager.gameObject);
    }

    public override void ending()
    {
        StopCoroutine("update");
        base.ending();
        Destroy(villager.gameObject);
    }

    private void startTrackMouse(GameObject go, Vector2 delta)
    {
        tracking = true;
    }

    private void findTarget()
    {
        slgHouseManager.turnOffGlows();
        float distance;
        // init with the home house
        House house = houseManager.getHouseByPeople(villager.data.id);
        float nearestDistance = float.MaxValue;
        // The current home starts as the best candidate even when full, so the villager stays put
        // unless another fitting house is closer.
        if ((bool)house)
        {
            // Distance is measured to a point 1.7 left of the house's x: a villager at 10 and a
            // house at 11.7 give 0, a house at 14 gives 2.3.
            nearestDistance = Mathf.Abs(base.transform.position.x - house.transform.position.x + 1.7f);
        }
        foreach (House item in houseManager.livingPlaces)
        {
            // Skips full houses, ones under construction, ones whose type differs from the
            // villager's livesIn, and damaged towers.
            if (item.peopleInHouse.Count >= item.maxCapacity || item.isInConstruction || (int)villager.data.livesIn != item.type || (item is Tower && ((Tower)item).dynamicData.damaged))
            {
                continue;
            }
            distance = Mathf.Abs(base.transform.position.x - item.transform.position.x + 1.7f);
            if (distance < nearestDistance)
            {
                house = item;
                nearestDistance = distance;
            }
        }
        targetHouse = house;
        // A homeless villager with no free house leaves this null, and then nothing is
        // highlighted.
        if ((bool)targetHouse)
        {
            slgHouseManager.turnOnGlow(targetHouse.positionID);
            slgTalker.say("GoHomeBubble:" + targetHouse.dynamicData.positionID, targetHouse.positionID);
        }
    }
}
