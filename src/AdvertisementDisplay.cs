/*
 * Draws one advertisement page as a clickable sprite. `setAdvertisement` caches the ad's id,
 * portal and picture, using a per-locale default sprite when the data has no picture, and applies
 * the sprite at once; `show` applies it again. A tap logs an analytics click with the ad id and
 * asks the owning dialog to jump to the ad's portal.
 */
using UnityEngine;

public class AdvertisementDisplay : UIIcon
{
    private DatabaseManager dbManager;
    private AdvertisementDialog advertisementDialog;

    /// <summary>
    /// Cached from the data so the click handler needs no reference back to the ad data object.
    /// </summary>
    private int advertisementId;
    private int advertisementPortal;
    private Sprite advertisementPicture;

    //===================================================
    public void initialize(AdvertisementDialog AdvertisementDialog)
    {
        dbManager = DatabaseManager.getRuntime();
        advertisementDialog = AdvertisementDialog;

        // Taps and press-ends both route to the jump handler; `initialize` must run before the
        // first click, because the handler uses `advertisementDialog`.
        UIEventListener btnEvent = transform.GetComponent<UIEventListener>();
        btnEvent.OnTapDelegateList += goToDesignatedDialog;
        btnEvent.OnPressEndDelegateList += goToDesignatedDialog;
    }

    public void setAdvertisement(AdvertisementInfoObject advertisementData)
    {
        advertisementId = advertisementData.id;
        advertisementPortal = advertisementData.advertisementPortal;

        if (advertisementData.advertisementPicture != null)
        {
            advertisementPicture = advertisementData.advertisementPicture;
        }
        else
        {
            // The fallback path is built from the current locale, so each language can supply its
            // own default picture.
            advertisementPicture = Resources.Load<Sprite>("UI/MenuDialog/Textures/Language/" + dbManager.locale + "/advertisementDefault");
        }

        transform.GetComponent<SpriteRenderer>().sprite = advertisementPicture; 
    }

    //===================================================
    private void updateInfo()
    {
        transform.GetComponent<SpriteRenderer>().sprite = advertisementPicture;
    }

    //===================================================
    public override void show()
    {
        updateInfo();
        base.show();
    }

    //===================================================
    public override void hide()
    {
        base.hide();
    }

    //===================================================
    public override void setCutoff(bool _cutoff, Vector4 _cutoffArea)
    {
        base.setCutoff(_cutoff, _cutoffArea);
    }

    //===================================================
    private void goToDesignatedDialog(GameObject go)
    {       
        // Analytics is recorded before the dialog switch, with the id as a string label.
        AnalyticsManager.clickEvent("Advertisement", advertisementId.ToString());
        advertisementDialog.showDesignatedDialog(advertisementPortal);
    }
}
