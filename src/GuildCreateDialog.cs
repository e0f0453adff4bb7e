/*
 * Runs the guild creation dialog: a band name and a tag are each checked when editing ends, and
 * the two create buttons unlock only when both names pass and the tribe is level 15 or higher.
 * Update watches both inputs every frame and starts checkCreateCondition when typing stops. The
 * button handlers only set `result` and `resourceType`. The open coroutine polls those fields once
 * per frame, runs the payment confirmation dialogs, calls createBand with the trimmed names and
 * updates local tribe and guild state. It then reports the final `result` to its caller and hides
 * the dialog.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;

public class GuildCreateDialog : UIDialog 
{
    private DatabaseManager dbManager;
    /// <summary>
    /// Measured by UIInputBox.getByteLength, but the band counter halves both sides and rounds up,
    /// so 16 is shown as a limit of 8.
    /// </summary>
    private int bandMaxLength = 16;
    /// <summary>
    /// The tag counter shows raw byte counts with no halving, for example "3/4".
    /// </summary>
    private int tagMaxLength = 4;

	private UILabel bandLengthLabel;
	private UILabel tagLengthLabel;
	private UIInputBox bandInputBox;
	private UIInputBox tagInputBox;
	private UIButton createByCoinBtn;
	private UIButton createBySoulGemBtn;
    private SpriteRenderer bandNameCheckSprite;
    private SpriteRenderer tagNameCheckSprite;
    /// <summary>
    /// Written only by the checkBandName callback inside checkCreateCondition; tagNamePermit is
    /// written the same way by checkShortName.
    /// </summary>
    private bool bandNamePermit;
    private bool tagNamePermit;
    public Sprite permitSprite;
    public Sprite unpermittedSprite;
    /// <summary>
    /// Per-input state: unname after open, naming while the keyboard is active, check while a
    /// validation runs, then permit or unpermitted.
    /// </summary>
    private namedSituation bandNameSituation;
    private namedSituation tagNameSituation;

    /// <summary>
    /// Holds the trimmed text captured at the last check, not the live input. createBand and the
    /// new guild summary use these values.
    /// </summary>
    public string bandContent = string.Empty;
    public string tagContent = string.Empty;

    /// <summary>
    /// Holds a DatabaseManager.PayType value while a creation is pending and is reset to 0 whenever
    /// the player declines a prompt.
    /// </summary>
    public int resourceType;
    /// <summary>
    /// Polled by open: -1 means waiting, 0 means exit was pressed, 1 means create was pressed, and
    /// 2 means the loop ended after a shortage prompt was accepted. Only 0, 2 or a successful
    /// creation (still 1) end the loop.
    /// </summary>
    public int result;

    /// <summary>
    /// Caches the child components by their hierarchy paths, fills in the localized titles and both
    /// prices, and wires the buttons. Must run before open or Update, since both use the cached
    /// references.
    /// </summary>
    public override void initialize()
    {
        this.dbManager = DatabaseManager.getRuntime();
        this.bandLengthLabel = transform.Find("Band/Length").GetComponent<UILabel>();
        this.tagLengthLabel = transform.Find("Tag/Length").GetComponent<UILabel>();
        this.bandInputBox = transform.Find("Band/InputBox").GetComponent<UIInputBox>();
        this.tagInputBox = transform.Find("Tag/InputBox").GetComponent<UIInputBox>();
        this.createByCoinBtn = transform.Find("CoinButton").GetComponent<UIButton>();
        this.createBySoulGemBtn = transform.Find("SoulGemButton").GetComponent<UIButton>();
        this.bandNameCheckSprite = transform.Find("Band/Check/Icon").GetComponent<SpriteRenderer>();
        this.tagNameCheckSprite = transform.Find("Tag/Check/Icon").GetComponent<SpriteRenderer>();

        transform.Find("Band/Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "createGuild", "bandName"));
        transform.Find("Tag/Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "createGuild", "tagName"));
        transform.Find("Hint").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "createGuild", "hint"));
        createByCoinBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.guildSettings.createGuildCoin.ToString());
        createBySoulGemBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.guildSettings.createGuildSoulgem.ToString());

        UIEventListener el = createByCoinBtn.GetComponent<UIEventListener>();
        // Tap and press-end both go to the same handler. The handler only assigns constants, so a
        // second call changes nothing.
        el.OnTapDelegateList += createByCoin;
        el.OnPressEndDelegateList += createByCoin;
        el = createBySoulGemBtn.GetComponent<UIEventListener>();
        el.OnTapDelegateList += createBySoulGem;
        el.OnPressEndDelegateList += createBySoulGem;
        el = transform.Find("Exit").GetComponent<UIEventListener>();
        el.OnTapDelegateList += onExit;
        el.OnPressEndDelegateList += onExit;

        // Starts hidden; open is what shows it.
        hide();
    }

	/// <summary>
	/// Runs only while the dialog is visible. The check is started on the frame an input leaves
	/// editing while still marked naming.
	/// </summary>
	private void Update()
	{
		if(!isHiding())
		{
			if(bandInputBox.maxLength > 0)
			{
				// Example: content of 5 bytes shows "3/8", because ceil(5/2)=3 and ceil(16/2)=8.
				bandLengthLabel.text = Mathf.CeilToInt(UIInputBox.getByteLength(bandInputBox.content) / 2f).ToString() + "/" + Mathf.CeilToInt(bandInputBox.maxLength / 2f).ToString();
				bandLengthLabel.show();
			}
			else
			{
				bandLengthLabel.hide();
			}
            if (tagInputBox.maxLength > 0)
            {
                tagLengthLabel.text = UIInputBox.getByteLength(tagInputBox.content).ToString() + "/" + tagInputBox.maxLength.ToString();
                tagLengthLabel.show();
            }
            else
            {
                tagLengthLabel.hide();
            }
			if(bandInputBox.inputing)
			{
				bandNameSituation = namedSituation.naming;
			}
			else if(!bandInputBox.inputing && bandNameSituation == namedSituation.naming)
			{
					// StartCoroutine runs checkCreateCondition up to its first yield at once, so
					// the state becomes check before the next frame and the check is not started
					// twice.
					StartCoroutine(checkCreateCondition(bandInputBox.id));
			}
            if (tagInputBox.inputing)
            {
                tagNameSituation = namedSituation.naming;
            }
            else if (!tagInputBox.inputing && tagNameSituation == namedSituation.naming)
            {
                    StartCoroutine(checkCreateCondition(tagInputBox.id));
            }
		}
	}

    /// <summary>
    /// The caller must run this as a coroutine. It resets both inputs and icons and disables both
    /// buttons until the names are validated again, then loops until exit, a successful creation or
    /// an accepted shortage prompt.
    /// </summary>
    public IEnumerator open(bool animated, System.Action<int> create)
    {
		this.bandInputBox.content = string.Empty;
		this.bandInputBox.maxLength = this.bandMaxLength;
		this.tagInputBox.content = string.Empty;
		this.tagInputBox.maxLength = this.tagMaxLength;
        this.bandNameCheckSprite.sprite = null;
        this.tagNameCheckSprite.sprite = null;
        this.createByCoinBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.guildSettings.createGuildCoin.ToString());
        this.createBySoulGemBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.guildSettings.createGuildSoulgem.ToString());

        this.bandNameSituation = namedSituation.unname;
        this.tagNameSituation = namedSituation.unname;
        // Both buttons stay disabled until checkCreateCondition sees both names permitted.
        disableLabeledButton(this.createByCoinBtn);
        disableLabeledButton(this.createBySoulGemBtn);

		bandInputBox.keyBoardType = TouchScreenKeyboardType.Default;
		tagInputBox.keyBoardType = TouchScreenKeyboardType.Default;
		if(bandInputBox.maxLength > 0)
		{
			bandLengthLabel.text = Mathf.CeilToInt(UIInputBox.getByteLength(bandInputBox.content) / 2f).ToString() + "/" + Mathf.CeilToInt(bandInputBox.maxLength / 2f).ToString();
			bandLengthLabel.show();
		}
		else
		{
			bandLengthLabel.hide();
		}
		if(tagInputBox.maxLength > 0)
		{
			tagLengthLabel.text = UIInputBox.getByteLength(tagInputBox.content).ToString() + "/" + tagInputBox.maxLength.ToString();
			tagLengthLabel.show();
		}
		else
		{
			tagLengthLabel.hide();
		}
        show();
        if(animated)
        {
            gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
            SFXspeaker.play(gameObject, "SE_Fuse", 0.5f);
        }
        // Clears any value left by the last session so the loop waits for a fresh button press.
        result = -1;
        while(true)
        {
            if(result == 0)
            {
                break;
            }
            else if(result == 1)
            {
                bool succeed = false;
                int bandID = -1;
                int ok = -1;
				// Coin path. With too few coins, it offers a switch to soulgems if they are
				// enough. With neither enough, an accepted prompt ends with result 2. Otherwise it
				// asks for the coin cost to be confirmed.
				if(resourceType == (int)DatabaseManager.PayType.Coin)
				{
					if(dbManager.tribeInfo.coin < dbManager.guildSettings.createGuildCoin)
					{
                        if(dbManager.tribeInfo.soulGem >= dbManager.guildSettings.createGuildSoulgem)
                        {
                            yield return StartCoroutine(SystemDialog.yesNoDialog(string.Format(dbManager.localeString("dialogs", "createGuild", "confirmCreateGuildNoCoinWithSoulgem"), dbManager.guildSettings.createGuildSoulgem), 
                            delegate(int y)
                            {
                                ok = y;
                            },
                            string.Empty, string.Empty));

                            if(ok == 1)
                            {
								// Switching the type makes the soulgem block below run next,
								// including its own spend confirmation.
								resourceType = (int)DatabaseManager.PayType.Soulgem;
                            }
                            else
                            {
                                result = -1;
                                resourceType = 0;
                                // The loop restarts with result -1, so the next pass reaches the
                                // frame yield and waits for another button press.
                                continue;
                            }
                        }
                        else
                        {
                            yield return StartCoroutine(SystemDialog.yesNoDialog(string.Format(dbManager.localeString("dialogs", "createGuild", "confirmCreateGuildNoCoinOrSoulgem")), 
                            delegate(int y)
                            {
                                ok = y;
                            },
                            string.Empty, string.Empty));

                            if(ok == 1)
                            {
                                result = 2;
                                break;
                            }
                            else
                            {
                                result = -1;
                                resourceType = 0;
                                continue;
                            }
                        }
					}
                    else
                    {
                        yield return StartCoroutine(SystemDialog.yesNoDialog(string.Format(dbManager.localeString("dialogs", "createGuild", "confirmCreateGuildWithCoin"), dbManager.guildSettings.createGuildCoin), 
						delegate(int c)
						{
							ok = c;
						}, 
						string.Empty, string.Empty));

						if(ok != 1)
						{
							result = -1;
							resourceType = 0;
							continue;
						}
					}
				}
                // Reached directly from the soulgem button, or from the coin path after a switch.
                if(resourceType == (int)DatabaseManager.PayType.Soulgem)
                {
                    if(dbManager.tribeInfo.soulGem < dbManager.guildSettings.createGuildSoulgem)
                    {
                        // The message is formatted with the required cost and the current balance.
                        yield return StartCoroutine(SystemDialog.yesNoDialog(string.Format(dbManager.localeString("dialogs", "notEnoughSoulGem"), dbManager.guildSettings.createGuildSoulgem, dbManager.tribeInfo.soulGem),
                        delegate(int x)
                        {
                            ok = x;
                        },
                        string.Empty, string.Empty));
                        if(ok == 1)
                        {
                            result = 2;
                            break;
                        }
                        else
                        {
                            result = -1;
                            resourceType = 0;
                            continue;
                        }
                    }
					// Overwrites ok, so only this confirmation decides whether the soulgem
					// purchase goes ahead.
					yield return StartCoroutine(SystemDialog.confirmSpendSoulgemDialog(dbManager.localeString("dialogs", "createGuild", "confirmCreateGuildWithSoulgem"), dbManager.guildSettings.createGuildSoulgem,
					delegate(int c)
					{
						ok = c;
					},
					string.Empty));

					if(ok != 1)
					{
						result = -1;
						resourceType = 0;
						continue;
					}
                }
                // ok is 1 here only when the last confirmation for the chosen payment type was
                // accepted.
                if(ok == 1)
                {
                    // Success and the new band ID arrive through separate callbacks and are read
                    // only after the coroutine finishes.
                    yield return StartCoroutine(dbManager.createBand(bandContent, tagContent, resourceType,
                    delegate(bool s)
                    {
                        succeed = s;
                    },
                    delegate(int b)
                    {
                        bandID = b;
                    }));
                    if(succeed)
                    {
						yield return StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "createGuild", "createSucceed"), string.Empty));
						// Only the chosen currency is deducted from the local balance. A soulgem
						// spend also refreshes the store events with the amount spent.
						if(resourceType == (int)DatabaseManager.PayType.Coin)
						{
							dbManager.tribeInfo.coin -= dbManager.guildSettings.createGuildCoin;
						}
                        else if(resourceType == (int)DatabaseManager.PayType.Soulgem)
                        {
                            dbManager.tribeInfo.soulGem -= dbManager.guildSettings.createGuildSoulgem;
                            yield return StartCoroutine(dbManager.shop.updateStoreEventWithUI(false, dbManager.guildSettings.createGuildSoulgem));
                        }
                        // Builds a local summary for the new guild from its ID and names, with a
                        // zeroed skill array sized by NumberOfSkills.
                        dbManager.guildSummary = new GuildSummaryInfoObject(bandID, string.Empty, bandContent, tagContent, 1, 0, 0, 0, 1, false, new int[(int)GuildSkillList.NumberOfSkills]);
                        dbManager.chatRoom.joinGuild();
                        dbManager.prvGuildName = bandContent;
                        dbManager.updateMemberData();
                        dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.joinOrCreateBand, 1);
                        break;
                    }
                }
            }
            // Waits one frame between polls of `result`.
            yield return null;
        }
        // Receives 0 for exit, 2 for an accepted shortage prompt, or 1 after a successful
        // creation.
        create(result);
        close();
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

    /// <summary>
    /// Only records the choice; open's polling loop acts on it.
    /// </summary>
    private void createByCoin(GameObject go)
    {
		resourceType = (int)DatabaseManager.PayType.Coin;
		result = 1;
	}

    private void createBySoulGem(GameObject go)
    {
        resourceType = (int)DatabaseManager.PayType.Soulgem;
        result = 1;
    }

    private void onExit(GameObject go)
    {
        result = 0;
    }
      
    /// <summary>
    /// Greys out the label to match the disabled state.
    /// </summary>
    private void disableLabeledButton(UIButton btn)
    {
        btn.enabled = false;
        btn.transform.Find("Label").GetComponent<TextMesh>().color = new Color(0.5f, 0.5f, 0.5f);
    }

    /// <summary>
    /// The label colour depends on btn.id: 1 and 2 get fixed colours, and any other id keeps its
    /// current colour.
    /// </summary>
    private void enableLabeledButton(UIButton btn)
    {
        btn.enabled = true;
        if(btn.id == 1)
        {
            btn.transform.Find("Label").GetComponent<TextMesh>().color = new Color(1f, 0.77f, 0f);
        }
        else if(btn.id == 2)
        {
            btn.transform.Find("Label").GetComponent<TextMesh>().color = new Color(0.7f, 0.39f, 1f);
        }
    }
    /// <summary>
    /// inputboxID 1 checks the band name and 2 checks the tag. Local checks come first, and the
    /// server is asked only if they all pass. After either check, the button state is recomputed
    /// from both inputs.
    /// </summary>
    private IEnumerator checkCreateCondition(int inputboxID)
    {
        switch(inputboxID)
        {
            case 1:
                bandNameSituation = namedSituation.check;
                bandContent = bandInputBox.content;
                // Trimming means leading and trailing spaces never reach the server, though the
                // live counter still counts them.
                bandContent = bandContent.Trim();
                if(!WordFilter.isValid(bandContent))
                {
                    yield return StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "invalidWord"), string.Empty));
                    bandNameCheckSprite.sprite = unpermittedSprite;
                    bandNameSituation = namedSituation.unpermitted;
                }
                else if(string.IsNullOrEmpty(bandContent))
                {
                    yield return StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "createGuild", "bandAndTagNameNullOrEmpty"), string.Empty));
                    bandNameCheckSprite.sprite = unpermittedSprite;
                    bandNameSituation = namedSituation.unpermitted;
                }
                else
                {
                    // The connecting splash covers the server round trip and is hidden before the
                    // result is shown.
                    SystemDialog.showConnectingSplash(0.1f);
                    yield return StartCoroutine(dbManager.checkBandName(bandContent, 
                    delegate(bool r)
                    {
                        bandNamePermit = r;
                    }));
                    SystemDialog.hideConnectingSplash();
                    if(bandNamePermit)
                    {
                        bandNameCheckSprite.sprite = permitSprite;
                        bandNameSituation = namedSituation.permit;
                    }
                    else
                    {
                        bandNameCheckSprite.sprite = unpermittedSprite;
                        bandNameSituation = namedSituation.unpermitted;
                        // The icon and state are set before the message so the rejection is
                        // visible while it is shown.
                        yield return StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "createGuild", "nameIsUsed"), string.Empty));
                    }
                }
                break;
            case 2:
                tagNameSituation = namedSituation.check;
                tagContent = tagInputBox.content;
                tagContent = tagContent.Trim();
                // Any character outside ASCII letters and digits fails. Example: "AB-1" is
                // rejected because of '-', while "AB12" passes. An empty tag has no characters to
                // match, so it falls through to the later checks.
                if(Regex.IsMatch(tagContent, @"[^a-zA-Z0-9]"))
                {
				    yield return StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "createGuild", "isLetterAndNumber"), string.Empty));
					// Only the input box is cleared. tagContent keeps the rejected text, but the
					// unpermitted state keeps both buttons disabled.
					tagInputBox.content = string.Empty;
                    tagNameCheckSprite.sprite = unpermittedSprite;
                    tagNameSituation = namedSituation.unpermitted;
                }
                else if(!WordFilter.isValid(tagContent))
                {
                    yield return StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "invalidWord"), string.Empty));
                    tagNameCheckSprite.sprite = unpermittedSprite;
                    tagNameSituation = namedSituation.unpermitted;
                }
                else if(string.IsNullOrEmpty(tagContent))
                {
                    yield return StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "createGuild", "bandAndTagNameNullOrEmpty"), string.Empty));
                    tagNameCheckSprite.sprite = unpermittedSprite;
                    tagNameSituation = namedSituation.unpermitted;
                }
                else
                {
                    SystemDialog.showConnectingSplash(0.1f);
                    yield return StartCoroutine(dbManager.checkShortName(tagContent, 
                    delegate(bool r)
                    {
                        tagNamePermit = r;
                    }));
                    SystemDialog.hideConnectingSplash();
                    if(tagNamePermit)
                    {
                        tagNameCheckSprite.sprite = permitSprite;
                        tagNameSituation = namedSituation.permit;
                    }
                    else
                    {
                        tagNameCheckSprite.sprite = unpermittedSprite;
                        tagNameSituation = namedSituation.unpermitted;
                        yield return StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "createGuild", "nameIsUsed"), string.Empty));
                    }
                }
                break;
        }
		// Example: a tribe at level 14 with both names permitted still gets disabled buttons. A
		// later rejection of either name disables both buttons again.
		if(dbManager.tribeInfo.tribalLevel >= 15 && bandNameSituation == namedSituation.permit && tagNameSituation == namedSituation.permit)
		{
			enableLabeledButton(createBySoulGemBtn);
			enableLabeledButton(createByCoinBtn);
		}
		else
		{
			disableLabeledButton(createByCoinBtn);
			disableLabeledButton(createBySoulGemBtn);
		}
    }

    private enum namedSituation
    {
        unname,
        naming,
        check,
        permit,
        unpermitted
    }
}
