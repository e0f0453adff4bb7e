/*
 * Shows one selectable entry in a country list. initialize finds the child label and flag and
 * fills them with the localized name and a flag sprite loaded by the country key. It also hooks
 * tap and press-end to report this country back to the owning SelectCountryDialog. setCountryInfo
 * swaps the background sprite to mark whether this entry is the selected one.
 */
using UnityEngine;

public class CountryDisplay : UIIcon
{
    DatabaseManager dbManager;

    SelectCountryDialog selectCountryDialog;

    public Sprite selfBG;
    public Sprite normalBG;

    string countryName;

    TextMeshEx countryNameLabel;
    SpriteRenderer countryFlag;

    public void initialize(SelectCountryDialog selectCountryDialog, string countryName)
    {
        dbManager = DatabaseManager.getRuntime();
        this.selectCountryDialog = selectCountryDialog;
        this.countryName = countryName;

        countryNameLabel = transform.Find("CountryName").GetComponent<TextMeshEx>();
        countryFlag = transform.Find("Flag").GetComponent<SpriteRenderer>();

        countryNameLabel.setText(dbManager.localeString("country", countryName));
        // The sprite path is built from the raw country key, so the flag asset has to sit under
        // that exact name for Resources.Load to find it.
        countryFlag.sprite = Resources.Load<Sprite>("UI/MenuDialog/Textures/Country/" + countryName);

        UIEventListener l_listener = transform.GetComponent<UIEventListener>();
        l_listener.OnTapDelegateList += selectCountry;
        l_listener.OnPressEndDelegateList += selectCountry;
    }

    public void setCountryInfo(bool selected)
    {
        if (!selected)
        {
            GetComponent<SpriteRenderer>().sprite = normalBG;
        }
        else
        {
            GetComponent<SpriteRenderer>().sprite = selfBG;
        }
    }

    public void selectCountry(GameObject go)
    {
        selectCountryDialog.selectNewCountry(countryName);
    }

}
