/*
 * Drives the village expansion sign: it shows either the tribal level needed for the next space or
 * that space's coin cost, and buys the space when tapped. Update polls coin and tribal level and
 * redraws only when one of them changes. A tap starts one purchase coroutine at a time. That
 * coroutine moves the camera, asks the player to pay with coin or soulgems, creates the space
 * through the database, adjusts local balances and spawns the new tower. initialize must run
 * first; until then Update does nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ExpandSign : MonoBehaviour {
    private DatabaseManager dbManager;
    private WindowManager windowManager;
    private TribalManager tribalManager;

    private TextMeshEx label;
    private TextMeshEx levelRequire;
    private SpriteRenderer goldIcon;
    private TextMesh costLabel;

    private bool isAvailable;
    private bool isExpanding;

    /// <summary>
    /// Both start at -1, so the first Update after initialize always redraws.
    /// </summary>
    private int prvCoin = -1;
    private int prvTribalLv = -1;

    public void initialize()
    {
        dbManager = DatabaseManager.getRuntime();
        windowManager = WindowManager.getRuntime();
        tribalManager = GameObject.Find("Managers").GetComponent<TribalManager>();

        label = transform.Find("Label").GetComponent<TextMeshEx>();
        label.setText(dbManager.localeString("dialogs", "tribel", "expansionVillage"));

        levelRequire = transform.Find("LevelRequire").GetComponent<TextMeshEx>();
        goldIcon = transform.Find("Gold_Small").GetComponent<SpriteRenderer>();
        costLabel = transform.Find("Cost").GetComponent<TextMesh>();

        GetComponent<HouseBumper>().initialize(transform);

        UIEventListener listener = GetComponent<UIEventListener>();
        // Both tap and press-end call expand; the isExpanding guard stops one touch that raises
        // both from starting two purchases.
        listener.OnTapDelegateList += expand;
        listener.OnPressEndDelegateList += expand;
    }

    private void Update()
    {
        if (dbManager == null)
        {
            return;
        }
        if (dbManager.tribeInfo.coin == prvCoin && dbManager.tribeInfo.tribalLevel == prvTribalLv)
        {
            return;
        }
        prvCoin = dbManager.tribeInfo.coin;
        prvTribalLv = dbManager.tribeInfo.tribalLevel;

        updateInfo();
    }

    public void updateInfo() {
        // When no more space can be added, the sign is hidden and its collider disabled, so it can
        // no longer be tapped.
        if (!tribalManager.houseManager.isExpandable())
        {
            hide();
            return;
        }
        GetComponent<Collider2D>().enabled = true;

        // distinguish lack of level or resource
        SpaceRequirement space = dbManager.spaceRequirement[dbManager.tribeInfo.getTowerCount() + 1];
        // The entry at tower count + 1 is the requirement for the next space; with 3 towers, for
        // example, entry 4 is read.
        if (dbManager.tribeInfo.tribalLevel < space.requiredlv)
        {
            isAvailable = false;
            goldIcon.enabled = false;
            costLabel.GetComponent<Renderer>().enabled = false;
            levelRequire.setText(string.Format(dbManager.localeString("dialogs", "tribe", "unlockTribeLevel2"), space.requiredlv));
            levelRequire.GetComponent<Renderer>().enabled = true;
            return;
        }

        // Lacking coin still leaves the sign available, because expandSpace then offers soulgem
        // payment; only the cost turns red.
        isAvailable = true;
        goldIcon.enabled = true;
        levelRequire.GetComponent<Renderer>().enabled = false;

        costLabel.text = space.resource.ToString();
        if (dbManager.tribeInfo.coin < space.resource)
        {
            costLabel.color = new Color(0.73f, 0.0f, 0.08f);
        }
        else
        {
            isAvailable = true;
            costLabel.color = new Color(1.0f, 0.77f, 0.0f);
        }
        // add icon and resource here
        costLabel.GetComponent<Renderer>().enabled = true;
        // Lays out the icon and cost text as one group: with text 0.5 wide, iconWidth is 0.86, the
        // text goes to x = -0.15 and the icon to x = -0.33, 0.18 to its left.
        float iconWidth = costLabel.GetComponent<Renderer>().bounds.size.x + 0.36f;
        costLabel.transform.localPosition = new Vector3(-0.08f - iconWidth / 2.0f + 0.36f, 0.78f, -0.10f);
        goldIcon.transform.localPosition = new Vector3(-0.08f - iconWidth / 2.0f + 0.18f, 0.78f, -0.10f);
    }

    public void hide()
    {
        GetComponent<Collider2D>().enabled = false;
        GetComponent<Renderer>().enabled = false;
        label.GetComponent<Renderer>().enabled = false;
        levelRequire.GetComponent<Renderer>().enabled = false;
        goldIcon.enabled = false;
        costLabel.GetComponent<Renderer>().enabled = false;
    }

    public void expand(GameObject go)
    {
        if (isAvailable && !isExpanding)
        {
            isExpanding = true;
            StartCoroutine(runExpand());
        }
    }

    private IEnumerator runExpand()
    {
        // Waits for the whole purchase to end, including early exits after a declined dialog,
        // before taps are accepted again.
        yield return StartCoroutine(expandSpace());
        isExpanding = false;
    }

    private void OnDisable()
    {
        // Coroutines stop when the object is disabled, so the sign must accept taps again.
        isExpanding = false;
    }

    private IEnumerator expandSpace()
    {
        // Centres the camera on the sign and waits for its reported travel time before asking
        // anything.
        float eta = tribalManager.cameraCtrl.moveTo(transform.position);

        if (eta > 0.0f)
        {
            yield return new WaitForSeconds(eta);
        }

        SpaceRequirement req = dbManager.spaceRequirement[dbManager.tribeInfo.getTowerCount() + 1];

        int cost = req.resource;
        int soulgemCost = dbManager.getSoulgemCost(cost);

        int resourceType = (int)DatabaseManager.PayType.Coin;
        int dialogResult = -1;
        // There are three cases. If neither coin nor soulgems suffice, only the store is offered
        // and nothing is bought. If coin is short but soulgems suffice, soulgem payment must be
        // confirmed. Otherwise the coin price is confirmed. dialogResult starts at -1, so any
        // answer other than Yes ends the purchase.
        if (dbManager.tribeInfo.coin < cost && dbManager.tribeInfo.soulGem < soulgemCost)
        {
            yield return StartCoroutine(SystemDialog.yesNoDialog(
                string.Format(dbManager.localeString("dialogs", "notEnoughCoinNorSoulgem"), soulgemCost, dbManager.tribeInfo.soulGem),
                (r) => { dialogResult = r; },
                string.Empty, string.Empty));
            if (dialogResult == (int)SystemDialog.DialogResult.Yes)
            {
                windowManager.open("storeDialogs", StoreDialogs.StoreDialogEntry.cashStore);
            }
            yield break;
        }
        else if (dbManager.tribeInfo.coin < cost)
        {
            yield return StartCoroutine(SystemDialog.confirmSpendSoulgemDialog(
                dbManager.localeString("dialogs", "confirmExpansionVillageWithSoulgem"), soulgemCost,
                (r) => { dialogResult = r; }));
            if (dialogResult == (int)SystemDialog.DialogResult.Yes)
            {
                resourceType = (int)DatabaseManager.PayType.Soulgem;
            }
            else
            {
                yield break;
            }
        }
        else
        {
            yield return StartCoroutine(SystemDialog.yesNoDialog(
                string.Format(dbManager.localeString("dialogs", "tribel", "confirmExpansionVillage"), cost),
                (r) => { dialogResult = r; },
                string.Empty, string.Empty));
            if (dialogResult != (int)SystemDialog.DialogResult.Yes)
            {
                yield break;
            }
        }
        // Shows the connecting splash while the database creates the space at the next position.
        SystemDialog.showConnectingSplash();

        HouseDynamicInfoObject houseInfo = new HouseDynamicInfoObject();
        houseInfo.positionID = dbManager.tribeInfo.getTowerCount() + 1;
        yield return StartCoroutine(dbManager.createSpace(houseInfo, resourceType));
        SystemDialog.hideConnectingSplash();

        tribalManager.tribe.houses.Add(houseInfo);
        dbManager.missionCenter.updateMissionProgress();

        // Local balances are reduced only after createSpace returns, by the same amounts the
        // dialogs showed.
        if (resourceType == (int)DatabaseManager.PayType.Coin)
        {
            dbManager.tribeInfo.coin -= cost;
        }
        else
        {
            dbManager.tribeInfo.soulGem -= soulgemCost;
            // Soulgem purchases also pass the amount spent to the store event update.
            yield return StartCoroutine(dbManager.shop.updateStoreEventWithUI(false, soulgemCost));
        }

        tribalManager.gainExp(DatabaseManager.EventType.createSpace);

        // Builds the tower object from the new data and registers it with the SLG house manager.
        Tower houseObject = tribalManager.houseManager.instantiateTower(houseInfo);
        SLGHouseManager slgHM = tribalManager.GetComponent<SLGHouseManager>();
        slgHM.appendSLGTower(houseObject);

        // If yet another space can be bought, the tribal manager expands and the camera returns to
        // the sign.
        if (tribalManager.houseManager.isExpandable())
        {
            tribalManager.expandSpace();
            tribalManager.cameraCtrl.moveTo(transform.position);
        }
    }
}
