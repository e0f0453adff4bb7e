/*
 * Shows a soldier's stamina as a row of up to ten icons and animates changes between values.
 * initialize must run first: it collects the Stamina-0 to Stamina-9 children and hands each the
 * shared sprites. setStamina then maps a current and max value onto those icons. addStamina and
 * deductStamina start the changeStamina coroutine, which tweens the shown value one step at a
 * time, lets a left mouse release skip to the end, and finally calls animationCompleDelet.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 顯示體力用Sternna
/// </summary>
public class PVPSoldierStaminaDisplay : UIIcon
{
    public UnityEngine.Sprite emptySprite;          // 體力空圖案
    public UnityEngine.Sprite normalSprite;         // 體力普通圖案
    public UnityEngine.Sprite dangerSprite;         // 體力危險圖案
    public UnityEngine.Sprite[] brokenSpriteSequence;     // 體力坏掉序列格
    public UnityEngine.Sprite[] dangerBrokenSpriteSequence;   // 體力危險坏掉序列格

    private int currentStamina;
    /// <summary>
    /// The value changeStamina is heading toward; while a change runs, further add or deduct calls
    /// build on it.
    /// </summary>
    private int targetStamina;
    private int maxStamina;
    private bool isStaminaChangeing;                                    // 體力是否正在改變當中
    public VoidDelegate animationCompleDelet;                           // 體力改變完成Delegate

    public bool isShowBrokenAnim = true;

    private List<PVPSoldierStaminaIcon> stamimaIconList = new List<PVPSoldierStaminaIcon>();

    /// <summary>
    /// 初始化預設一開始體力皆已滿的狀態
    /// </summary>
    public void initialize()
    {
        // Child objects Stamina-0 through Stamina-9 must exist: if one is missing, FindChild
        // returns null and the .gameObject access throws.
        for (int i = 0; i < 10; ++i)
        {
            GameObject sternnaIcon = transform.FindChild("Stamina-" + i).gameObject;
            PVPSoldierStaminaIcon sternnaIconComp = sternnaIcon.GetComponent<PVPSoldierStaminaIcon>();
            sternnaIconComp.initialize();
            stamimaIconList.Add(sternnaIconComp);

            sternnaIconComp.emptySprite = emptySprite;
            sternnaIconComp.normalSprite = normalSprite;
            sternnaIconComp.dangerSprite = dangerSprite;
            sternnaIconComp.brokenSpriteSequence = brokenSpriteSequence;
            sternnaIconComp.dangerBrokenSpriteSequence = dangerBrokenSpriteSequence;
        }

        // Uses the values already stored, which are 0 unless setStamina ran earlier; with a max of
        // 0 every icon is disabled.
        setStamina(maxStamina, currentStamina);
    }

    /// <summary>
    /// 體力是否正在改變中
    /// </summary>
    public bool checkStaminaChangeing
    {
        get { return isStaminaChangeing; }
    }

    public bool isStaminaAllEmpty
    {
        get { return currentStamina == 0 ? true : false; }
    }

    /// <summary>
    /// 扣除體力值
    /// </summary>
    /// <param name="amount">扣除體力格數-值</param>
    public void deductStamina(int amount)
    {
        // Building on targetStamina while a change runs lets quick calls accumulate: from 5,
        // deduct 2 and then deduct 1 mid-animation aims at 2, not 4.
        StartCoroutine(changeStamina((isStaminaChangeing ? targetStamina : currentStamina) - amount));
    }

    /// <summary>
    /// 增加體力值
    /// </summary>
    /// <param name="amount">增加體力格數-值</param>
    public void addStamina(int amount)
    {
        StartCoroutine(changeStamina((isStaminaChangeing ? targetStamina : currentStamina) + amount));
    }

    /// <summary>
    /// 體力變化
    /// </summary>
    /// <param name="amount">變化值</param>
    public IEnumerator changeStamina(int amount)
    {
        // 超過最大體力則設定為最大體力，以免增加體力時超過最大體力限制
        amount = amount > maxStamina ? maxStamina : amount;
        // 體力最小值限制在 0 不可為負值
        amount = amount < 0 ? 0 : amount;
        // For example, with max 5 and current 4, adding 3 gives 7, which is stored as 5.
        targetStamina = amount;

        if (targetStamina < currentStamina)
        {
            SFXspeaker.play(gameObject, "villager_stamina_consume", 0.5f);
        }

        isStaminaChangeing = true;

        // 目前差異為 0 則直接設定體力
        if (targetStamina == currentStamina)
        {
            // A zero difference skips the tween but still waits and fires the delegate below.
            setStamina(maxStamina, targetStamina);
        }
        else
        {
            // The tween takes 0.1s per point of difference, so 5 to 2 takes 0.3s. Each step calls
            // setStamina with the truncated value, so icons break one by one, and the final
            // CCCallFunc sets aniCompleted.
            bool aniCompleted = false;
            // 紀錄播放動作 使用者如果快速移動滑鼠或選單，可跳至改變後的體力
            IEnumerator playAnim = CocosAction.RunCoroutineAction(gameObject,
                CCSequence.Create(CCActionTween.Create(Math.Abs(currentStamina - targetStamina) * 0.1f,
                                                       (value) => { setStamina(maxStamina, (int)value, isShowBrokenAnim); },
                                                       currentStamina, targetStamina),
                                                       CCCallFunc.Create(() => { aniCompleted = true; })));
            StartCoroutine(playAnim);

            while (!aniCompleted)
            {
                // A left mouse release stops both the coroutine and the Cocos actions on this
                // object, then jumps straight to the target without broken animations.
                if (Input.GetMouseButtonUp(0))
                {
                    StopCoroutine(playAnim);
                    CocosAction.StopAllActions(gameObject); 
                    setStamina(maxStamina, targetStamina); 
                    break;
                }

                yield return null;
            }
        }

        // The short wait keeps isStaminaChangeing true a little past the visual change before it
        // is cleared.
        yield return new WaitForSeconds(0.1f);

        isStaminaChangeing = false;

        if (animationCompleDelet != null)
        { 
            // Exceptions from the callback are caught and logged as a warning, so the coroutine
            // still finishes.
            try{
                animationCompleDelet(gameObject);
            }catch{
                UnityEngine.Debug.LogWarning("animationCompleDelet is Error");
            }
        }
    }

    /// <summary>
    /// 設定體力
    /// </summary>
    /// <param name="maxStamina">最大體力</param>
    /// <param name="currentStamina">目前體力</param>
    public void setStamina(int maxStamina, int currentStamina, bool useBrokenAnim = false)
    {
        this.currentStamina = currentStamina;
        this.maxStamina = maxStamina;

        for (int i = 0; i < stamimaIconList.Count; i++)
        {
            // For example, max 5 and current 1 make icon 0 the danger sprite, icons 1 to 4 empty
            // and icons 5 to 9 disabled; with current 3, icons 0 to 2 are normal.
            if (i >= maxStamina)
            {
                stamimaIconList[i].enabled = false;
            }
            else
            {
                stamimaIconList[i].enabled = true;
                if (i < currentStamina)
                {
                    // 目前體力 == 危險體力
                    if (currentStamina <= 1)
                    {
                        stamimaIconList[i].setStaminaType(PVPSoldierStaminaIcon.StaminaType.StanimaDanger);
                    }
                    else
                    {
                        stamimaIconList[i].setStaminaType(PVPSoldierStaminaIcon.StaminaType.StaminaNormal);
                    }
                    continue;
                }
                else
                {
                    // 顯示壞掉動畫 若狀態為 空 => 一開始載入圖示時不用顯示
                    if (useBrokenAnim && stamimaIconList[i].type != PVPSoldierStaminaIcon.StaminaType.StaminaEmpty)
                    {
                        stamimaIconList[i].showBrokenAnimation();
                    }
                    // 顯示體力空狀態
                    stamimaIconList[i].setStaminaType(PVPSoldierStaminaIcon.StaminaType.StaminaEmpty);
                }
            }
        }
    }

    public override void hide()
    {
        base.hide();
        for (int i = 0; i < stamimaIconList.Count; i++)
        {
            stamimaIconList[i].hide();
        }
    }

    public override void show()
    {
        base.show();
        // Only the first maxStamina icons are shown, so maxStamina must not exceed the ten icons
        // collected by initialize.
        for (int i = 0; i < maxStamina; i++)
        {
            stamimaIconList[i].show();
        }
    }
}
