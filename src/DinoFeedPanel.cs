/*
 * Lets the player feed a dino with clover or with the food its zoo type eats. Each unit is taken
 * from the tribe's stock at once, and units are sent to the server in batches. Tapping or pressing
 * either button picks the currency and calls feedTick, which deducts one unit and adds it to
 * cloverAmount or foodAmount. Update keeps ticking while the button is held and starts a flush 1.2
 * seconds after the last tick. stopFeed and the flush timer run batchFeed through
 * waitForBatchFeed, and switching dinos runs it directly. batchFeed sends the pending units,
 * credits their stamina and may show a full-stamina message or guidance; isFlushing stops a second
 * batch from starting while one runs.
 */
using UnityEngine;
using System.Collections;

public class DinoFeedPanel : UIIcon
{
    DatabaseManager dbManager;

    HouseDialogs houseDialogs = null;

    public UILabel battleHint;
    public UIIcon cloverHintIcon;

    public UIButton cloverFeedBtn;
    public UILabel cloverFeedBtnLabel;
    public UILabel cloverFeedCostLabel;

    public UIButton feedBtn;
    public UIIcon resourceIcon;
    public UILabel resourceFeedBtnLabel;
    public UILabel resourceFeedCostLabel;
    /// <summary>
    /// Cost label text with a {0} placeholder; setDino fills it with the stamina one unit of the
    /// target's food gives.
    /// </summary>
    string resourceFeedCostFormat;

    DinoDynamicInfoObject target;
    /// <summary>
    /// Static settings of the current target; targetFoodType reads its dinoZooType.
    /// </summary>
    DinoStaticInfoObject targerStaticInfo;

    public bool isForExplore = false;
    /// <summary>
    /// Set by updateInfo from the animated stamina, so it already counts pending units; batchFeed
    /// reads it to show the staminaFull message.
    /// </summary>
    bool isFull = false;

    bool feedBtnIsPressingDown = false;
    bool isFlushing = false;
    /// <summary>
    /// Counts down from flushDelay after each tick; reaching zero starts a flush, so a burst of
    /// taps goes out as one batch 1.2 s after the last one.
    /// </summary>
    float flushTimer = 0.0f;
    const float flushDelay = 1.2f;

    /// <summary>
    /// Time to the next tick while a button is held: 0.2 s normally, 0.01 s once more than five
    /// units are pending.
    /// </summary>
    float feedTickTimer = 0.0f;
    const float feedTickDelay = 0.2f;

    /// <summary>
    /// Which stock the current feeding draws from: clover or the target's food type.
    /// </summary>
    DatabaseManager.ItemType currencyType;
    /// <summary>
    /// Units already deducted from the tribe locally but not yet sent to the server.
    /// </summary>
    int cloverAmount = 0;
    int foodAmount = 0;

    /// <summary>
    /// Depends on targerStaticInfo, so setDino must have run first.
    /// </summary>
    DatabaseManager.ItemType targetFoodType
    {
        get { return getDinoFoodType(targerStaticInfo.dinoZooType); }
    }

    int targetFoodAmount
    {
        get { return getDinoFoodAmount(targetFoodType, dbManager.tribeInfo); }
    }

