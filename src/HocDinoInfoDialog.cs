/*
 * A lazily created singleton dialog that shows one dino's soul level and soul experience, offers
 * left, right and center buttons, and plays animated transitions. Callers get it through
 * getRunTime, register left and right callbacks with setOnButtonPressed, set or clear the shown
 * dino, and run the IEnumerator methods as coroutines. Each coroutine starts an action chain on
 * the dialog's GameObject and waits on a Trigger that a call inside the chain turns on. The center
 * button only turns on btnCenterTrigger, which callers can wait on. currentDino is the "before"
 * state for animateDinoInfo, and hide stops every action running on the GameObject.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HocDinoInfoDialog : UIDialog
{
    public GameObject dinoIconAnchorObj;
    public SpriteRenderer dinoHeadRender;
    public SpriteRenderer whiteMaskRender;

    public GameObject soulLvUpAnchorObj;
    public SpriteRenderer soulLvUpRender;

    public HealthBar soulExpBar;

    public UIButton btnLeft;
    public UIButton btnRight;
    public UIButton btnCenter;
    public TextMeshEx remainMessageText;
    public TextMeshEx remainNumText;
    public TextMeshEx soulLevelText;
    public TextMeshEx soulExpText;
    public TextMeshEx btnLeftText;
    public TextMeshEx btnRightText;
    public TextMeshEx btnCenterText;
    public TextMeshEx addSoulExpEffectText;
    /// <summary>
    /// Public so callers can wait on it; taps and press-ends on the center button both turn it on.
    /// </summary>
    public CoroutineUtility.Trigger btnCenterTrigger = new CoroutineUtility.Trigger();
    /// <summary>
    /// Set on the first getRunTime call and returned by every later call.
    /// </summary>
    private static HocDinoInfoDialog _instance = null;

    private DatabaseManager dbManager;
    
    private VoidDelegate onBtnLeftPressed;
    private VoidDelegate onBtnRightPressed;

    /// <summary>
    /// Null when no dino is shown; otherwise a new object built from the last value passed to
    /// setCurrentDinoInfo.
    /// </summary>
    private DinoDynamicInfoObject currentDino;

    /// <summary>
    /// Captured once in initialize so each +exp effect can start from, and return to, the same spot
    /// after moving up.
    /// </summary>
    private Vector3 originalAddSoulExpEffectPosition;
    /// <summary>
    /// The effect text and all of its TextMeshEx children, active or not, so every layer gets the
    /// same text and alpha.
    /// </summary>
    private TextMeshEx[] addSoulExpEffectTexts;

    /// <summary>
    /// The first call loads the prefab, instantiates it and runs initialize, which ends by hiding
    /// it, so the new dialog starts hidden.
    /// </summary>
    public static HocDinoInfoDialog getRunTime()
    {
        if (_instance == null)
        {
            GameObject root = Instantiate(Resources.Load("UI/MenuDialog/HocDinoInfoDialog")) as GameObject;
            _instance = root.GetComponent<HocDinoInfoDialog>();
            _instance.initialize();
        }
        return _instance;
    }

    public override void initialize()
    {
        this.dbManager = DatabaseManager.getRuntime();
        this.soulExpBar.initialize(1f);
        this.originalAddSoulExpEffectPosition = this.addSoulExpEffectText.transform.localPosition;
        // Unity's GetComponentsInChildren also returns the component on the object itself, and
        // true includes inactive children.
        this.addSoulExpEffectTexts = this.addSoulExpEffectText.GetComponentsInChildren<TextMeshEx>(true);

        this.btnLeftText.setText(dbManager.localeString("dialogs", "hoc", "remove"));
        this.btnRightText.setText(dbManager.localeString("dialogs", "hoc", "put"));
        this.btnCenterText.setText(dbManager.localeString("dialogs", "confirm"));

        UIEventListener l = this.btnLeft.GetComponent<UIEventListener>();
        // Tap and press-end both route to the same handler, which forwards to the callback
        // registered with setOnButtonPressed.
        l.OnTapDelegateList += onButtonLeftPressed;
        l.OnPressEndDelegateList += onButtonLeftPressed;

        l = this.btnRight.GetComponent<UIEventListener>();
        l.OnTapDelegateList += onButtonRightPressed;
        l.OnPressEndDelegateList += onButtonRightPressed;

        l = this.btnCenter.GetComponent<UIEventListener>();
        l.OnTapDelegateList += btnCenterTrigger.turnOn;
        l.OnPressEndDelegateList += btnCenterTrigger.turnOn;

        // Hiding here also deactivates the effect objects and stops any running actions, so the
        // dialog starts idle.
        this.hide();
    }

    /// <summary>
    /// Either delegate may be null; a press on that button then does nothing.
    /// </summary>
    public void setOnButtonPressed(VoidDelegate onBtnLeftPressed, VoidDelegate onBtnRightPressed)
    {
        this.onBtnLeftPressed = onBtnLeftPressed;
        this.onBtnRightPressed = onBtnRightPressed;
    }

    public void clearDinoInfo()
    {
        this.setCurrentDinoInfo(null);
    }

    public void setCurrentDinoInfo(DinoDynamicInfoObject dino)
    {
        // Stores a new object built from dino rather than the caller's reference.
        this.currentDino = (dino == null) ? null : new DinoDynamicInfoObject(dino);
        // Shows the remaining count over the limit, for example a limit of 5 with 2 used shows
        // "3/5"; this updates even when clearing.
        remainNumText.setText((this.dbManager.assistedNumLimit - this.dbManager.tribeInfo.hocMemberInfo.assistedNum) + "/" + this.dbManager.assistedNumLimit);
        if (this.currentDino != null)
        {
            this.dinoHeadRender.gameObject.SetActive(true);
            // The skin number is padded to five digits, so skin 42 loads "DinoPick_No00042".
            this.dinoHeadRender.sprite = Resources.Load<Sprite>("Dino/Icons/DinoPick_No" + this.currentDino.curSkin.ToString("00000"));
            this.soulLevelText.GetComponent<UIComponent>().show();
            this.soulExpBar.gameObject.SetActive(true);
            this.setDinoExpText(this.currentDino);
            // The left (remove) button only works while a dino is shown; with none it is disabled
            // and grayed.
            this.btnLeft.enabled = true;
            this.btnLeftText.color = Color.white;
        }
        else
        {
            this.dinoHeadRender.gameObject.SetActive(false);
            this.soulLevelText.GetComponent<UIComponent>().hide();
            this.soulExpBar.gameObject.SetActive(false);
            this.btnLeft.enabled = false;
            this.btnLeftText.color = Color.gray;
        }
    }

    /// <summary>
    /// Does nothing if either state is null. The bar sweeps at perTime seconds per full bar. A
    /// level-up first fills the current level, then plays each level in between from empty, each
    /// followed by the level-up effect, then fills the final level from empty to after.soulExp.
    /// Example: level 2 at 30/100 going to level 4 at 50/200 gives a 7 s fill with 70 exp, a 10 s
    /// pass for level 3, then a 2.5 s tween from 0 to 50.
    /// </summary>
    public IEnumerator animateDinoInfo(DinoDynamicInfoObject after)
    {
        if (currentDino == null || after == null)
            yield break;

        float start = (float)this.currentDino.soulExp / (float)this.currentDino.getSoulExpLimit();
        float end = (float)after.soulExp / (float)after.getSoulExpLimit();
        int startExp = this.currentDino.soulExp;
        // Seconds to sweep one whole bar from empty to full.
        float perTime = 10;

        CCActionInterval firstAction = null;

        int totalExp = 0;
        float gap;

        if (this.currentDino.soulLevel < after.soulLevel)
        {
            gap = 1f - start;
            totalExp += (this.currentDino.getSoulExpLimit() - startExp);

            firstAction = CCSequence.Create(
                CCActionTween.Create(gap * perTime, this.tweenSoulExp, this.currentDino, startExp, this.currentDino.getSoulExpLimit()),
                this.createSoulLvUpAction());

            if (after.soulLevel - this.currentDino.soulLevel > 1)
            {
                // Covers only the levels strictly between the old and new level; each copy takes
                // its limit from getSoulExpLimit after its level is changed.
                for (int i = this.currentDino.soulLevel + 1; i <= (after.soulLevel - 1); ++i)
                {
                    DinoDynamicInfoObject copied = new DinoDynamicInfoObject(this.currentDino);
                    copied.soulLevel = i;

                    totalExp += copied.getSoulExpLimit();

                    firstAction = CCSequence.Create(firstAction, CCActionTween.Create(perTime, this.tweenSoulExp, copied, 0, copied.getSoulExpLimit()),
                        this.createSoulLvUpAction());
                }
            }
            // Once a level has been crossed, the final tween starts from an empty bar.
            start = 0f;
            startExp = 0;
        }

        gap = end - start;
        totalExp += (after.soulExp - startExp);

        // Uses the literal 10, the same rate as perTime.
        CCActionInterval secondAction = CCActionTween.Create(gap * 10, this.tweenSoulExp, after, startExp, after.soulExp);

        CoroutineUtility.Trigger isAnimationEnd = new CoroutineUtility.Trigger();

        CCActionInterval action = CCSequence.Create(
            (firstAction == null) ? secondAction : CCSequence.Create(firstAction, secondAction),
            CCCallFunc.Create(isAnimationEnd.turnOn));

        // The "+N" effect runs in parallel with the bar tweens, and only when the total gain is
        // positive.
        if(totalExp > 0)
             action = CCSpawn.Create(action, this.createAddSoulExpAction(totalExp));

        // setCurrentDinoInfo(after) runs only after both parallel parts finish. The trigger fires
        // when the bar tweens end, so the coroutine can resume while the +exp effect is still
        // running and before currentDino changes.
        CocosAction.RunAction(this.gameObject, CCSequence.Create(action, CCCallFunc.Create(this.gameObject, "setCurrentDinoInfo", after)));
        yield return this.StartCoroutine(isAnimationEnd.wait());
    }

    /// <summary>
    /// Flip effect: the icon turns -90° on Y until it is edge-on, the content is swapped, the icon
    /// jumps to -270° and turns another -90° back to face front. It is eased out with rate 3, and
    /// each half lasts 0.2·timeRate seconds, 0.4 s in total by default.
    /// </summary>
    public IEnumerator animateChangeDino(DinoDynamicInfoObject next, float timeRate = 1)
    {
        CCActionInterval action = CCEaseOut.Create(
            CCSequence.Create(
                CCSetRotation.Create(this.dinoIconAnchorObj, Vector3.zero, CCCoordinate.Local),
                CCRotateBy.Create(this.dinoIconAnchorObj, 0.2f*timeRate, new Vector3(0, -90, 0), CCCoordinate.Local),
                (next == null) ? CCCallFunc.Create(this.clearDinoInfo) : CCCallFunc.Create(this.gameObject, "setCurrentDinoInfo", next),
                CCSetRotation.Create(this.dinoIconAnchorObj, new Vector3(0, -270, 0), CCCoordinate.Local),
                CCRotateBy.Create(this.dinoIconAnchorObj, 0.2f * timeRate, new Vector3(0, -90, 0), CCCoordinate.Local),
                CCSetRotation.Create(this.dinoIconAnchorObj, Vector3.zero, CCCoordinate.Local)),
            3);

        CoroutineUtility.Trigger isAnimationEnd = new CoroutineUtility.Trigger();
        CocosAction.RunAction(this.gameObject, CCSequence.Create(action, CCCallFunc.Create(isAnimationEnd.turnOn)));
        yield return this.StartCoroutine(isAnimationEnd.wait());
    }

    /// <summary>
    /// Builds a fresh object from the tween's parameter each step and truncates the value to an
    /// int, so the object passed to the tween keeps its soulExp.
    /// </summary>
    private void tweenSoulExp(double value, object parameter)
    {
        DinoDynamicInfoObject dino = new DinoDynamicInfoObject((DinoDynamicInfoObject)parameter);
        dino.soulExp = (int)value;
        this.setDinoExpText(dino);
    }

    private void setDinoExpText(DinoDynamicInfoObject dino)
    {
        // The static settings found by staticDataID supply starLevel, the level shown as the cap.
        DinoStaticInfoObject st = this.dbManager.dinoSettings[dino.staticDataID];
        // The shown cap is the lower of the soul level limit and starLevel, and at least 1. With
        // starLevel 5 and a limit of 3, level 2 shows "S.LV:2/3"; level 5 or above shows
        // "S.LV:5(MAX)".
        int tmp = dino.getSoulLevelLimit() >= st.starLevel ? st.starLevel : dino.getSoulLevelLimit();
        tmp = tmp <= 0 ? 1 : tmp;
        string soulLv = "S.LV:" + ((dino.soulLevel >= st.starLevel) ? dino.soulLevel.ToString() + "(MAX)" : dino.soulLevel.ToString() + "/" + tmp); 
        this.soulLevelText.setText(soulLv);
        this.soulExpText.setText("soul exp: " + dino.soulExp + "/" + dino.getSoulExpLimit());
        this.soulExpBar.setHPimmed((float)dino.soulExp / dino.getSoulExpLimit());
    }

    /// <summary>
    /// Two parallel parts, each 2 s long. A white mask fades in over 0.5 s, holds for 0.5 s and
    /// fades out over 1 s. The level-up sprite is placed at the head's x and y, keeping its own z.
    /// It grows from zero to 1.2 in 0.4 s, waits 0.6 s and fades over 1 s while rising 1 unit over
    /// 2 s, then is hidden. The head position is read when the action is built.
    /// </summary>
    private CCActionInterval createSoulLvUpAction()
    {
        return CCSpawn.Create(
            CCSequence.Create(
                CCSetSpriteRendererAlpha.Create(this.whiteMaskRender, 0.0f),
                CCSetActive.Create(this.whiteMaskRender.gameObject, true),
                CCSpriteRendererAlphaTo.Create(0.5f, this.whiteMaskRender, 0.0f, 1.0f),
                CCDelayTime.Create(0.5f),
                CCSpriteRendererAlphaTo.Create(1.0f, this.whiteMaskRender, 1.0f, 0.0f),
                CCSetActive.Create(this.whiteMaskRender.gameObject, false)),
            CCSequence.Create(
                CCSetPosition.Create(this.soulLvUpAnchorObj, new Vector3(this.dinoHeadRender.transform.localPosition.x, 
                                     this.dinoHeadRender.transform.localPosition.y,
                                     this.soulLvUpAnchorObj.transform.localPosition.z), CCCoordinate.Local),
                CCSetScale.Create(this.soulLvUpAnchorObj, Vector3.zero),
                CCSetSpriteRendererAlpha.Create(this.soulLvUpRender, 1.0f),
                CCSetActive.Create(this.soulLvUpAnchorObj, true),
                CCSpawn.Create(
                    CCSequence.Create(
                        CCScaleTo.Create(this.soulLvUpAnchorObj, 0.4f, new Vector3(1.2f, 1.2f, 1.0f)),
                        CCDelayTime.Create(0.6f),
                        CCSpriteRendererAlphaTo.Create(1.0f, this.soulLvUpRender, 1.0f, 0.0f)),
                    CCMoveBy.Create(this.soulLvUpAnchorObj, 2f, new Vector3(0, 1, 0), CCCoordinate.Local)),
                CCSetActive.Create(this.soulLvUpAnchorObj, false)));
    }

    /// <summary>
    /// Resets the position when the action is built and again at its end. Alpha is set to 0 and the
    /// text to "+N" before showing it. It fades in over 0.1 s, holds for 1.5 s and fades out over
    /// 0.5 s while rising 0.3 units over 2 s.
    /// </summary>
    private CCActionInterval createAddSoulExpAction(int expValue)
    {
        this.addSoulExpEffectText.transform.localPosition = this.originalAddSoulExpEffectPosition;
        return CCSequence.Create(
            CCCallFunc.Create(this.gameObject, "setAddSoulExpTextAlpha", (double)0),
            CCCallFunc.Create(this.gameObject, "setAddSoulExpText", "+" + expValue),
            CCSetActive.Create(this.addSoulExpEffectText.gameObject, true),
            CCSpawn.Create(
                CCSequence.Create(
                    CCActionTween.Create(0.1f, this.gameObject, "setAddSoulExpTextAlpha", 0d, 1d),
                    CCDelayTime.Create(1.5f),
                    CCActionTween.Create(0.5f, this.gameObject, "setAddSoulExpTextAlpha", 1d, 0d)),
                CCMoveBy.Create(this.addSoulExpEffectText.gameObject, 2f, new Vector3(0, 0.3f, 0), CCCoordinate.Local)),
           CCSetActive.Create(this.addSoulExpEffectText.gameObject, false),
           CCSetPosition.Create(this.addSoulExpEffectText.gameObject, this.originalAddSoulExpEffectPosition, CCCoordinate.Local));
    }

    private void setAddSoulExpText(string text)
    {
        for (int i = 0; i < this.addSoulExpEffectTexts.Length; i++)
            this.addSoulExpEffectTexts[i].setText(text);
    }

    /// <summary>
    /// Changes only the alpha channel of each layer, so each keeps its own color.
    /// </summary>
    private void setAddSoulExpTextAlpha(double alpha)
    {
        for (int i = 0; i < this.addSoulExpEffectTexts.Length; i++)
        {
            Color col = this.addSoulExpEffectTexts[i].color;
            col.a = (float)alpha;
            this.addSoulExpEffectTexts[i].color = col;
        }
    }
    
    
    /// <summary>
    /// Forwards only if a callback was registered; passes the pressed button's GameObject through.
    /// </summary>
    private void onButtonLeftPressed(GameObject btnObj)
    {
        if (this.onBtnLeftPressed != null)
            this.onBtnLeftPressed(btnObj);
    }

    private void onButtonRightPressed(GameObject btnObj)
    {
        if (this.onBtnRightPressed != null)
            this.onBtnRightPressed(btnObj);
    }

    /// <summary>
    /// Starts from zero scale and eases back out to full size over 0.4 s, with overshoot.
    /// </summary>
    public IEnumerator openWithAnimation()
    {
        this.transform.localScale = Vector3.zero;
        CoroutineUtility.Trigger isAnimationEnd = new CoroutineUtility.Trigger();
        CocosAction.RunAction(this.gameObject, CCSequence.Create(
            CCEaseBackOut.Create(CCScaleTo.Create(this.gameObject, 0.4f, Vector3.one)),
            CCCallFunc.Create(isAnimationEnd.turnOn)));
        yield return this.StartCoroutine(isAnimationEnd.wait());
    }

    public IEnumerator hideWithAnimation()
    {
        CoroutineUtility.Trigger isAnimationEnd = new CoroutineUtility.Trigger();
        // After shrinking, the sequence calls hide and then sets the scale back to one, so a later
        // show appears at normal size.
        CocosAction.RunAction(this.gameObject, CCSequence.Create(
            CCEaseBackIn.Create(CCScaleTo.Create(this.gameObject, 0.4f, Vector3.zero)),
            CCCallFunc.Create(this.hide),
            CCSetScale.Create(this.gameObject, Vector3.one),
            CCCallFunc.Create(isAnimationEnd.turnOn)));
        yield return this.StartCoroutine(isAnimationEnd.wait());
    }

    /// <summary>
    /// Shows the icon anchor but keeps every effect object hidden; the exp bar is turned on by
    /// setCurrentDinoInfo when a dino is set.
    /// </summary>
    public override void show()
    {
        base.show();
        this.dinoIconAnchorObj.SetActive(true);
        this.whiteMaskRender.gameObject.SetActive(false);
        this.soulLvUpAnchorObj.SetActive(false);
        this.addSoulExpEffectText.gameObject.SetActive(false);
    }

    public override void hide()
    {
        base.hide();
        this.dinoIconAnchorObj.SetActive(false);
        this.soulExpBar.gameObject.SetActive(false);

        this.whiteMaskRender.gameObject.SetActive(false);
        this.soulLvUpAnchorObj.SetActive(false);
        this.addSoulExpEffectText.gameObject.SetActive(false);
        // Stops any action chain running on this dialog, including the animations started by the
        // coroutines above.
        CocosAction.StopAllActions(this.gameObject);
    }
}
