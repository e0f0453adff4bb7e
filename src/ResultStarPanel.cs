/*
 * Shows one to three result stars over empty placeholders, animates newly earned stars, and pops
 * up a text bubble explaining a star while it is touched. initialize positions the filled, empty
 * and shine sprites at x -1, 0 and 1, hooks the three buttons and hides everything.
 * setShowStarNumber then shows the starting pattern and marks those stars as already shown.
 * starAnimationPlay grows each further star in turn, swapping out its empty placeholder, calls
 * animationCompleDelet and enables the buttons. Any release of mouse button 0, seen in Update,
 * closes the bubble.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResultStarPanel : MonoBehaviour
{
    public Transform star01;
    public Transform star02;
    public Transform star03;

    public Transform starEmpty01;
    public Transform starEmpty02;
    public Transform starEmpty03;

    public Transform starShine01;
    public Transform starShine02;
    public Transform starShine03;

    public GameObject star01Btn;
    public GameObject star02Btn;
    public GameObject star03Btn;

    public GameObject startInfo;
    public TextMeshEx startLabel;

    /// <summary>
    /// Pattern of stars filled before animation: 1 = first, 2 = first and second, 3 = first and
    /// third, 4 = all three, any other value = none.
    /// </summary>
    public int startType = 0;

    public VoidDelegate animationCompleDelet;

    /// <summary>
    /// Pattern to end on, using the same codes as startType; -1 until set. A negative value shows
    /// three empty stars, and 0 or below plays no animation.
    /// </summary>
    public int starShowNumber = -1;   
    private float star02X = 0f;
    private float animationTime = 0.2f;
    /// <summary>
    /// A flag is true once its star is visible, from the starting pattern or after its animation,
    /// so the matching show coroutine skips that star.
    /// </summary>
    private bool show01 = false;
    private bool show02 = false;
    private bool show03 = false;

    /// <summary>
    /// Shared by the three show coroutines; they run one after another, so one flag serves them
    /// all. onStarAniCompleted clears it.
    /// </summary>
    private bool isAnimationPlaying = false;

    /// <summary>
    /// x positions of the first and third star; the second uses star02X = 0, giving a spacing of 1.
    /// </summary>
    private float star01X = -1f;
    private float star03X = 1f;

    
    
    // Use this for initialization
    void Start()
    {
        
    }

    void Update()
    {
        // Any release of mouse button 0 anywhere closes the info bubble, pairing with the
        // touch-start handler on the star buttons.
        if (Input.GetMouseButtonUp(0))
        {
            iconBtnPressUp();
        }
    }

    public void initialize()
    {
        // Only the filled stars are re-parented; the empty and shine positions below are local to
        // their current parents.
        star01.parent = this.transform;
        star02.parent = this.transform;
        star03.parent = this.transform;

        // 位置初始化
        star01.localPosition = new Vector3(star01X, 0, -0.05f);
        star02.localPosition = new Vector3(star02X, 0, -0.05f);
        star03.localPosition = new Vector3(star03X, 0, -0.05f);

        starEmpty01.localPosition = new Vector3(star01X, 0, -0.05f);
        starEmpty02.localPosition = new Vector3(star02X, 0, -0.05f);
        starEmpty03.localPosition = new Vector3(star03X, 0, -0.05f);

        // Shine sprites sit 0.01 lower than the stars and at z -0.1 rather than -0.05.
        starShine01.localPosition = new Vector3(star01X, -0.01f, -0.1f);
        starShine02.localPosition = new Vector3(star02X, -0.01f, -0.1f);
        starShine03.localPosition = new Vector3(star03X, -0.01f, -0.1f);

        // A touch start on any of the three buttons goes to iconBtnPress, which tells them apart
        // by the GameObject it receives.
        star01Btn.GetComponent<UIEventListener>().OnTouchStartDelegateList += iconBtnPress;
        star02Btn.GetComponent<UIEventListener>().OnTouchStartDelegateList += iconBtnPress;
        star03Btn.GetComponent<UIEventListener>().OnTouchStartDelegateList += iconBtnPress;

        startLabel.gameObject.GetComponent<UILabel>().text = " ";

        star01.gameObject.SetActive(false);
        star02.gameObject.SetActive(false);
        star03.gameObject.SetActive(false);

        starEmpty01.gameObject.SetActive(false);
        starEmpty02.gameObject.SetActive(false);
        starEmpty03.gameObject.SetActive(false);

        starShine01.gameObject.SetActive(false);
        starShine02.gameObject.SetActive(false);
        starShine03.gameObject.SetActive(false);

        // Buttons stay hidden until starAnimationPlay finishes or skips its animation.
        star01Btn.SetActive(false);
        star02Btn.SetActive(false);
        star03Btn.SetActive(false);

        startInfo.SetActive(false);
    }

    /// <summary>
    /// Stores the start and end patterns and shows the start pattern at once; call after initialize
    /// and before starAnimationPlay.
    /// </summary>
    public void setShowStarNumber(int startStarShowType, int endStarShowType)
    {
        startType = startStarShowType;
        starShowNumber = endStarShowType;
        
        setStartTypeShow();
    }

    /// <summary>
    /// 設定啟始星等
    /// </summary>
    public void setStartTypeShow()
    {
        // Example: startType 2 with starShowNumber 4 shows stars one and two filled and star three
        // empty, and sets show01 and show02, so the animation later grows only star three.
        if (starShowNumber >= 0)
        {
            if (startType == 1)
            {
                star01.gameObject.SetActive(true);

                starEmpty02.gameObject.SetActive(true);
                starEmpty03.gameObject.SetActive(true);
                
                // Starting stars are set straight to full scale; animated stars start from zero
                // scale in their show coroutine.
                star01.localScale = new Vector3(1.0f, 1.0f, -0.1f);
                show01 = true;
            }
            else if (startType == 2)
            {
                star01.gameObject.SetActive(true);
                star02.gameObject.SetActive(true);

                starEmpty03.gameObject.SetActive(true);

                star01.localScale = new Vector3(1.0f, 1.0f, -0.1f);
                star02.localScale = new Vector3(1.0f, 1.0f, -0.1f);

                show01 = true;
                show02 = true;
            }
            else if (startType == 3)
            {
                star01.gameObject.SetActive(true);
                star03.gameObject.SetActive(true);

                starEmpty02.gameObject.SetActive(true);

                star01.localScale = new Vector3(1.0f, 1.0f, -0.1f);
                star03.localScale = new Vector3(1.0f, 1.0f, -0.1f);

                show01 = true;
                show03 = true;
            }
            else if (startType == 4)
            {
                star01.gameObject.SetActive(true);
                star02.gameObject.SetActive(true);
                star03.gameObject.SetActive(true);

                star01.localScale = new Vector3(1.0f, 1.0f, -0.1f);
                star02.localScale = new Vector3(1.0f, 1.0f, -0.1f);
                star03.localScale = new Vector3(1.0f, 1.0f, -0.1f);

                show01 = true;
                show02 = true;
                show03 = true;
            }
            else
            {
                starEmpty01.gameObject.SetActive(true);
                starEmpty02.gameObject.SetActive(true);
                starEmpty03.gameObject.SetActive(true);
            }
        }
        else
        {
            starEmpty01.gameObject.SetActive(true);
            starEmpty02.gameObject.SetActive(true);
            starEmpty03.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 隱藏
    /// </summary>
    public void hide()
    {
        // Hides only the filled and shine stars; placeholders, buttons and the bubble keep their
        // state.
        star01.gameObject.SetActive(false);
        star02.gameObject.SetActive(false);
        star03.gameObject.SetActive(false);

        starShine01.gameObject.SetActive(false);
        starShine02.gameObject.SetActive(false);
        starShine03.gameObject.SetActive(false);
    }

    public IEnumerator starAnimationPlay()
    {
        // With no end pattern above 0, or with all three stars already filled (startType 4), this
        // only enables the buttons and does not call animationCompleDelet.
        if(starShowNumber <= 0 || startType == 4)
        {
            star01Btn.SetActive(true);
            star02Btn.SetActive(true);
            star03Btn.SetActive(true);
            yield break;
        }

        // Star one is always attempted and returns at once if already shown; then code 2 adds star
        // two, 3 adds star three and 4 adds both, matching the startType patterns.
        yield return StartCoroutine(star01Show());

        if (starShowNumber == 2 || starShowNumber == 4)
        {
            yield return StartCoroutine(star02Show());
        }

        if (starShowNumber == 3 || starShowNumber == 4)
        {
            yield return StartCoroutine(star03Show());
        }

        animationCompleCheck();

        star01Btn.SetActive(true);
        star02Btn.SetActive(true);
        star03Btn.SetActive(true);
    }

    /// <summary>
    /// 監聽星星動畫播放狀態
    /// </summary>
    void onStarAniCompleted()
    {
        isAnimationPlaying = false;
    }

    /// <summary>
    /// 顯示第1顆星
    /// </summary>
    /// <returns></returns>
    IEnumerator star01Show()
    {        
        // The empty placeholder shrinks to 0.001 over 0.2 s while the filled star, reset to zero
        // scale, waits 0.2 s and then grows to 1 with an elastic ease. After a 0.2 s wait the
        // shine appears and the sound plays. The coroutine then waits for onStarAniCompleted,
        // roughly 0.4 s in all, before removing the placeholder.
        if(!show01)
        {
            star01.gameObject.SetActive(true);
            star01.localScale = new Vector3();

            System.Collections.Hashtable scaleType = iTween.Hash(
            "x", 1.0f,
            "y", 1.0f,
            "easeType", "easeOutElastic",
            "islocal", true,
            "time", animationTime,
            "delay", animationTime,
            "oncomplete", "onStarAniCompleted",
            "oncompletetarget", this.gameObject
            );
            iTween.ScaleTo(star01.gameObject, scaleType);

            System.Collections.Hashtable scaleTypeEmpty = iTween.Hash(
            "x", 0.001f,
            "y", 0.001f,
            "easeType", "easeOutElastic",
            "islocal", true,
            "time", animationTime,
            "delay", 0
            );
            iTween.ScaleTo(starEmpty01.gameObject, scaleTypeEmpty);

            isAnimationPlaying = true;
            show01 = true;

            yield return new WaitForSeconds(animationTime);
            starShine01.gameObject.SetActive(true);
            
            SFXspeaker.play(star01.gameObject, "summongem_get",0.5f);

            while (isAnimationPlaying)
            {
                yield return null;
            }
            starEmpty01.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 顯示第2顆星
    /// </summary>
    /// <returns></returns>
    IEnumerator star02Show()
    {
        // Same steps as star01Show, applied to the second star and its placeholder and shine.
        if(!show02)
        {
            star02.gameObject.SetActive(true);
            star02.localScale = new Vector3();

            System.Collections.Hashtable scaleType = iTween.Hash(
            "x", 1.0f,
            "y", 1.0f,
            "easeType", "easeOutElastic",
            "islocal", true,
            "time", animationTime,
            "delay", animationTime,
            "oncomplete", "onStarAniCompleted",
            "oncompletetarget", this.gameObject
            );
            iTween.ScaleTo(star02.gameObject, scaleType);

            isAnimationPlaying = true;
            show02 = true;

            System.Collections.Hashtable scaleTypeEmpty = iTween.Hash(
            "x", 0.001f,
            "y", 0.001f,
            "easeType", "easeOutElastic",
            "islocal", true,
            "time", animationTime,
            "delay", 0
            );
            iTween.ScaleTo(starEmpty02.gameObject, scaleTypeEmpty);

            yield return new WaitForSeconds(animationTime);
            starShine02.gameObject.SetActive(true);

            SFXspeaker.play(star02.gameObject, "summongem_get", 0.5f);

            while (isAnimationPlaying)
            {
                yield return null;
            }
            starEmpty02.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 顯示第3顆星
    /// </summary>
    /// <returns></returns>
    IEnumerator star03Show()
    {
        // Same steps as star01Show, applied to the third star and its placeholder and shine.
        if(!show03)
        {
            star03.gameObject.SetActive(true);
            star03.localScale = new Vector3();

            System.Collections.Hashtable scaleType = iTween.Hash(
            "x", 1.0f,
            "y", 1.0f,
            "easeType", "easeOutElastic",
            "islocal", true,
            "time", animationTime,
            "delay", animationTime,
            "oncomplete", "onStarAniCompleted",
            "oncompletetarget", this.gameObject
            );
            iTween.ScaleTo(star03.gameObject, scaleType);

            isAnimationPlaying = true;
            show03 = true;

            System.Collections.Hashtable scaleTypeEmpty = iTween.Hash(
            "x", 0.001f,
            "y", 0.001f,
            "easeType", "easeOutElastic",
            "islocal", true,
            "time", animationTime,
            "delay", 0
            );
            iTween.ScaleTo(starEmpty03.gameObject, scaleTypeEmpty);

            yield return new WaitForSeconds(animationTime);
            starShine03.gameObject.SetActive(true);

            SFXspeaker.play(star03.gameObject, "summongem_get", 0.5f);

            while (isAnimationPlaying)
            {
                yield return null;
            }
            starEmpty03.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Reached only on the animated path of starAnimationPlay, after the star steps.
    /// </summary>
    private void animationCompleCheck()
    {
        if (animationCompleDelet != null)
        {
            animationCompleDelet(gameObject);
        }
    }


    /// <summary>
    /// 當圈圈被按下觸發彈出訊息
    /// </summary>
    /// <param name="go"></param>
    public void iconBtnPress(GameObject go)
    {
        // The bubble takes the pressed button's x, takes y from star01Btn in all three cases, and
        // keeps its own z; the text is the starMeaning entry for that star.
        if(go == star01Btn)
        {
            startInfo.transform.localPosition = new Vector3(star01Btn.transform.localPosition.x, star01Btn.transform.localPosition.y, startInfo.transform.localPosition.z);
            startLabel.setText(DatabaseManager.getRuntime().localeString("dialogs", "starMeaning", "star01"));
        }
        else if(go == star02Btn)
        {
            startInfo.transform.localPosition = new Vector3(star02Btn.transform.localPosition.x, star01Btn.transform.localPosition.y, startInfo.transform.localPosition.z);
            startLabel.setText(DatabaseManager.getRuntime().localeString("dialogs", "starMeaning", "star02"));
        }
        else if(go == star03Btn)
        {
            startInfo.transform.localPosition = new Vector3(star03Btn.transform.localPosition.x, star01Btn.transform.localPosition.y, startInfo.transform.localPosition.z);
            startLabel.setText(DatabaseManager.getRuntime().localeString("dialogs", "starMeaning", "star03"));
        }

        // Activated even when go matches none of the buttons, keeping whatever position and text
        // the bubble already had.
        startInfo.SetActive(true);
    }

    /// <summary>
    /// 當圈圈被放開時收起訊息
    /// </summary>
    public void iconBtnPressUp()
    {
        // Clears the label both directly through UILabel and through setText before hiding the
        // bubble.
        startLabel.gameObject.GetComponent<UILabel>().text = " ";
        startLabel.setText(" ");
        startInfo.SetActive(false);
    }
}
