/*
 * Lays out and animates the battle result screen's dino info, pass reward and first-pass reward
 * panels, and drives the star and PVP stamina sub-panels. initialize must run first: it looks up
 * the DatabaseManager used for locale titles, then initializes and hides the child panels.
 * setResultInfo fills the panels and decides from the gift lists whether a third reward panel is
 * needed. It then places the panels above the view at aniStartY. show drops the panels to y 0 with
 * iTween, lets a release of mouse button 0 skip each drop, and finally calls animationCompleDelet.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class ResultInfoPanel : MonoBehaviour
{
    // ----
    // live game object Injection
    // ----
    private DatabaseManager dbm;
    // ----

    // ----
    // live game object
    // ----
    public ResultDinoInfo DinoInfo;
    /// <summary>
    /// Invoked with this panel's gameObject once show finishes the reward panels; the dino drop,
    /// started without waiting, may still be running then.
    /// </summary>
    public ResultGiftPanel PassGiftPanel;
    public ResultGiftPanel FirstPassGiftPanel;
    public ResultStarPanel StarPanel;
    public PVPSoldierStaminaPanel soldierStaminaPanel;
    // ----

    /// <summary>
    /// animation Completed
    /// </summary>
    public VoidDelegate animationCompleDelet;
    // ----

    private float panelShift = 0.3f;
    /// <summary>
    /// Local y the panels start from; each show coroutine tweens or snaps them down to y 0.
    /// panelShift is the horizontal gap between neighbouring panels used by setPosition.
    /// </summary>
    private float aniStartY = 6.5f;

    /// <summary>
    /// True when setResultInfo gave FirstPassGiftPanel content; it selects the three-panel layout
    /// in setPosition and the extra drop in show.
    /// </summary>
    private bool isFirstPass;
    /// <summary>
    /// iTween parameter tables, rebuilt each time the matching show coroutine runs.
    /// </summary>
    private Hashtable dinoInfoAniParam;
    private Hashtable passGiftAniParam;
    private Hashtable firstPassGiftAniParam;

    /// <summary>
    /// 初始化
    /// </summary>
    public void initialize()
    {
        // Needs a scene object named Database; dbm is used only for the locale titles in
        // setResultInfo.
        dbm = GameObject.Find("Database").GetComponent<DatabaseManager>();

        DinoInfo.initialize();
        PassGiftPanel.initialize();
        FirstPassGiftPanel.initialize();
        StarPanel.initialize();
        // The stamina panel is bound to the two soldiers the PVP runtime holds at initialize time,
        // not at show time.
        soldierStaminaPanel.initialize(PVPGameManager.getRuntime().soldier_01,PVPGameManager.getRuntime().soldier_02);       

        // StarPanel is not hidden here; its own initialize already deactivates its stars, buttons
        // and bubble.
        DinoInfo.hide();
        PassGiftPanel.hide();
        FirstPassGiftPanel.hide();
        soldierStaminaPanel.hide();
    }

    /// <summary>
    /// Editor-only outline: a yellow wire box centered on the mean of the child renderer centers
    /// and sized to their combined bounds, so it reads a Renderer from every child.
    /// </summary>
    void OnDrawGizmos()
    {
        Vector3 center = Vector3.zero;
        foreach (Transform ChildTransform in gameObject.transform)
            center += ChildTransform.gameObject.GetComponent<Renderer>().bounds.center;
        center /= gameObject.transform.childCount;

        Bounds bounds = new Bounds(center, Vector3.zero);

        foreach (Transform ChildTransform in gameObject.transform)
            bounds.Encapsulate(ChildTransform.gameObject.GetComponent<Renderer>().bounds);

        Gizmos.color = Color.yellow;
        Gizmos.DrawWireCube(center, bounds.size);
    }

    /// <summary>
    /// 顯示獎勵資訊
    /// </summary>
    /// <param name="resultInfo"></param>
    /// <param name="passGiftList">普通獎勵</param>
    /// <param name="firstTimeGiftList">第一次通關獎勵</param>
    /// <param name="plusGiftList">第一次成功 固定附加獎勵</param>
    /// <param name="isPlasGiftBlackShow">第一次成功 固定附加獎勵是否顯示黑占位</param>
    public void setResultInfo(GameResultInfo resultInfo, List<ItemInfoObject> passGiftList, List<ItemInfoObject> firstTimeGiftList, List<ItemInfoObject> plusGiftList, bool isPlasGiftBlackShow)
    {
        DinoInfo.setResultInfo(resultInfo);

        // No first-time gifts and no plus gifts (each null or empty) gives the two-panel layout;
        // when both lists have items, first-time gifts take precedence.
        if ((firstTimeGiftList == null || firstTimeGiftList.Count == 0) && (plusGiftList == null || plusGiftList.Count == 0))
        {
            isFirstPass = false;
        }
        else
        {
            if (firstTimeGiftList != null && firstTimeGiftList.Count > 0)
            {
                isFirstPass = true;
                FirstPassGiftPanel.setItemInfo(firstTimeGiftList, true, false);
                FirstPassGiftPanel.setTitle(dbm.localeString("dialogs", "firstTimePassReward"));
            }
            else if (plusGiftList.Count > 0)
            {
                isFirstPass = true;
                // With isPlasGiftBlackShow true, both flags passed to setItemInfo are false and
                // showBlack then draws the placeholder over the items.
                FirstPassGiftPanel.setItemInfo(plusGiftList, !isPlasGiftBlackShow, !isPlasGiftBlackShow);
                if (isPlasGiftBlackShow)
                {
                    FirstPassGiftPanel.showBlack();
                }
                FirstPassGiftPanel.setTitle(dbm.localeString("dialogs", "plusReward"));
            }
        }
        
        // Must come after the branch above because it reads isFirstPass, and it hides
        // FirstPassGiftPanel in the two-panel case.
        setPosition();
        PassGiftPanel.setItemInfo(passGiftList, true, false);
        PassGiftPanel.setTitle(dbm.localeString("dialogs", "reward"));

        // An empty normal reward list gets the empty placeholder on top of its title.
        if (passGiftList.Count == 0)
        {
            PassGiftPanel.showEmptyBlack();
        }

        // pveStartType selects the star pattern already earned, pveStarNumber the pattern to end
        // on; ResultStarPanel interprets both codes.
        StarPanel.setShowStarNumber(resultInfo.pveStartType, resultInfo.pveStarNumber);
    }

    /// <summary>
    /// Places the panels side by side at aniStartY using DinoInfo's renderer width w. Three panels:
    /// shift = 0.3 + w, so with w = 2 they sit at x = -2.3, 0 and 2.3. Two panels: shift = 0.15 +
    /// w/2, so with w = 2 they sit at x = -1.15 and 1.15, leaving a 0.3 gap between them when both
    /// are as wide as DinoInfo.
    /// </summary>
    public void setPosition()
    {
        if (isFirstPass)
        {
            float shift = panelShift + DinoInfo.GetComponent<Renderer>().bounds.size.x;
            DinoInfo.transform.localPosition = new Vector3(-shift, aniStartY, 0f);
            PassGiftPanel.transform.localPosition = new Vector3(0f, aniStartY, 0f);
            FirstPassGiftPanel.transform.localPosition = new Vector3(shift, aniStartY, 0f);
        }
        else
        {
            FirstPassGiftPanel.hide();
            float shift = panelShift / 2 + DinoInfo.GetComponent<Renderer>().bounds.extents.x;
            DinoInfo.transform.localPosition = new Vector3(-shift, aniStartY, 0f);
            PassGiftPanel.transform.localPosition = new Vector3(shift, aniStartY, 0f);
        }
    }

    /// <summary>
    /// 顯示
    /// </summary>
    /// <returns></returns>
    public IEnumerator show()
    {
        // Started without yield, so the dino drop runs alongside the reward drops rather than
        // before them.
        StartCoroutine(dinoInfoShow());       
        
        if (isFirstPass)
        {
            yield return StartCoroutine(passGiftPanelShow());
            yield return StartCoroutine(firstPassGiftPanelShow());
        }
        else
        {
            yield return StartCoroutine(passGiftPanelShow());
        }

        // Reached only after the last reward panel has also played its item reveal.
        if (animationCompleDelet != null)
        {
            animationCompleDelet(gameObject);
        }
    }

    /// <summary>
    /// 顯示Dino資訊
    /// </summary>
    /// <returns></returns>
    private IEnumerator dinoInfoShow()
    {
        DinoInfo.show();

        bool isCompleted = false;

        System.Action aniCompleted = () =>
        {
            isCompleted = true;
            return;
        };

        dinoInfoAniParam = iTween.Hash(
            "y", 0,
            "islocal", true,
            "easeType", "easeInOutElastic",
            "loopType", "none",
            "time", 1.0f,
            "delay", 0,
            "oncomplete", aniCompleted,
            "oncompletetarget", gameObject
            );
        iTween.MoveTo(DinoInfo.gameObject, dinoInfoAniParam);

        // Loops until the tween's completion callback sets the flag; a release of mouse button 0
        // during the drop stops the tween and snaps y to 0, so the panel ends where the tween
        // would have left it.
        while (!isCompleted)
        {
            if (Input.GetMouseButtonUp(0))
            {
                iTween.Stop(DinoInfo.gameObject);
                DinoInfo.transform.localPosition = new Vector3(DinoInfo.transform.localPosition.x, 0f, DinoInfo.transform.localPosition.z);
                break;
            }
            yield return null;
        }

        yield return null;
    }

    /// <summary>
    /// 顯示通關獎勵與
    /// </summary>
    /// <returns></returns>
    private IEnumerator passGiftPanelShow()
    {
        PassGiftPanel.show();

        bool isCompleted = false;

        System.Action aniCompleted = () =>
        {
            isCompleted = true;
            return;
        };

        // Half the duration of the dino drop and delayed by 0.1 s; the first-pass panel uses 1 s
        // and 0.2 s.
        passGiftAniParam = iTween.Hash(
            "y", 0,
            "islocal", true,
            "easeType", "easeInOutElastic",
            "loopType", "none",
            "time", 0.5f,
            "delay", 0.1,
            "oncomplete", aniCompleted,
            "oncompletetarget", gameObject
            );
        iTween.MoveTo(PassGiftPanel.gameObject, passGiftAniParam);

        //判斷是否在搖晃時中斷
        while (!isCompleted)
        {
            if (Input.GetMouseButtonUp(0))
            {
                iTween.Stop(PassGiftPanel.gameObject);
                PassGiftPanel.transform.localPosition = new Vector3(PassGiftPanel.transform.localPosition.x, 0f, PassGiftPanel.transform.localPosition.z);
                break;
            }
            yield return null;
        }

        // The panel's item reveal starts only after the drop ends or is skipped by a button
        // release.
        yield return StartCoroutine(PassGiftPanel.itemShow());
    }

    /// <summary>
    /// 顯示第一次成功獎勵
    /// </summary>
    /// <returns></returns>
    private IEnumerator firstPassGiftPanelShow()
    {
        FirstPassGiftPanel.show();

        bool isCompleted = false;

        System.Action aniCompleted = () =>
        {
            isCompleted = true;
            return;
        };

        firstPassGiftAniParam = iTween.Hash(
            "y", 0,
            "islocal", true,
            "easeType", "easeInOutElastic",
            "loopType", "none",
            "time", 1.0f,
            "delay", 0.2,
            "oncomplete", aniCompleted,
            "oncompletetarget", gameObject
            );
        iTween.MoveTo(FirstPassGiftPanel.gameObject, firstPassGiftAniParam);

        while (!isCompleted)
        {
            if (Input.GetMouseButtonUp(0))
            {
                iTween.Stop(FirstPassGiftPanel.gameObject);
                FirstPassGiftPanel.transform.localPosition = new Vector3(FirstPassGiftPanel.transform.localPosition.x, 0f, FirstPassGiftPanel.transform.localPosition.z);
                break;
            }
            yield return null;
        }

        // Completes the sequence; show calls this only when isFirstPass is true, after the pass
        // panel's item reveal.
        yield return StartCoroutine(FirstPassGiftPanel.itemShow());
    }


    

    /// <summary>
    /// 顯示玩家和pvp對手恐龍戰鬥減少耐力效果
    /// </summary>
    /// <returns></returns>
    public IEnumerator soldierStaminaPanelShow()
    {
        // Plays the stamina deduction only if at least one PVP soldier exists, after a 0.3 s
        // pause; otherwise it ends after one frame.
        if(PVPGameManager.getRuntime().soldier_01 != null ||  PVPGameManager.getRuntime().soldier_02 != null)
        {
            soldierStaminaPanel.show();
           yield return new WaitForSeconds(0.3f);
           yield return  StartCoroutine(soldierStaminaPanel.playDeductStamina() );
            
        }
        yield return null;
    }


    /// <summary>
    /// 隱藏
    /// </summary>
    public void hide()
    {
        // StarPanel.hide leaves the empty stars, star buttons and info bubble in their current
        // state.
        DinoInfo.hide();
        PassGiftPanel.hide();
        FirstPassGiftPanel.hide();
        StarPanel.hide();
        soldierStaminaPanel.hide();
    }
}
