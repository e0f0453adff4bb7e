using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Vertical list of the countries a player can pick, one CountryDisplay each, with the dialog's
/// current country marked. updateInfo rebuilds it over the next frames and sets updateDone when
/// finished; the dialog clears the flag.
/// </summary>
public class SelectCountryScrollAdder : UIScrollFieldAdder
{
    private SelectCountryDialog selectCountryDialog;
    public Transform countryDisplayPrefab;
    /// <summary>
    /// The country names, each both the locale key under "country" and the flag's file name.
    /// </summary>
    public string[] countryNames = new string[0];
    /// <summary>
    /// Rows that fit the visible field.
    /// </summary>
    public int visibleRows = 4;

    public bool updateDone;

    private List<Transform> items = new List<Transform>();

    public void initialize(SelectCountryDialog selectCountryDialog)
    {
        this.selectCountryDialog = selectCountryDialog;
        initializingAdder();
    }

    public override void updateInfo()
    {
        updateDone = false;
        StartCoroutine(update());
    }

    IEnumerator update()
    {
        // Displays are made one a frame, so a long list does not stall the opening.
        for (int i = items.Count; i < countryNames.Length; i++)
        {
            createNewElement(i);
            yield return null;
        }

        for (int i = 0; i < items.Count; i++)
        {
            CountryDisplay display = items[i].GetComponent<CountryDisplay>();
            if (i < countryNames.Length)
            {
                display.setCountryInfo(countryNames[i] == selectCountryDialog.countryName);
                showAnItem(items[i]);
            }
            else
            {
                hideAnItem(items[i]);
            }
        }

        content.width = scrollField.width;
        if (countryNames.Length <= visibleRows)
        {
            content.height = scrollField.height;
        }
        else
        {
            content.height = padding.y + padding.w;
            content.height += (items[0].GetComponent<UIComponent>().height + margin.y + margin.w) * countryNames.Length;
        }

        updateDone = true;
    }

    protected override void createNewElement(int i)
    {
        Transform t = (Transform)Instantiate(countryDisplayPrefab);
        t.GetComponent<CountryDisplay>().initialize(selectCountryDialog, countryNames[i]);
        items.Add(t);
        content.addChild(t.GetComponent<UIComponent>());

        float height = t.GetComponent<UIComponent>().height;
        Vector3 pos = new Vector3(scrollField.width / 2, 0, -0.1f);
        if (i == 0)
        {
            pos.y = -(padding.y + margin.y + height / 2);
        }
        else
        {
            pos.y = items[i - 1].localPosition.y - (height + margin.w + margin.y);
        }
        t.localPosition = pos;
    }
}
