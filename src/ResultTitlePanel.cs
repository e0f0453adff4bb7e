/*
 * Shows the result title as a win or lose banner that bounces in from zero scale. initialize must
 * run first: it finds nine child objects by name, builds the iTween tables and hides the panel.
 * show picks the PVE set (attack badge and PVE background only) or the PVP set (background, glow,
 * big text and attack badge). While the panel is shown, Update spins whichever glow is active.
 */
using System.Collections;
using UnityEngine;

public class ResultTitlePanel : MonoBehaviour
{
    private GameObject Win_TitleBG;
    private GameObject Lose_TitleBG;
    private GameObject Win_Glow;
    private GameObject Lose_Glow;
    private GameObject Win_Big;
    private GameObject Lose_Big;
    private GameObject Win_Attack;
    private GameObject Lose_Attack;
    private GameObject PVE_TitleBG;

    private bool isShow = false;

    /// <summary>
    /// Glow rotation speed in degrees per second around the z axis; at 50 a glow turns once every
    /// 7.2 s.
    /// </summary>
    public float rotateTime = 50f;

    private Hashtable startAniParam;
    private Hashtable endAniParam;

    /// <summary>
    /// Set by showPVEType and cleared by onAniCompleted, the completion target of startAniParam.
    /// </summary>
    private bool isAnimationPlaying = false;

    /// <summary>
    /// 初始化
    /// </summary>
    public void initialize()
    {
        Win_TitleBG = transform.Find("Win_TitleBG").gameObject;
        Lose_TitleBG = transform.Find("Lose_TitleBG").gameObject;
        Win_Glow = transform.Find("Win_Glow").gameObject;
        Lose_Glow = transform.Find("Lose_Glow").gameObject;
        Win_Big = transform.Find("Win_Big").gameObject;
        Lose_Big = transform.Find("Lose_Big").gameObject;
        Win_Attack = transform.Find("Win_Attack").gameObject;
        Lose_Attack = transform.Find("Lose_Attack").gameObject;
        PVE_TitleBG = transform.Find("PVE_TittleBG").gameObject;

        // Scales the panel to 1 after a 0.2 s delay over 1 s with a bounce, then calls
        // onAniCompleted on this object by name.
        startAniParam = iTween.Hash(
            "x", 1.0f,
            "y", 1.0f,
            "easeType", "easeOutBounce",
            "loopType", "none",
            "delay", 0.2,
            "time", 1.0f,
            "oncomplete", "onAniCompleted",
            "oncompletetarget", gameObject
            );

        // Holds only a target scale of zero, with no time given.
        endAniParam = iTween.Hash(
            "x", 0,
            "y", 0,
            "loopType", "none"
            );
            

        hide();
    }

    /// <summary>
    /// 監聽動畫播放狀態
    /// </summary>
    public void onAniCompleted()
    {
        isAnimationPlaying = false;
    }

    void Update()
    {
        if (isShow)
        {
            if (Win_Glow.activeSelf)
            {
                Win_Glow.transform.Rotate(Vector3.forward, rotateTime * Time.deltaTime);
            }

            if (Lose_Glow.activeSelf)
            {
                Lose_Glow.transform.Rotate(Vector3.forward, rotateTime * Time.deltaTime);
            }
        }
    }

    /// <summary>
    /// The same editor outline as in the result info panel: a yellow box around all child renderer
    /// bounds.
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
    /// 顯示面板
    /// </summary>
    /// <param name="isWin">是否勝利</param>
    /// <param name="showType">顯示類型</param>
    /// <returns></returns>
    public IEnumerator show(bool isWin, ShowType showType)
    {
        gameObject.SetActive(true);

        switch (showType)
        {
            case ShowType.PVE:
                yield return StartCoroutine(showPVEType(isWin));
                break;
            case ShowType.PVP:
                yield return StartCoroutine(showPVPType(isWin));
                break;
        }
    }

    /// <summary>
    /// 顯示PVE類的面板
    /// </summary>
    /// <param name="isWin"></param>
    /// <returns></returns>
    private IEnumerator showPVEType(bool isWin)
    {
        Win_TitleBG.SetActive(false);
        Lose_TitleBG.SetActive(false);
        
        Win_Glow.SetActive(false);
        Lose_Glow.SetActive(false);
        
        Win_Big.SetActive(false);
        Lose_Big.SetActive(false);

        Win_Attack.SetActive(isWin);
        Lose_Attack.SetActive(!isWin);
        PVE_TitleBG.SetActive(true);


        isShow = true;

        //直接透過iTween控制面板出現
        iTween.ScaleTo(gameObject, startAniParam);

        // The flag is set right after ScaleTo starts, and the loop ends once onAniCompleted runs,
        // about 1.2 s later.
        isAnimationPlaying = true;

        //若動畫在播放就等待
        while (isAnimationPlaying)
        {
            yield return null;
        }
    }

    /// <summary>
    /// 顯示目前實做的面板
    /// </summary>
    /// <param name="isWin"></param>
    /// <returns></returns>
    private IEnumerator showPVPType(bool isWin)
    {
        Win_TitleBG.SetActive(isWin);
        Lose_TitleBG.SetActive(!isWin);

        Win_Glow.SetActive(isWin);
        Lose_Glow.SetActive(!isWin);

        Win_Big.SetActive(isWin);
        Lose_Big.SetActive(!isWin);

        Win_Attack.SetActive(isWin);
        Lose_Attack.SetActive(!isWin);
        PVE_TitleBG.SetActive(false);


        isShow = true;

        //直接透過iTween控制面板出現
        iTween.ScaleTo(gameObject, startAniParam);

        // Here the flag is cleared rather than set, so this coroutine returns without waiting for
        // the bounce.
        isAnimationPlaying = false;

        //若動畫在播放就等待
        while (isAnimationPlaying)
        {
            yield return null;
        }
    }

    /// <summary>
    /// 隱藏
    /// </summary>
    public void hide()
    {
        // Stops the glow rotation in Update, deactivates the panel and gives it a tween toward
        // zero scale.
        isShow = false;
        gameObject.SetActive(false);
        iTween.ScaleTo(gameObject, endAniParam);
    }

    public enum ShowType
    {
        /// <summary>
        /// PVP用類型
        /// </summary>
        PVP,
        /// <summary>
        /// PVE用類型
        /// </summary>
        PVE
    }
}