    public void initialize(HouseDialogs houseDialogs = null)
    {
        this.dbManager = DatabaseManager.getRuntime();
        this.houseDialogs = houseDialogs;

        if (battleHint != null)
        {
            battleHint.textEx = dbManager.localeString("dialogs", "dinoInfo", "readyForBattle");
        }

        cloverFeedBtnLabel.textEx = dbManager.localeString("dialogs", "feedPanel", "btnLabel");
        resourceFeedBtnLabel.textEx = dbManager.localeString("dialogs", "feedPanel", "btnLabel");

        // Clover's cost is the same for every dino, so its label is filled at once; the food label
        // waits for setDino to know the food type.
        cloverFeedCostLabel.textEx = string.Format(dbManager.localeString("dialogs", "feedPanel", "costLabel") + " <color=#DEFFBDFF>{0}</color>", dbManager.resourceToDinoStamina[DatabaseManager.ItemType.clover]);
        resourceFeedCostFormat = dbManager.localeString("dialogs", "feedPanel", "costLabel") + " <color=#FFD3CEFF>{0}</color>";
        resourceFeedCostLabel.textEx = resourceFeedCostFormat;

        cloverHintIcon.spriteRenderer.sprite = dbManager.getItemIcon((int)DatabaseManager.ItemType.clover); 

        // Both buttons share the same handlers; feed and startFeed tell them apart by the UIButton
        // id compared with FeedBtnType.
        UIEventListener ue = feedBtn.GetComponent<UIEventListener>();
        ue.OnTapDelegateList += feed;
        ue.OnPressStartDelegateList += startFeed;
        
        ue.OnPressEndDelegateList += stopFeed;
        ue = cloverFeedBtn.GetComponent<UIEventListener>();
        ue.OnTapDelegateList += feed;
        ue.OnPressStartDelegateList += startFeed;
        ue.OnPressEndDelegateList += stopFeed;
    }

    public IEnumerator setDino(DinoDynamicInfoObject target)
    {
        // Selecting the same dino again does nothing. Switching first flushes the pending units,
        // so they are credited to the previous dino and not the new one.
        if (this.target == null || this.target != target)
        {
            if (cloverAmount > 0 || foodAmount > 0)
            {
                yield return StartCoroutine(batchFeed());
            }
            this.target = target;
            this.targerStaticInfo = dbManager.dinoSettings[target.staticDataID];

            resourceIcon.spriteRenderer.sprite = dbManager.getItemIcon((int)targetFoodType);

            // If resourceFeedCostFormat is null, the current label text is used as the format.
            // Example: if one meat unit gave 5 stamina, a meat eater's label ends in 5 inside the
            // colour tag.
            resourceFeedCostLabel.textEx = string.Format(resourceFeedCostFormat ?? resourceFeedCostLabel.textEx, dbManager.resourceToDinoStamina[(targetFoodType)]);
            updateInfo();
        }
        
    }

    public void updateInfo()
    {
        float stamina = getAnimatedStamina();
        this.isFull = (stamina >= dbManager.dinoMaxStamina);

        // With units pending, running out of the chosen currency ends feeding. Example: clover
        // stock 0 with 3 clover units pending calls stopFeed, which flushes them.
        if (cloverAmount > 0 || foodAmount > 0)
        {
            if ((dbManager.tribeInfo.clover <= 0 && currencyType == DatabaseManager.ItemType.clover)
                || (targetFoodAmount <= 0 && currencyType == targetFoodType))
            {
                stopFeed(gameObject);
                return;
            }
        }


        
    }

    public override void show()
    {
        updateInfo();
        feedBtn.show();
        cloverFeedBtn.show();
        base.show();
    }

    public override void hide()
    {
        if (battleHint != null)
        {
            battleHint.hide();
        }
        
        cloverFeedBtn.hide();
        feedBtn.hide();
        base.hide();
    }

    void Update()
    {
        if (isHiding() || dbManager == null)
        {
            return;
        }

        if (feedBtnIsPressingDown)
        {
            feedTickTimer -= Time.deltaTime;
            if (feedTickTimer <= 0.0f)
            {
                feedTick();
            }
        }

        // feedTick resets this timer on every tick, so holding a button keeps postponing the flush
        // until ticks stop.
        if (flushTimer > 0.0f)
        {
            flushTimer -= Time.deltaTime;
            if (flushTimer <= 0.0f)
            {
                StartCoroutine(waitForBatchFeed());
            }
        }

        // A release anywhere on screen ends a hold, even if it happens off the button.
        if (Input.GetMouseButtonUp(0))
        {
            if (feedBtnIsPressingDown)
            {
                stopFeed(gameObject);
            }
        }
    }

