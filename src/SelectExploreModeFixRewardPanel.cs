/*
 * Builds the reward widgets for the explore dialog. The fixed panel fills one display per slot
 * with an item id derived from the zone id. The two scroll adders lay reward displays out in a
 * single horizontal row. setRewardList stores the list and buffs, then runs updateInfo. updateInfo
 * adds displays when the list grows, and it hides displays beyond the list's length instead of
 * destroying them. The locked variant also gives each display the Discovery.
 */
using UnityEngine;
using System.Collections.Generic; 

public class SelectExploreModeDisplay : ItemDisplay {
    public void initialize() {
        base.initialize(true, false);
    }

    public override void hide() {
        base.hide();
    }
}

public class SelectExploreModeFixRewardPanel : UIIcon {

    public ItemDisplay[] rewards;

    public void initialize() {
        for (int i = 0; i < rewards.Length; ++i) {
            rewards[i].initialize(true, false);
        }
    }
    public void setItemInfo(int id){ // 500 + 10 * pos + id
        for(int i  = 0; i < rewards.Length; ++i) {
            // For example, zone id 3 with three slots gives 503, 513 and 523, each with count 1
            // and factor 1.
            ItemInfoObject item = new ItemInfoObject(500 + 10 * i + id, 1, 1f);
            rewards[i].setItem(item);
        }
    }

    public override void hide() {
        base.hide();
    }
}

public class SelectExploreModeRandomRewardScrollAdder : UIScrollFieldAdder {
    public int itemInRow;

    public Transform rewardPrefab;
    public List<ItemInfoObject> randomRewardList = new List<ItemInfoObject>();
    
    public List<Transform> items = new List<Transform>();
    protected float itemSize = 1f;

    protected Dictionary<string, float> buffedEffect;

    public override void initializingAdder() {
        base.initializingAdder();
    }

    public override void updateScrollFieldElements() {
    }

    public override void updateInfo() {
        // Creates displays only for the indices the pool still lacks, so each display is created
        // once and reused on later calls.
        if (items.Count < randomRewardList.Count) {
            for (int i = items.Count; i < randomRewardList.Count; ++i) {
                createNewElement(i);
            }
        }

        // Fills and shows the first randomRewardList.Count displays and hides the rest.
        for(int i = 0; i < items.Count; ++i) {
            if (i < randomRewardList.Count) {
                items[i].GetComponent<ExploreItemDisplay>().setBuffedEffect(buffedEffect);
                items[i].GetComponent<ItemDisplay>().setItem(randomRewardList[i]);

                items[i].transform.localScale = Vector3.one * itemSize;
                showAnItem(items[i]);
            }
            else {
                hideAnItem(items[i]);
            }
        }
        
        content.transform.localPosition = new Vector3(0f, 0f, 0f);
        content.height = scrollField.height;
        // If the row fits, the content matches the field's width. Otherwise the width is the
        // padding plus, for each item, the first item's height and both margins. For example,
        // padding 0.1+0.1, height 1, margins 0.05+0.05 and 6 items give 6.8.
        if (randomRewardList.Count <= itemInRow) {
            content.width = scrollField.width;
        }
        else {
            content.width = padding.x + padding.z;
            content.width += items[0].GetComponent<UIComponent>().height * randomRewardList.Count;
            content.width += (margin.x + margin.z) * (randomRewardList.Count);
        }
    }

    public void setRewardList(List<ItemInfoObject> itemInfoObjs, Dictionary<string, float> buffedEffect) {
        // Keeps a reference to the caller's list rather than a copy.
        randomRewardList = itemInfoObjs;
        this.buffedEffect = buffedEffect;
        updateInfo();
    }

    /// <summary>
    /// Relies on i equalling the new index after Add, so items[i − 1] is the previous display.
    /// </summary>
    protected override void createNewElement(int i) {
        Transform newReward = Instantiate<Transform>(rewardPrefab);
        newReward.GetComponent<ItemDisplay>().initialize(true, false);
        items.Add(newReward);

        content.addChild(newReward.GetComponent<UIIcon>());
        Vector3 newPos = new Vector3();
        float prefabWidth = newReward.GetComponent<UIComponent>().width;
        float prefabHeight = newReward.GetComponent<UIComponent>().height;
        if (i == 0) {
            // With width 1, padding.x 0.1 and margins of 0.05 each, the centres fall at 0.65,
            // 1.75, 2.85 and so on.
            newPos.x = padding.x + margin.x + prefabWidth / 2f;
        }
        else {
            newPos.x = items[i - 1].localPosition.x;
            newPos.x += prefabWidth + margin.x + margin.z;
        }
        // Every item sits on one row, half an item height plus the top padding and margin below
        // the top of the content.
        newPos.y = 0f - (padding.y + margin.y + prefabHeight / 2f);
        newReward.localPosition = newPos;
    }
}

public class SelectExploreModeRandomRewardScrollAdderLocked : SelectExploreModeRandomRewardScrollAdder {
    private Discovery discovery;

    public override void updateInfo() {
        if (items.Count < randomRewardList.Count) {
            for (int i = items.Count; i < randomRewardList.Count; ++i) {
                createNewElement(i);
            }
        }

        for (int i = 0; i < items.Count; ++i) {
            if (i < randomRewardList.Count) {
                items[i].GetComponent<ExploreItemDisplay>().setBuffedEffect(buffedEffect);
                // The same layout as the base class, but this display's setItem also receives the
                // stored Discovery.
                items[i].GetComponent<ExploreItemDisplay>().setItem(discovery, randomRewardList[i]);

                items[i].transform.localScale = Vector3.one * itemSize;
                showAnItem(items[i]);
            }
            else {
                hideAnItem(items[i]);
            }
        }

        content.transform.localPosition = new Vector3(0f, 0f, 0f);
        content.height = scrollField.height;
        if (randomRewardList.Count <= itemInRow) {
            content.width = scrollField.width;
        }
        else {
            content.width = padding.x + padding.z;
            content.width += items[0].GetComponent<UIComponent>().height * randomRewardList.Count;
            content.width += (margin.x + margin.z) * (randomRewardList.Count);
        }
    }

    public void setRewardList(Discovery discovery, List<ItemInfoObject> itemInfoObjs, Dictionary<string, float> buffedEffect) {
        this.discovery = discovery;
        randomRewardList = itemInfoObjs;
        this.buffedEffect = buffedEffect;
        updateInfo();
    }
}
