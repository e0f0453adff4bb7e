/*
 * Drives one skill or soldier button: holding it fires the skill repeatedly, and its sprites show
 * whether it can be used. OnMouseDown starts a hold that Update turns into a skillItemUse call
 * every pressTimeToUse seconds until OnMouseUp, while setEvent adds a touch-start trigger that
 * fires once. setButtonUseful swaps between the normal and unusable sprite sets, and when
 * disabling it cancels the hold and the element animation. The element animation loops
 * elementSpriteList on a separate renderer through a Cocos tween.
 */
using UnityEngine;
using System.Collections.Generic;

// 技能按鈕的組件
public class PVPSkillButton : MonoBehaviour
{
    // 技能按鈕依次為正常的圖案、按下的圖案、不可使用的圖案
    public Sprite	normalSprite;
    public Sprite	downSprite;
    public Sprite 	unuseSprite;

    /// <summary>
    /// Set by OnMouseDown and cleared by OnMouseUp or by disabling the button; Update polls it each
    /// frame.
    /// </summary>
    protected bool   press;
    protected float  pressTimer;
    protected SFXPlayer sfxplayer;
    protected bool  buttonUse = true;
    protected float pressTimeToUse = 0.2f;

    public SpriteRenderer elementAnimationSpriteRenderer;
    public List<Sprite> elementSpriteList = new List<Sprite>();

    /// <summary>
    /// Non-null only while the element animation runs, so it doubles as the running flag for play
    /// and stop.
    /// </summary>
    private CCActionInterval elementStrongActionAnimation;

    void Start()
    {
        sfxplayer = gameObject.GetComponent<SFXPlayer>();
        setElementStrongAnimation(false);
    }

    void Update()
    {
        if (press) {
            pressTimer += Time.deltaTime;
            // The timer restarts at 0 after each use, so a held button fires about every 0.2s; any
            // overshoot past the threshold in that frame is dropped.
            if (pressTimer >= pressTimeToUse) {
                skillItemUse();
                pressTimer = 0;
            }

        } else
        {
            pressTimer = 0;
        }
    }

    /// <summary>
    /// 全局裝置直接點擊技能
    /// </summary>
    public void setEvent()
    {
        UIEventListener eventListener = gameObject.GetComponent<UIEventListener>();
        eventListener.OnTouchStartDelegateList 		+= skillItemUse;
    }

    private void skillItemUse(GameObject obj = null)
    {
        // Both entry paths, touch start and held press, pass through this check, so an unusable
        // button neither calls the manager nor plays the sound and bounce.
        if (buttonUse)
        {
            PVPGameManager.getRuntime().skillItemUse(gameObject);
            if (sfxplayer != null)
            {
                sfxplayer.playSFX(0);
            }
            gameObject.AddComponent<BouncyEffect>().begin(0.2f, 0.6f, 0.5f, 0.4f, -0.1f);
        }
    }

    /// <summary>
    /// 設定技能按鈕圖案
    /// </summary>
    /// <param name="_normalSprite">正常圖案</param>
    /// <param name="_downSprite">按下的圖案</param>
    /// <param name="_unuseSprite">無法使用的圖案</param>
    public virtual void setSprite(Sprite _normalSprite, Sprite _downSprite, Sprite _unuseSprite)
    {
        normalSprite = _normalSprite;
        downSprite = _downSprite;
        unuseSprite = _unuseSprite;

        SpriteRenderer _normalSpriteRenderer = GetComponent<SpriteRenderer>();
        UIButton       _button = GetComponent<UIButton>();
        _normalSpriteRenderer.sprite = normalSprite;
        _button.normal          = normalSprite;
        _button.pressed         = downSprite;
        _button.disabled        = normalSprite;
    }

    public virtual void setButtonUseful(bool useful)
    {
        // 狀態未改變就跳出
        if (buttonUse == useful) {
            return;
        }
        buttonUse = useful;
        SpriteRenderer _normalSpriteRenderer    = GetComponent<SpriteRenderer>();
        UIButton       _button                  = GetComponent<UIButton>();

        if (buttonUse){
            _normalSpriteRenderer.sprite        = normalSprite;
            _button.normal                      = normalSprite;
            _button.pressed                     = downSprite;
            _button.disabled                    = normalSprite;
        } else {
            _normalSpriteRenderer.sprite        = unuseSprite;
            _button.normal                      = unuseSprite;
            _button.pressed                     = unuseSprite;
            _button.disabled                    = unuseSprite;
            // Clearing press when disabled mid-hold stops Update from firing the skill again.
            this.press = false;
            stopElementStrongAnimation();
        }
    }

    private void OnMouseDown()
    {
        Debug.Log("OnMouseDown");
        if (!buttonUse) {return;}
        gameObject.AddComponent<BouncyEffect>().begin(0.2f, 0.6f, 0.5f, 0.4f, -0.1f);
        this.press = true;
    }

    private void OnMouseUp()
    {
        this.press = false;
    }

    public void setElementStrongAnimation(bool isStrong)
    {
        // An unusable button always blanks the overlay sprite, whatever isStrong asks for.
        if (!buttonUse) {
            elementAnimationSpriteRenderer.sprite = null;
            stopElementStrongAnimation();
            return;
        }

        if (isStrong)
        {
            playElementStrongAnimation();
        }else{
            stopElementStrongAnimation();
        }
    }

    public void playElementStrongAnimation()
    {
        if (elementAnimationSpriteRenderer == null) {return;}

        // A new action is created and run only when none is running, so repeated calls keep the
        // current loop instead of restarting it.
        if (elementStrongActionAnimation == null)
        {
            elementStrongActionAnimation         = createAction(elementSpriteList.ToArray(), elementAnimationSpriteRenderer);
            CocosAction.RunAction(elementAnimationSpriteRenderer.gameObject, elementStrongActionAnimation);   
        }
    }

    public void stopElementStrongAnimation()
    {
        if (elementStrongActionAnimation == null || elementAnimationSpriteRenderer == null) {return;}

        CocosAction.StopAllActions(elementAnimationSpriteRenderer.gameObject);
        // Nulling the field lets the next play call build a fresh action; blanking the sprite
        // keeps no frame frozen on screen.
        elementAnimationSpriteRenderer.sprite = null;
        elementStrongActionAnimation = null;
    }

    private CCActionInterval createAction(Sprite[] animeSequence, SpriteRenderer renderer)
    {
        CCActionInterval ccAction                                       = null;
        // Tweens a value from 0 to the sprite count forever, taking one frame per sprite at
        // PVPGameManager.gameFrame frames per second; for example, 6 sprites at 30 frames make a
        // 0.2s loop.
        ccAction                                                        = CCRepeatForever.Create(CCActionTween.Create(
            animeSequence.Length * (1.0f / PVPGameManager.gameFrame),
            sequenceAnime,
            new object[] { renderer, animeSequence},
            0, animeSequence.Length));

        return ccAction;
    }
     
    private void sequenceAnime(double value, object arg)
    {
        object[] objList            = (object[])arg;
        SpriteRenderer sr           = (SpriteRenderer)objList[0];
        Sprite[] spriteArray        = (Sprite[])objList[1];
        // The tween value is truncated to a frame index; when it reaches the sprite count at the
        // end of a cycle, the renderer is blanked for that step.
        int index = (int)value;
        if (index >= spriteArray.Length){
            sr.sprite = null;
            return;
        }
        index = (index < spriteArray.Length) ? index : spriteArray.Length - 1;
        sr.sprite = spriteArray[index];       
    }
}