    /// <summary>
    /// Single tap: switching to the other currency cancels any hold first, then exactly one unit is
    /// attempted.
    /// </summary>
    public void feed(GameObject go)
    {
        if (go.GetComponent<UIButton>().id == (int)FeedBtnType.clover)
        {
            if (currencyType != DatabaseManager.ItemType.clover)
            {
                feedBtnIsPressingDown = false;
            }
            currencyType = DatabaseManager.ItemType.clover;
        }
        else
        {
            if (currencyType != targetFoodType)
            {
                feedBtnIsPressingDown = false;
            }
            currencyType = targetFoodType;
        }
        feedTick();
    }

    /// <summary>
    /// Press start selects the currency, starts the hold and feeds the first unit at once; Update
    /// takes over the following ticks.
    /// </summary>
    public void startFeed(GameObject go, float delta)
    {
        if (go.GetComponent<UIButton>().id == (int)FeedBtnType.clover)
        {
            currencyType = DatabaseManager.ItemType.clover;
        }
        else
        {
            currencyType = targetFoodType;
        }
        feedBtnIsPressingDown = true;

        feedTick();
    }

    private void feedTick()
    {
        // Every tick, even one that adds nothing, pushes the flush back to the full 1.2 s.
        flushTimer = flushDelay;

        int addAmount = 1;
        int healAmount = getHealAmount();
        int curStamina = Mathf.FloorToInt(Dino.getStamina(target, dbManager));

        // The check uses stamina before this unit, so the last unit may overshoot. Example: max
        // 100, current 90, pending heal 8 gives 98 < 100, so one more unit is added; batchFeed
        // caps the result.
        if (curStamina + healAmount >= dbManager.dinoMaxStamina)
        {
            addAmount = 0;
        }

        bool isClover = (currencyType == DatabaseManager.ItemType.clover);
        if (isClover)
        {
            // On empty stock nothing more is added; units already pending stay pending and are
            // sent by the next flush.
            if (dbManager.tribeInfo.clover <= 0)
            {
                addAmount = 0;
            }
        }
        else
        {
            if (targetFoodAmount <= 0)
            {
                addAmount = 0;
            }
        }
        
        if (addAmount > 0)
        {
            if (currencyType == DatabaseManager.ItemType.clover)
            {
                cloverAmount += addAmount;
            }
            else
            {
                foodAmount += addAmount;
            }
            // The tribe's stock drops here, before any server reply; only the pending counters
            // record what is still owed to the server.
            useTribalResources(currencyType, dbManager.tribeInfo, addAmount);

            
            
            // From the sixth pending unit of either kind, ticks come every 0.01 s.
            if (cloverAmount > 5 || foodAmount > 5)
            {
                feedTickTimer = 0.01f;
            }
            else
            {
                feedTickTimer = feedTickDelay;
            }
        }
        else
        {
            // Full stamina or an empty stock ends the hold and flushes what is pending.
            stopFeed(gameObject);
        }


        if (!isHiding())
        {
            updateInfo();
        }
    }

    /// <summary>
    /// Opens one guide from houseDialogs. For clover, any return-clover mail in the mailbox selects
    /// guidingClover, otherwise goToFriend; for food it is guidingResource. batchFeed calls this
    /// only when houseDialogs is set.
    /// </summary>
    void guiding()
    {
        if (currencyType == DatabaseManager.ItemType.clover)
        {
            bool hasCollectCloverMail = false;
            foreach (Mail m in dbManager.mailbox.mails.Values)
            {
                if (m.type == (int)Mailbox.MailType.returnClover)
                {
                    hasCollectCloverMail = true;
                    break;
                }
            }

            if (hasCollectCloverMail)
            {
                houseDialogs.guidingClover.turnOn();
            }
            else
            {
                houseDialogs.goToFriend.turnOn();
            }
        }
        else
        {
            houseDialogs.guidingResource.turnOn();
        }
    }

