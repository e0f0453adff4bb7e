/*
 * Fills a scroll list with recommended dino sets for the soul-equip dialog, best first. Each set
 * in the table is scored against the dialog's target type, its equipped souls and the tribe's
 * dinos, and sets of another type score -1 and are left out. Display elements are created only
 * when more are needed, reused on later updates and hidden when extra. The content height grows
 * with the number of sets.
 */
using UnityEngine;
using System.Collections.Generic;

public class SetRecommendScrollAdder : UIScrollFieldAdder
{
    private DatabaseManager dbManager;
    private SoulEquipDialog soulEquipDialog;
    public Transform setDisplayPrefab;

    private List<DinoSetScore> setList = new List<DinoSetScore>();
    private List<Transform> items = new List<Transform>();

    /// <summary>
    /// Pairs a set with its score and the per-member availability flags that its display receives.
    /// </summary>
    public class DinoSetScore
    {
        public DinoSetInfoObject data;
        public float score;
        public bool[] available;

        public DinoSetScore(DinoSetInfoObject data, float score, bool[] available)
        {
            this.data = data;
            this.score = score;
            this.available = available;
        }
    }

    public void initializingAdder(SoulEquipDialog soulEquipDialog)
    {
        dbManager = DatabaseManager.getRuntime();
        this.soulEquipDialog = soulEquipDialog;
        base.initializingAdder();
    }

    public override void updateScrollFieldElements()
    {
    }

    public override void updateInfo()
    {
        getSetList();

        // Elements are only ever added; when the list shrinks, the surplus stays created and
        // hidden.
        if (items.Count < setList.Count)
        {
            for (int i = items.Count; i < setList.Count; i++)
            {
                createNewElement(i);
            }
        }

        for (int i = 0; i < items.Count; i++)
        {
            if (i < setList.Count)
            {
                items[i].GetComponent<SetRecommendDisplay>().setItem(setList[i].data, setList[i].available);
                showAnItem(items[i]);
            }
            else
            {
                hideAnItem(items[i]);
            }
        }

        content.width = scrollField.width;

        // Up to three sets use the field's own height. Beyond that, the height is the top and
        // bottom padding plus 1.06 and both margins per set; a padding sum of 0.2, a margin sum of
        // 0.1 and 5 sets give 0.2 + 5 × 1.16 = 6.0.
        if (setList.Count <= 3)
        {
            content.height = scrollField.height;
        }
        else
        {
            content.height = padding.y + padding.w;
            content.height += 1.06f * setList.Count;
            content.height += (margin.y + margin.w) * setList.Count;
        }
    }

    private void getSetList()
    {
        setList.Clear();

        List<DinoSetScore> orderList = new List<DinoSetScore>();

        foreach (KeyValuePair<int, DinoSetInfoObject> set in dbManager.dinoSetTable)
        {
            orderList.Add(score(set.Value));
        }

        // Sorts by descending score; List.Sort is not stable, so sets with equal scores have no
        // fixed order.
        orderList.Sort((x, y) => y.score.CompareTo(x.score));

        for (int i = 0; i < orderList.Count; i++)
        {
            if (orderList[i].score >= 0f)
            {
                setList.Add(orderList[i]);
            }
        }
    }

    /// <summary>
    /// Members in the same evolution group as any equipped soul count 1.1 each. Each remaining
    /// member the tribe owns in an equipable form counts 1, and missing members count nothing and
    /// are flagged unavailable.
    /// </summary>
    private DinoSetScore score(DinoSetInfoObject s)
    {
        DinoSetScore val = new DinoSetScore(s, -1f, new bool[3] { true, true, true });

        if (s.targetType != soulEquipDialog.targetType)
        {
            return val;
        }

        List<int> staticIDs = soulEquipDialog.targetSoulStaticIDs;
        List<int> notEquipped = new List<int>();

        notEquipped.AddRange(s.dinoIds);

        // Walks backwards so that RemoveAt does not skip entries.
        for (int i = notEquipped.Count - 1; i >= 0; --i)
        {
            for(int j=0; j<staticIDs.Count; ++j)
            {
                if (Dino.isSameEvoGroup(staticIDs[j], notEquipped[i], dbManager))
                {
                    notEquipped.RemoveAt(i);
                    break;
                }
            }
        }

        // Example: with one member equipped, one owned and one missing, the score is (3 − 2) × 1.1
        // = 1.1, then + 1 = 2.1, and only the missing member's flag is false. A set with no
        // matches scores 0 and is still listed.
        val.score = (3 - notEquipped.Count) * 1.1f;

        for (int j = notEquipped.Count - 1; j >= 0; j--)
        {
            bool isInDBinventory = dbManager.tribeInfo.dinos.FindIndex(x => Dino.isSameEvoGroup(x.staticDataID, notEquipped[j], dbManager) && soulEquipDialog.isEquipable(x)) >= 0;

            if (!isInDBinventory)
            {
                // The flag index is the member's position in the set's own dinoIds.
                val.available[System.Array.FindIndex(s.dinoIds, x => x == notEquipped[j])] = false;

                notEquipped.RemoveAt(j);
            }
        }

        val.score += notEquipped.Count * 1f;

        return val;
    }

    protected override void createNewElement(int i)
    {
        Transform newSet = Instantiate(setDisplayPrefab);
        newSet.GetComponent<SetRecommendDisplay>().initialize(soulEquipDialog);
        items.Add(newSet);

        content.addChild(newSet.GetComponent<UIComponent>());

        Vector3 pos = new Vector3(0f, 0f, -0.1f);
        float dinoHeight = 1.06f;

        // The first element sits at padding.y + margin.y, and each later one is 1.06 plus both
        // margins lower than the one before, so elements must be created in index order.
        if (i == 0)
        {
            pos.y = (padding.y + margin.y);
        }
        else
        {
            pos.y = items[i - 1].localPosition.y;
            pos.y -= (dinoHeight + margin.w + margin.y);
        }

        newSet.localPosition = pos;
    }
}
