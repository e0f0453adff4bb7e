/*
 * Lets the player type a new name and choose a country, then hands the result to MenuDialogs.
 * initialize caches the child objects, wires the buttons and hides the dialog. open must run
 * before the dialog is shown: it fills the input box, country label and flag, and keeps those
 * values as defaults. resetCountry changes only the current country, not the default. yes checks
 * the trimmed text and leaves the accepted name in content and countryName before turning on
 * changeInfo. no puts both fields back to the defaults and turns on exit.
 */
using System;
using UnityEngine;

public class AccountResetDialog : UIDialog
{
    DatabaseManager dbManager;
    MenuDialogs menuDialogs;

    //state
    string defaultText = String.Empty;
    /// <summary>
    /// Country passed to open; no() falls back to it even after resetCountry has changed
    /// countryName.
    /// </summary>
    string defaulCountryName = String.Empty;
    /// <summary>
    /// Byte limit given to the input box; the counter shows half of it, so 16 is displayed as 8.
    /// </summary>
    int maxLength = 16;

    TextMeshEx countryContent;
    SpriteRenderer countryFlag;
    UILabel lengthLabel;
    UIInputBox inputBox;
    UIButton yesBtn;
    UIButton noBtn;

    /// <summary>
    /// Public result fields: yes() writes the accepted name into content before turning on
    /// changeInfo, and no() restores both fields to the defaults.
    /// </summary>
    public string content = String.Empty;
    public string countryName = String.Empty;

    public override void initialize()
    {
        dbManager = DatabaseManager.getRuntime();
        menuDialogs = this.transform.parent.GetComponent<MenuDialogs>();

        this.transform.Find("RenameTitleLabel").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "setting", "rename", "inputNewName"));
        countryContent = this.transform.Find("SelectCountry/Content").GetComponent<TextMeshEx>();
        countryFlag = this.transform.Find("SelectCountry/CountryFlag").GetComponent<SpriteRenderer>();
        lengthLabel = this.transform.Find("Length").GetComponent<UILabel>();
        inputBox = this.transform.Find("InputBox").GetComponent<UIInputBox>();
        yesBtn = this.transform.Find("YesButton").GetComponent<UIButton>();
        // Tap and press-end both call the same handler, so each button reacts to either gesture.
        yesBtn.GetComponent<UIEventListener>().OnTapDelegateList += yes;
        yesBtn.GetComponent<UIEventListener>().OnPressEndDelegateList += yes;
        noBtn = this.transform.Find("NoButton").GetComponent<UIButton>();
        noBtn.GetComponent<UIEventListener>().OnTapDelegateList += no;
        noBtn.GetComponent<UIEventListener>().OnPressEndDelegateList += no;

        yesBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "confirm"));
        noBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "cancel"));

        UIEventListener uiListener = this.transform.Find("SelectCountry").GetComponent<UIEventListener>();
        uiListener.OnTapDelegateList += selectCountry;
        uiListener.OnPressEndDelegateList += selectCountry;

        // Starts hidden; the dialog appears only through open().
        hide();
    }

    void Update()
    {
        if (!isHiding())
        {
            if (inputBox.maxLength > 0)
            {
                // The count from getByteLength is halved and rounded up on both sides. For
                // example, a value of 3 with maxLength 16 gives ceil(1.5)=2 and ceil(8)=8, shown
                // as "2/8".
                lengthLabel.text = Mathf.CeilToInt(UIInputBox.getByteLength(inputBox.content) / 2.0f).ToString() + "/" +
                               Mathf.CeilToInt(inputBox.maxLength / 2.0f).ToString();
            }
            else
            {
                lengthLabel.hide();
            }
        }
    }

    public void open(string defaultText, string defaulCountryName, bool animated)
    {
        inputBox.content = defaultText;
        // The limit is reapplied on each open, and Update reads it back from the input box.
        inputBox.maxLength = maxLength;
        countryContent.setText(dbManager.localeString("country", defaulCountryName));
        // The flag sprite is loaded by country name from Resources, so every country name needs a
        // sprite at this path.
        countryFlag.sprite = Resources.Load<Sprite>("UI/MenuDialog/Textures/Country/" + defaulCountryName);
        inputBox.keyBoardType = TouchScreenKeyboardType.Default;
        this.defaulCountryName = defaulCountryName;
        countryName = defaulCountryName;
        this.defaultText = defaultText;
        // This tests the field rather than inputBox.maxLength, which was just set from it, so the
        // outcome is the same as in Update.
        if (maxLength > 0)
        {
            lengthLabel.text = Mathf.CeilToInt(UIInputBox.getByteLength(inputBox.content) / 2.0f).ToString() + "/" +
                               Mathf.CeilToInt(inputBox.maxLength / 2.0f).ToString();
            lengthLabel.show();
        }
        else
        {
            lengthLabel.hide();
        }

        show();

        if (animated)
        {
            // Only animated opens get the bounce effect and the sound.
            this.gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
            SFXspeaker.play(this.gameObject, "SE_Fuse", 0.5f);
        }
    }

    public void resetCountry(string countryName)
    {
        // Only the current selection changes; defaulCountryName stays as open set it, so
        // cancelling reverts it.
        this.countryName = countryName;
        countryContent.setText(dbManager.localeString("country", countryName));
        countryFlag.sprite = Resources.Load<Sprite>("UI/MenuDialog/Textures/Country/" + countryName);
    }

    public override void show()
    {
        base.show();
    }

    public void close()
    {
        hide();
    }

    public override void hide()
    {
        base.hide();
    }

    public void selectCountry(GameObject go)
    {
        menuDialogs.selecCountry.turnOn();
    }

    public void yes(GameObject go)
    {
        content = inputBox.content;
        content = content.Trim();
        // The word filter runs before the empty check. On a rejected word only content is reset
        // and the input box keeps the typed text; on empty input both are reset.
        if (!WordFilter.isValid(content))
        {
            StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "invalidWord"), String.Empty));
            content = defaultText;
            return;
        }
        if (String.IsNullOrEmpty(content))
        {
            StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "setting", "newNameNullOrEmpty"), String.Empty));
            content = defaultText;
            inputBox.content = defaultText;
            return;
        }

        // Reached only with non-empty, filter-approved text.
        menuDialogs.changeInfo.turnOn();
    }

    public void no(GameObject go)
    {
        countryName = defaulCountryName;
        content = defaultText;
        menuDialogs.exit.turnOn();
    }
}