    /// <summary>
    /// Used when no houseDialogs was given. The food message is formatted with the resource label,
    /// the profession linked to that food type, and the resource label again.
    /// </summary>
    void showHint()
    {
        if (currencyType == DatabaseManager.ItemType.clover)
        {
            StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "feedPanel", "notEnoughCloverWithNoGuiding"), string.Empty));
        }
        else
        {
            string resourceLabel = dbManager.localeString("dialogs", getFoodType().ToString());
            string profession = dbManager.localeString("profession", dbManager.getProfesstionByFoodType(getFoodType()).ToString(), "name");

            StartCoroutine(SystemDialog.confirmDialog(string.Format(
                dbManager.localeString("dialogs", "feedPanel", "notEnoughResourceWithNoGuiding"),
                resourceLabel, profession, resourceLabel)
            , string.Empty));
        }
    }

    public void stopFeed(GameObject go)
    {
        feedBtnIsPressingDown = false;
        StartCoroutine(waitForBatchFeed());
    }

    /// <summary>
    /// Returns without touching the buttons if a flush is running; otherwise both buttons stay
    /// disabled until the batch finishes.
    /// </summary>
    IEnumerator waitForBatchFeed()
    {
        if (isFlushing)
        {
            yield break;
        }
        cloverFeedBtn.enabled = false;
        feedBtn.enabled = false;
        yield return StartCoroutine(batchFeed(false));
        cloverFeedBtn.enabled = true;
        feedBtn.enabled = true;
    }

    /// <summary>
    /// skipGuiding stays true on the setDino path and is false on the waitForBatchFeed path, so
    /// only a stopped or timed-out feeding shows messages.
    /// </summary>
    public IEnumerator batchFeed(bool skipGuiding = true)
    {
        if (isFlushing)
        {
            yield break;
        }

        // Clearing the timer keeps Update from starting a second flush for the same units.
        flushTimer = 0.0f;
        isFlushing = true;

        bool needGuiding = false;
        // Computed before sending, from the stock left after the local deductions.
        if ((dbManager.tribeInfo.clover <= 0 && currencyType == DatabaseManager.ItemType.clover)
                || (targetFoodAmount <= 0 && currencyType == targetFoodType))
        {
            needGuiding = true;
        }

        if (cloverAmount > 0 || foodAmount > 0)
        {
            SystemDialog.showConnectingSplash(0.1f);
            // Snapshots of what this request carries; ticks during the awaited requests keep
            // adding to the live counters.
            int sentClover = cloverAmount;
            int sentFood = foodAmount;

            if (sentClover > 0)
            {
                // Clover and food go out as separate requests, clover first.
                yield return StartCoroutine(dbManager.speedFeedDino(target.id, (int)DatabaseManager.ItemType.clover, sentClover));
            }

            if (sentFood > 0)
            {
                yield return StartCoroutine(dbManager.speedFeedDino(target.id, (int)targetFoodType, sentFood));
            }

            SystemDialog.hideConnectingSplash();

            // Only the sent amounts are cleared and their stamina applied; feeds added during the
            // request stay pending. If it goes past the maximum it is capped, and healing time
            // restarts from now.
            int pendingHeal = getHealAmount();
            // Example: 3 clover at 4 stamina each are sent and 1 more is added meanwhile:
            // pendingHeal is 16, the remaining heal is 4, so staminaBase rises by 12.
            cloverAmount -= sentClover;
            foodAmount -= sentFood;
            target.staminaBase += pendingHeal - getHealAmount();
            if (target.staminaBase > dbManager.dinoMaxStamina)
            {
                target.staminaBase = dbManager.dinoMaxStamina;
                target.startHealingTime = DatabaseManager.now;
            }
        }

        if (!isHiding())
        {
            updateInfo();
        }

        if (!skipGuiding)
        {
            // A full dino takes precedence over out-of-stock guidance, and guidance appears only
            // once the tutorial is finished.
            if (isFull)
            {
                StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "feedPanel", "staminaFull"), string.Empty));
            }
            else if (
                needGuiding &&
                dbManager.missionCenter.isTutorialFinished()
            )
            {

                if (houseDialogs == null)
                {
                    showHint();
                }
                else
                {
                    guiding();
                }
            }
        }

        isFlushing = false;
    }

    /// <summary>
    /// Stamina as shown during feeding: current stamina plus the stamina of pending units, capped
    /// at the maximum. Example: 95 + 8 gives 100.
    /// </summary>
    public float getAnimatedStamina()
    {
        float stamina = Dino.getStamina(target, dbManager);
        stamina += getHealAmount();
        if (stamina > dbManager.dinoMaxStamina)
        {
            stamina = dbManager.dinoMaxStamina;
        }

        return stamina;
    }

    /// <summary>
    /// Pending units times the stamina per unit for each kind; a type missing from
    /// resourceToDinoStamina adds nothing. Food uses the current target's food type.
    /// </summary>
    int getHealAmount()
    {
        int healAmount = 0;
        if (dbManager.resourceToDinoStamina.ContainsKey(DatabaseManager.ItemType.clover))
        {
            healAmount += cloverAmount * dbManager.resourceToDinoStamina[DatabaseManager.ItemType.clover];
        }
        if (dbManager.resourceToDinoStamina.ContainsKey(targetFoodType))
        {
            healAmount += foodAmount * dbManager.resourceToDinoStamina[targetFoodType];
        }

        return healAmount;
    }

    /// <summary>
    /// Zoo types 1 to 4 map to grass, meat, fish and shell; any other value falls back to grass.
    /// </summary>
    DatabaseManager.ItemType getDinoFoodType(int dinoZooType)
    {
        DatabaseManager.ItemType targetType = DatabaseManager.ItemType.grass;

        if (dinoZooType == 1)
        {
            targetType = DatabaseManager.ItemType.grass;
        }
        else if (dinoZooType == 2)
        {
            targetType = DatabaseManager.ItemType.meat;
        }
        else if (dinoZooType == 3)
        {
            targetType = DatabaseManager.ItemType.fish;
        }
        else if (dinoZooType == 4)
        {
            targetType = DatabaseManager.ItemType.shell;
        }

        return targetType;
    }

    /// <summary>
    /// Returns 0 for any type other than the four foods, clover included.
    /// </summary>
    int getDinoFoodAmount(DatabaseManager.ItemType type, TribalInfoObject trabal)
    {
        int amount = 0;
        if (type == DatabaseManager.ItemType.grass)
        {
            amount = trabal.grass;
        }
        else if (type == DatabaseManager.ItemType.meat)
        {
            amount = trabal.meat;
        }
        else if (type == DatabaseManager.ItemType.fish)
        {
            amount = trabal.fish;
        }
        else if (type == DatabaseManager.ItemType.shell)
        {
            amount = trabal.shell;
        }

        return amount;
    }

    /// <summary>
    /// Unlike getDinoFoodAmount this also handles clover; feedTick checks for stock above zero
    /// before calling it.
    /// </summary>
    void useTribalResources(DatabaseManager.ItemType type, TribalInfoObject trabal, int useResources)
    {
        if (type == DatabaseManager.ItemType.grass)
        {
            trabal.grass -= useResources;
        }
        else if (type == DatabaseManager.ItemType.meat)
        {
            trabal.meat -= useResources;
        }
        else if (type == DatabaseManager.ItemType.fish)
        {
            trabal.fish -= useResources;
        }
        else if (type == DatabaseManager.ItemType.shell)
        {
            trabal.shell -= useResources;
        }
        else if (type == DatabaseManager.ItemType.clover)
        {
            trabal.clover -= useResources;
        }
    }

    public DatabaseManager.ItemType getFoodType()
    {
        return targetFoodType;
    }

    /// <summary>
    /// Values must match the id on each button's UIButton; feed and startFeed treat any id other
    /// than clover as the food button.
    /// </summary>
    private enum FeedBtnType
    {
        clover = 1,
        resource = 2
    }
}
