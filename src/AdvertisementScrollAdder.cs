/*
 * Builds the advertisement pages from the database's active ads and shows one page at a time. On
 * each refresh the pool of display objects grows as needed but never shrinks. Every page is filled
 * and hidden, and `resetScroll` then chooses which page to show and updates the dialog's "n/total"
 * hint. When no ad is active, a single placeholder page with the default picture stands in, so
 * there is always one display to show. `isNext` and `goNext` move forward page by page for the
 * dialog's Confirm button.
 */
using System.Collections.Generic;
using UnityEngine;

public class AdvertisementScrollAdder : UIScrollFieldAdder
{
    private DatabaseManager dbManager;
    private AdvertisementDialog advertisementDialog;
    public Transform advertisementDisplay;
    /// <summary>
    /// Rebuilt on every `updateInfo` from the database list; it holds only ads whose time window
    /// includes now.
    /// </summary>
    private List<AdvertisementInfoObject> advertisementDataList = new List<AdvertisementInfoObject>();
    /// <summary>
    /// Pooled displays that are reused across refreshes; entries are only ever added.
    /// </summary>
    private List<Transform> advertisementDisplayList = new List<Transform>();
    /// <summary>
    /// Zero-based index of the visible page within `advertisementDataList`.
    /// </summary>
    private int currentAdvertisment;

    //===================================================
    public void initialize(AdvertisementDialog advertisementDialog)
    {
        dbManager = DatabaseManager.getRuntime();
        this.advertisementDialog = advertisementDialog;
        initializingAdder();
    }

    //===================================================
    public override void updateInfo()
    {        
        getAdvertisementList();

        // Creates displays for the missing indices only, e.g. 2 existing displays and 4 active ads
        // creates indices 2 and 3.
        if (advertisementDisplayList.Count < advertisementDataList.Count)
        {
            for (int i = advertisementDisplayList.Count; i < advertisementDataList.Count; i++)
            {
                creatNewElement(i);
            }
        }
        else if (advertisementDataList.Count == 0 && advertisementDisplayList.Count == 0)
        {
            // With no ads and no pooled display, one display is still created so the placeholder
            // page has somewhere to go.
            creatNewElement(0);
        }
        for (int i = 0; i < advertisementDisplayList.Count; i++)
        {
            // When no ad is active, every pooled display gets the placeholder with the locale's
            // default sprite.
            if (advertisementDataList.Count == 0)
            {
                AdvertisementInfoObject advertisementData = new AdvertisementInfoObject(1, -1, null, 0, 0);
                advertisementData.advertisementPicture = Resources.Load<Sprite>("UI/MenuDialog/Textures/Language/" + dbManager.locale + "/advertisementDefault");
                advertisementDisplayList[i].GetComponent<AdvertisementDisplay>().setAdvertisement(advertisementData);
            }
            else if (i < advertisementDataList.Count)
            {                
                advertisementDisplayList[i].GetComponent<AdvertisementDisplay>().setAdvertisement(advertisementDataList[i]);
                // Pages are filled but hidden here; only `resetScroll` and `goNext` make a single
                // page visible.
                hideAnItem(advertisementDisplayList[i]);
            }
            else
            {
                // Pooled displays beyond the current ad count stay hidden, e.g. when an ad has
                // expired since the last refresh.
                hideAnItem(advertisementDisplayList[i]);
            }
        }

        content.width = scrollField.width;
        content.height = scrollField.height;
    }

    //===================================================
    public void resetScroll(bool resetPosition = true)
    {
        updateInfo();

        // The index also resets when it no longer fits, e.g. index 2 after the list shrank to 2
        // ads.
        if (resetPosition || currentAdvertisment >= advertisementDataList.Count)
        {
            currentAdvertisment = 0;
        }

        // `Mathf.Max` makes an empty list read as "1/1", which matches the single placeholder page
        // shown.
        advertisementDialog.setHintLabel(currentAdvertisment, Mathf.Max(advertisementDataList.Count, 1));
        showAnItem(advertisementDisplayList[currentAdvertisment]);
    }

    //===================================================
    private void getAdvertisementList()
    {
        advertisementDataList.Clear();
        foreach (AdvertisementInfoObject updateInfo in dbManager.advertisementDataList)
        {
            // The window is half-open: an ad appears from its start time and disappears exactly at
            // its end time.
            if (updateInfo.advertisementStartTime <= DatabaseManager.now && DatabaseManager.now < updateInfo.advertisementEndTime)
            {
                advertisementDataList.Add(updateInfo);
            }
        }
    }

    //===================================================
    protected void creatNewElement(int i)
    {       
        Transform newAdvertisementDisplay = (Transform)Instantiate(advertisementDisplay);
        newAdvertisementDisplay.GetComponent<AdvertisementDisplay>().initialize(advertisementDialog);

        advertisementDisplayList.Add(newAdvertisementDisplay);
        content.addChild(newAdvertisementDisplay.GetComponent<UIIcon>());

        Vector3 position = new Vector3(0, -1.96f, 0);
        int index = i;        

        // Only the first display gets z -0.1; all later ones are placed at z 50. Every display is
        // centred horizontally at half the field width.
        if (index == 0)
        {
            position.z = -0.1f;
        }
        else
        {
            position.z = 50.0f;
        }

        position.x = scrollField.width/2;
        newAdvertisementDisplay.localPosition = position;        
    }

    //===================================================
    public bool isNext()
    {
        // For example, page 1 of 3 ads gives 2 < 3, so a next page exists; on page 2 it does not.
        return currentAdvertisment + 1 < advertisementDataList.Count;
    }

    //===================================================
    public void goNext()
    {
        // The caller checks `isNext` first, so the incremented index stays inside both lists.
        hideAnItem(advertisementDisplayList[currentAdvertisment]);
        currentAdvertisment ++;
        showAnItem(advertisementDisplayList[currentAdvertisment]);
        advertisementDialog.setHintLabel(currentAdvertisment, advertisementDataList.Count);
    }
}
