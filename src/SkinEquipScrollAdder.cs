/*
 * Fills a horizontal scroll field with one SkinEquipDisplay card per skin the dialog's target dino
 * can wear: its default skin first, then the other available skins the player owns.
 * initializingAdder(SkinEquipDialog) must run first so that dbManager and the dialog are set.
 * updateInfo rebuilds the skin list, creates missing cards, reuses or hides existing ones, and
 * sizes the content to fit. snapTo turns a scroll position into the nearest card index, reports
 * the centred skin and page to the dialog through setCenter, and returns the x offset that centres
 * that card.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkinEquipScrollAdder : UIScrollFieldAdder
{
    DatabaseManager dbManager;

    List<int> skinList = new List<int>();
    SkinEquipDialog skinEquipDialog;

    public Transform skinEquipDisplayPrefab;

    List<Transform> items = new List<Transform>();

    /// <summary>
    /// Holds -1 when there is no skin to centre.
    /// </summary>
    public int centeredSkin = -1;

    /// <summary>
    /// Width of the most recently created card, used as the spacing between cards.
    /// </summary>
    float itemWidth;

    public void initializingAdder(SkinEquipDialog skinEquipDialog)
    {
        dbManager = DatabaseManager.getRuntime();
        this.skinEquipDialog = skinEquipDialog;
        initializingAdder();
    }

    public override void updateInfo()
    {
        getSkinList();

        // Cards are never destroyed. Surplus cards are hidden and reused when the list grows
        // again.
        if (items.Count < skinList.Count)
        {
            for (int i = items.Count; i < skinList.Count; ++i)
            {
                createNewElement(i);
            }
        }

        for (int i = 0; i < items.Count; ++i)
        {
            if (i < skinList.Count)
            {
                items[i].GetComponent<SkinEquipDisplay>().setDino(skinEquipDialog.target.staticDataID, skinList[i]);
                showAnItem(items[i]);
            }
            else
            {
                hideAnItem(items[i]);
            }
        }

        if (skinList.Count <= 1)
        {
            content.width = scrollField.width;
        }
        else
        {
            // Makes the content wide enough for the last card to reach the centre. For example, a
            // field of 10, cards of 4, margins x and z of 0.5 and three skins give 10 − 4 + 5 × 3
            // − 0.5 = 20.5.
            content.width = scrollField.width - itemWidth + (itemWidth + margin.x + margin.z) * skinList.Count - margin.x;
        }
        content.height = scrollField.height;
    }

    void getSkinList()
    {
        DinoStaticInfoObject d = skinEquipDialog.target.staticData;
        skinList.Clear();
        // The default skin is always entry 0, and the loop skips it so it is never listed twice.
        skinList.Add(d.defaultSkinId);

        for (int i = 0; i < d.availableSkinIdList.Count; ++i)
        {
            int skinstaticID = d.availableSkinIdList[i];
            if (skinstaticID != d.defaultSkinId && dbManager.possessDinoSkinsList.Contains(skinstaticID))
            {
                skinList.Add(skinstaticID);
            }
        }
    }

    public void resetScroll()
    {
        updateInfo();
        content.transform.localPosition = Vector3.zero;
        snapTo(Vector2.zero);
    }

    public override Vector2 snapTo(Vector2 currentPos)
    {
        // For example, x = −12 in a field 10 wide gives −1.2, which setCenter turns into card 1.
        // The returned offset is then −1 times the card pitch.
        float deltaPosition = currentPos.x / scrollField.width;
        int id = setCenter(deltaPosition);
        if (id >= 0)
        {
            deltaPosition = (itemWidth + margin.x + margin.z) * (-id);
        }
        return new Vector2(deltaPosition, float.NaN);
    }

    int setCenter(float x)
    {
        // Content moves toward negative x as later cards come into view, hence the sign flip.
        // Out-of-range indexes are clamped to the first or last card.
        int id = Mathf.RoundToInt(x) * -1;
        if (skinList.Count == 0)
        {
            centeredSkin = -1;
            return -1;
        }

        if (id < 0)
        {
            id = 0;
        }
        else if (id >= skinList.Count)
        {
            id = skinList.Count - 1;
        }
        centeredSkin = skinList[id];
        skinEquipDialog.setCenteredSkin(centeredSkin);
        skinEquipDialog.pageHint.changePage(id);
        return id;
    }

    protected override void createNewElement(int i)
    {
        Transform t = GameObject.Instantiate(skinEquipDisplayPrefab);
        t.GetComponent<SkinEquipDisplay>().initialize();
        items.Add(t);
        content.addChild(t.GetComponent<UIComponent>());


        // The first card is centred in the field. Creation order matters, because each later card
        // is placed one pitch to the right of items[i − 1].
        Vector3 pos = new Vector3(0, -1 * scrollField.height + 0.48f, -0.1f);

        itemWidth = t.GetComponent<UIComponent>().width;

        if (i == 0)
        {
            pos.x = scrollField.width / 2;
        }
        else
        {
            pos.x = items[i - 1].localPosition.x + itemWidth + margin.x + margin.z;
        }

        t.localPosition = pos;
    }
}
