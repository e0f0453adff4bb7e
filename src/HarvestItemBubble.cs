/*
 * Draws a horizontal bar of slots between left and right end caps: finished items first, then one
 * working slot, a bonus slot and a new-space slot. Slots are shown and hidden by moving them to z
 * -0.1 or z 50 rather than by disabling them. initialize must run once before updateInfo, because
 * it creates the slots.
 */
using UnityEngine;
using System.Collections.Generic;

public class HarvestItemBubble : MonoBehaviour
{
    public Transform itembarMidPrefab;
    public SpriteRenderer itembarLeft;
    public SpriteRenderer itembarRight;
    public SpriteRenderer point;

    public float sideLength = 0.5f;
    public float midLength = 0.55f;

    public int totalDisplayCount = 6;

    private List<Transform> itembarMid = new List<Transform>();

    public void initialize(int itemCnt)
    {
        // The prefab itself becomes slot 0, so itemCnt + 1 slots exist; this must cover every slot
        // updateInfo may use, which is capped at totalDisplayCount.
        itembarMid.Add(itembarMidPrefab);
        for (int i = 0; i < itemCnt; i++)
        {
            Transform newT = GameObject.Instantiate(itembarMidPrefab) as Transform;
            newT.parent = transform;
            itembarMid.Add(newT);
        }
        updateInfo(0, 0, false, false);
    }

    public void updateInfo(int itemDoneCnt, int itemWorkingCnt, bool isBonusHour, bool isNewSpaceUnlock) {
        evoItemHintHide();

        int displayCnt = itemDoneCnt + itemWorkingCnt + (isNewSpaceUnlock ? 1 : 0) + (isBonusHour ? 1 : 0);
        if (displayCnt == 0 && !isNewSpaceUnlock)
        {
            itembarLeft.enabled = false;
            itembarRight.enabled = false;
            point.enabled = false;
            return;
        }
        // Entries beyond totalDisplayCount are cut off from the end of the order.
        if (displayCnt > totalDisplayCount)
        {
            displayCnt = totalDisplayCount;
        }

        itembarLeft.enabled = true;
        itembarRight.enabled = true;
        point.enabled = true;
        // With 3 slots, sideLength 0.5 and midLength 0.55, the bar is 2.65 wide, the caps sit at x
        // -0.825 and 0.825, and the slot centres are at -0.55, 0 and 0.55.
        float totalLength = sideLength + midLength * displayCnt + sideLength;
        float leftPosX = totalLength * -0.5f + sideLength;
        Vector3 v = itembarLeft.transform.localPosition;
        v.x = leftPosX;
        itembarLeft.transform.localPosition = v;
        v = itembarRight.transform.localPosition;
        v.x = totalLength * 0.5f - sideLength;
        itembarRight.transform.localPosition = v;

        int roll = 0;
        for (int i = 0; i < displayCnt; i++) {
            itembarMid[i].localPosition = itembarLeft.transform.localPosition + Vector3.right * (i + 0.5f) * midLength;
            Transform done = itembarMid[i].Find("Treasure");
            Transform doing = itembarMid[i].Find("ItemWorking");
            Transform newSpace = itembarMid[i].Find("NewSpace");
            Transform bonus = itembarMid[i].Find("Bonus");
            hideItem(done);
            hideItem(doing);
            hideItem(newSpace);
            hideItem(bonus);

            // roll counts the extra slots already placed after the finished ones, so the bonus
            // slot follows the working slot and the new-space slot follows both; only one working
            // slot is drawn, whatever itemWorkingCnt is.
            if (i < itemDoneCnt)
            {
                showItem(done);
            }
            else if (i == itemDoneCnt && itemWorkingCnt > 0)
            {
                showItem(doing);
                roll++;
            }
            else if (i == itemDoneCnt + roll && isBonusHour)
            {
                showItem(bonus);
                roll++;
            }
            else if (i == itemDoneCnt + roll && isNewSpaceUnlock)
            {
                showItem(newSpace);
            }
        }
    }

    private void evoItemHintHide()
    {
        for (int i = 0; i < itembarMid.Count; i++) {
            // Every slot, used or not, is pushed to z 50 before the bar is redrawn.
            Vector3 hidePosition = itembarMid[i].localPosition; 
            hidePosition.z = 50f; 
            itembarMid[i].localPosition = hidePosition;
        }
    }

    private void showItem(Transform target)
    {
        Vector3 tmp = target.localPosition;
        tmp.z = -0.1f;
        target.localPosition = tmp;
    }

    private void hideItem(Transform target)
    {
        Vector3 tmp = target.localPosition;
        tmp.z = 50f;
        target.localPosition = tmp;
    }
}
