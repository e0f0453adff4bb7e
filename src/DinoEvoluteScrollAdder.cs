/*
 * Builds and lays out the evolution pages of the scroll field. getDinoList follows evoID links
 * from the dino's current species until -1, giving a chain of N species and N - 1 pages, each
 * comparing one species with the next. updateInfo creates missing pages, fills the first N - 1,
 * hides the rest and sizes the content. resetScroll sets the dino, refreshes, returns to page 0
 * and tells the dialog the page count. snapTo and setCenter turn a scroll position into a clamped
 * page index and report it to the dialog's hint bar.
 */
using UnityEngine;
using System.Collections.Generic;

public class DinoEvoluteScrollAdder : UIScrollFieldAdder
{
    private DatabaseManager dbManager;
    private DinoDialogs dinoDialogs;
    DinoEvoluteDialog dinoEvoluteDialog;

    public Transform dinoEvoluteDisplay;


    float displayWidth;
    List<DinoStaticInfoObject> dinosStaticDataList = new List<DinoStaticInfoObject>(); //for updating
    List<Transform> dinoEvoluteDisplayList = new List<Transform>();
    DinoStaticInfoObject dinoStaticData;
    DinoDynamicInfoObject dinoDynamicData;

    public void initializingAdder(DinoDialogs dinoDialogs, DinoEvoluteDialog dinoEvoluteDialog)
    {
        dbManager = DatabaseManager.getRuntime();
        this.dinoDialogs = dinoDialogs;
        this.dinoEvoluteDialog = dinoEvoluteDialog;
        initializingAdder();
    }

    public override void updateInfo()
    {
        getDinoList();

        // Pages are reused across dinos and only the shortfall is created, so the page list never
        // shrinks.
        if (dinoEvoluteDisplayList.Count < (dinosStaticDataList.Count - 1)) //extra
        {
            for (int k = dinoEvoluteDisplayList.Count; k < (dinosStaticDataList.Count - 1); ++k) //only new need create
            {
                createNewElement(k);
            }
        }


        for (int k = 0; k < dinoEvoluteDisplayList.Count; ++k)
        {
            if (k < (dinosStaticDataList.Count - 1)) // create
            {
                // Page k compares chain entry k with entry k + 1, and only page 0 gets firstpage
                // true.
                dinoEvoluteDisplayList[k].GetComponent<DinoEvoluteDisplay>().setInfo(dinoDynamicData, dinosStaticDataList[k], dinosStaticDataList[k + 1], k == 0 ? true : false);
                showAnItem(dinoEvoluteDisplayList[k]);
            }
            else // inactive
            {
                hideAnItem(dinoEvoluteDisplayList[k]);
            }

        }

        //adjust the width of content to get the right percentage for singing.
        if (dinosStaticDataList.Count - 1 <= 1) //count of element <= 1
        {
            content.width = scrollField.width;
        }
        else
        {
            content.width = scrollField.width - displayWidth
            + (displayWidth + margin.x + margin.z) * (dinosStaticDataList.Count - 1) - margin.x;
        }
        content.height = scrollField.height;
    }

    public void resetScroll(Dino dino)
    {
        dinoStaticData = dbManager.dinoSettings[dino.staticDataID];
        // The dynamic record is looked up by id in the tribe's dino list.
        dinoDynamicData = dbManager.tribeInfo.dinos.Find(x => x.id == dino.id);
        updateInfo();

        // Content goes back to the origin, and snapping at zero selects page 0 and updates the
        // hint bar.
        content.transform.localPosition = Vector3.zero;
        snapTo(Vector2.zero);
        dinoEvoluteDialog.showHintComponent(dinosStaticDataList.Count - 1);
    }

    override public Vector2 snapTo(Vector2 currentPos)
    {
        // Converts the position to pages of one item pitch; setCenter rounds it and clamps it
        // to the valid range.
        float posX = currentPos.x / (displayWidth + margin.x + margin.z);

        int zoneId = setCenter(posX);
        if (zoneId >= 0)
        {
            // For example, pitch 440 and x -500 give -1.14, which becomes page 1 and snaps to
            // -440.
            posX = (displayWidth + margin.x + margin.z) * (-zoneId);
        }

        // Only x is computed; y is returned as NaN.
        return new Vector2(posX, float.NaN);
    }


    private int setCenter(float x)
    {
        // Content moves negative as later pages come into view, so the rounded page is negated.
        // With no pages, -1 tells snapTo not to snap; otherwise the page is clamped to 0 through N
        // - 2.
        int pageNum = Mathf.RoundToInt(x) * -1;

        if (dinosStaticDataList.Count - 1 == 0)
        {
            return -1;
        }
        else if (pageNum < 0)
        {
            pageNum = 0;
        }
        else if (pageNum >= (dinosStaticDataList.Count - 1))
        {
            pageNum = dinosStaticDataList.Count - 2;
        }
        dinoEvoluteDialog.setHintComponent(pageNum);
        return pageNum;
    }

    void getDinoList()
    {
        dinosStaticDataList.Clear();
        dinosStaticDataList.Add(dinoStaticData);

        DinoStaticInfoObject evoDinoStaticData = dinoStaticData;
        // The chain ends at evoID -1. A species whose evoID is -1 yields one entry and so no
        // pages.
        while (evoDinoStaticData.evoID != -1)
        {
            DinoStaticInfoObject nextDinoStaticData = dbManager.dinoSettings[evoDinoStaticData.evoID];
            dinosStaticDataList.Add(nextDinoStaticData);

            evoDinoStaticData = nextDinoStaticData;
        }
    }

    protected override void createNewElement(int i)
    {
        //creat new .
        Transform newInfo = Transform.Instantiate(dinoEvoluteDisplay);
        newInfo.GetComponent<DinoEvoluteDisplay>().initialize(dinoDialogs);
        //add to list
        dinoEvoluteDisplayList.Add(newInfo);
        // add to scroll
        content.addChild(newInfo.GetComponent<UIIcon>());
        // set it position
        Vector3 newElementPosition = new Vector3(0, -2.2f, -0.1f);
        // displayWidth is read again from each new page, so the layout expects every page to share
        // one width.
        displayWidth = newInfo.GetComponent<UIComponent>().width;
        // The first page sits at the field's center, and each later page sits one pitch right of
        // the one before. The new page is already in the list at index i, so i - 1 is its
        // predecessor.
        switch (i)
        {
            case 0:   //first one should be centered.
                newElementPosition.x = scrollField.width / 2;
                break;
            default:
                newElementPosition.x = dinoEvoluteDisplayList[i - 1].localPosition.x + displayWidth + margin.x + margin.z;
                break;
        }
        newInfo.localPosition = newElementPosition;
    }
}
