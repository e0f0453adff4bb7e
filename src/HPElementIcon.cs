/*
 * Drives the element badge shown with an HP bar. Three sprite renderers (icon, background and
 * arrow) play sprite lists picked by element and relation, and the arrow also gets a tween motion.
 * Each renderer has a running cycle and may have one queued cycle. A cycle steps through its
 * sprites and then calls its loop callback, which starts the queued cycle or rebuilds one from the
 * stored element and relation. init and setElement update that stored state and then start or
 * queue cycles, so a change first shows when the current cycle ends.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HPElementIcon : MonoBehaviour
{
	//給stage用來設置屬性剋制icon用
	public SpriteRenderer iconRender;
	public SpriteRenderer backgeoundRender;
	public SpriteRenderer arrowRender;

	/// <summary>
	/// These two values are what the loop callbacks read when no cycle is queued, so changing them
	/// alone switches the animation from the next cycle on.
	/// </summary>
	private Element _iconElement;
	private enumElementRelation _iconElementRelation;

	/// <summary>
	/// The arrow's local position as captured by init. The arrow motions reset to it, and
	/// arrowBecomeNone moves back to it. init only captures it when the element is not none.
	/// </summary>
	Vector3 startP;

	//每次animate結束draw的時候的動畫副本
	CCActionInterval thisIconActionInterval;
	CCActionInterval nextIconActionInterval;
 
	CCActionInterval thisBGActionInterval;
	CCActionInterval nextBGActionInterval;

    CCActionInterval thisArrowActionInterval;
    CCActionInterval nextArrowActionInterval;

    /// <summary>
    /// The arrow's latest motion sequence. playElementAttributeAnimation runs the shrink-out only
    /// when this is set, that is, after a strong or weak motion has played at least once.
    /// </summary>
    CCActionInterval arrowMove;

    /// <summary>
    /// Each list is one animation cycle for a renderer, and sequenceAnime shows its sprites in
    /// order.
    /// </summary>
    public List<Sprite> elementSpriteIconList_FireStrong = new List<Sprite>();
	public List<Sprite> elementSpriteIconList_WaterStrong = new List<Sprite>();
	public List<Sprite> elementSpriteIconList_WoodStrong = new List<Sprite>();

	public List<Sprite> elementSpriteIconList_FireWeak = new List<Sprite>();
	public List<Sprite> elementSpriteIconList_WaterWeak = new List<Sprite>();
	public List<Sprite> elementSpriteIconList_WoodWeak = new List<Sprite>();

	public List<Sprite> elementSpriteIconList_FireNone = new List<Sprite>();
	public List<Sprite> elementSpriteIconList_WaterNone = new List<Sprite>();
	public List<Sprite> elementSpriteIconList_WoodNone = new List<Sprite>();

	public List<Sprite> elementSpriteBGList_FireStrong = new List<Sprite>();
	public List<Sprite> elementSpriteBGList_WaterStrong = new List<Sprite>();
	public List<Sprite> elementSpriteBGList_WoodStrong = new List<Sprite>();

	public List<Sprite> elementSpriteBGList_FireWeak = new List<Sprite>();
	public List<Sprite> elementSpriteBGList_WaterWeak = new List<Sprite>();
	public List<Sprite> elementSpriteBGList_WoodWeak = new List<Sprite>();

	public List<Sprite> elementSpriteBGList_FireNone = new List<Sprite>();
	public List<Sprite> elementSpriteBGList_WaterNone = new List<Sprite>();
	public List<Sprite> elementSpriteBGList_WoodNone = new List<Sprite>();

    public List<Sprite> elementSpriteArrowList_FireStrong = new List<Sprite>();
    public List<Sprite> elementSpriteArrowList_WaterStrong = new List<Sprite>();
    public List<Sprite> elementSpriteArrowList_WoodStrong = new List<Sprite>();

    public List<Sprite> elementSpriteArrowList_FireWeak = new List<Sprite>();
    public List<Sprite> elementSpriteArrowList_WaterWeak = new List<Sprite>();
    public List<Sprite> elementSpriteArrowList_WoodWeak = new List<Sprite>();

    public List<Sprite> elementSpriteArrowList_FireNone = new List<Sprite>();
    public List<Sprite> elementSpriteArrowList_WaterNone = new List<Sprite>();
    public List<Sprite> elementSpriteArrowList_WoodNone = new List<Sprite>();

    /// <summary>
    /// Setting this goes through setElement with the default relation None, so it also removes any
    /// strong or weak display.
    /// </summary>
    public Element iconElement
	{
		get {  return _iconElement;  }
		set{  setElement(value);  }
	}

	void Start()
	{

	}

	void Update()
	{
	}

	//設定Element，play對應的element animation
	public void init(Element element)
	{
		// Resets the relation to None and then plays without checking for running cycles. If
		// cycles are already running, it queues new ones rather than starting a second set. For
		// Element.none only the icon and background sprites are cleared.
		this._iconElement = element;
		this._iconElementRelation = enumElementRelation.None;
		if (element == Element.none)
		{
			iconRender.sprite = null;
			backgeoundRender.sprite = null;
			return;
		}
		playElementAttributeAnimation(_iconElement, _iconElementRelation);
        // Captured after the play. With relation None that play starts no arrow motion, so nothing
        // in this call has moved the arrow yet.
        startP = new Vector3(arrowRender.transform.localPosition.x, arrowRender.transform.localPosition.y, arrowRender.transform.localPosition.z);
    }

	//設定Element，play對應的element animation
	public void setElement(Element element,enumElementRelation elementRelation = enumElementRelation.None)
	{
		this._iconElement = element;
		if (element == Element.none)
		{
			// The sprites are cleared now, but a cycle still running sets them again until it
			// ends. At that point the loop callbacks see Element.none and drop the cycle.
			iconRender.sprite = null;
			backgeoundRender.sprite = null;
            arrowRender.sprite = null;
			return;
		}
        // StrongNone and WeakNone are folded into Strong and Weak. For example, StrongNone is
        // stored as Strong, so moving between the two restarts nothing.
        elementRelation = elementRelation == enumElementRelation.StrongNone ? enumElementRelation.Strong : elementRelation;
		elementRelation = elementRelation == enumElementRelation.WeakNone ? enumElementRelation.Weak : elementRelation;
        // Replays only when the relation changes or when no background cycle runs. Only the
        // background cycle is checked here. A new element with the same relation only updates
        // _iconElement, and the callbacks pick it up when their cycles end.
        if (elementRelation != _iconElementRelation || thisBGActionInterval == null)
        {
            this._iconElementRelation = elementRelation;
            playElementAttributeAnimation(element, elementRelation);
        }
	}

	public void hide()
	{
		base.gameObject.SetActive (false);
	}

  	//播放attribute的animation
	private void playElementAttributeAnimation(Element element, enumElementRelation elementRelation)
	{
		// Starts a cycle at once only when none is running. Otherwise it queues the cycle, so the
		// current one finishes all its frames first.
		if (thisBGActionInterval == null)
		{
			thisBGActionInterval =
			createAction(getElementBGAnimation(element, elementRelation).ToArray(),
				         backgeoundRender, nextBGActionLoop);
			CocosAction.RunAction(this.gameObject, thisBGActionInterval);
		} else {
			nextBGActionInterval =
			createAction(getElementBGAnimation(element, elementRelation).ToArray(),
				         backgeoundRender, nextBGActionLoop);
		}


		if (thisIconActionInterval == null)
		{
			thisIconActionInterval =
			createAction(getElementIconAnimation(element, elementRelation).ToArray(),
				         iconRender, nextIconActionLoop);
			CocosAction.RunAction(this.gameObject, thisIconActionInterval);
		} else {
			nextIconActionInterval =
			createAction(getElementIconAnimation(element, elementRelation).ToArray(),
				         iconRender, nextIconActionLoop);
		}

        //--------------------------------------------------------------------------------------------
        //如果是屬性無相剋
        if (elementRelation == enumElementRelation.None)
        {
            // A shown arrow shrinks out only if a strong or weak motion has run before.
            if (arrowMove != null)
            {
                arrowBecomeNone();
            }
            // Returns before queuing an arrow cycle. A running arrow loop rebuilds from the stored
            // relation, so its next cycle uses the None arrow lists.
            return;
        }

        // The motion starts right away, while the arrow frame cycle below may only be queued.
        if (elementRelation == enumElementRelation.Strong)
        {
            arrowStrongMove();
        } else
        {
            arrowWeekMove();
        }

        //---------------------------------------------------------------------------------------------
        if (thisArrowActionInterval == null)
        {
			thisArrowActionInterval =
			createAction(getElementArrowAnimation(element, elementRelation).ToArray(),
				         arrowRender, nextArrowActionLoop);
			CocosAction.RunAction(this.gameObject, thisArrowActionInterval);
		} else {
			nextArrowActionInterval =
			createAction(getElementArrowAnimation(element, elementRelation).ToArray(),
				         arrowRender, nextArrowActionLoop);
		}
    }

    /// <summary>
    /// Maps the relation to one of three list groups, and StrongNone and WeakNone share the Strong
    /// and Weak lists. Any other value returns null.
    /// </summary>
    private List<Sprite> getElementArrowAnimation(Element element, enumElementRelation elementRelation)
    {
        List<Sprite> spriteList = null; 
        switch (elementRelation)
        {
            case enumElementRelation.Strong:
            case enumElementRelation.StrongNone:
            spriteList = getElementArrowStrongAnimation(element);
            break;
            case enumElementRelation.Weak:
            case enumElementRelation.WeakNone:
            spriteList = getElementArrowWeakAnimation(element);
            break;
            case enumElementRelation.None:
            spriteList = getElementArrowNoneAnimation(element);
            break;
        }
        return spriteList;
    }

    /// <summary>
    /// Same relation mapping as getElementArrowAnimation, but for the background lists.
    /// </summary>
    private List<Sprite> getElementBGAnimation(Element element, enumElementRelation elementRelation)
    {
        List<Sprite> spriteList = null;
        switch (elementRelation)
        {
            case enumElementRelation.Strong:
            case enumElementRelation.StrongNone:
            spriteList = getElementBGStrongAnimation(element);
            break;
            case enumElementRelation.Weak:
            case enumElementRelation.WeakNone:
            spriteList = getElementBGWeakAnimation(element);
                break;
            case enumElementRelation.None:
            spriteList = getElementBGNoneAnimation(element);
                break;
        }
        return spriteList;
    }

    /// <summary>
    /// Same relation mapping again, for the icon lists.
    /// </summary>
    private List<Sprite> getElementIconAnimation(Element element, enumElementRelation elementRelation)
    {
        List<Sprite> spriteList = null;
        switch (elementRelation)
        {
            case enumElementRelation.Strong:
            case enumElementRelation.StrongNone:
            spriteList = getElementIconStrongAnimation(element);
                break;
            case enumElementRelation.Weak:
            case enumElementRelation.WeakNone:
            spriteList = getElementIconWeakAnimation(element);
                break;
            case enumElementRelation.None:
            spriteList = getElementIconNoneAnimation(element);
                break;
        }
        return spriteList;
    }

	/// <summary>
	/// Returns the inspector list for fire, water or wood, and null for any other element. Callers
	/// avoid the null case by returning early or stopping on Element.none.
	/// </summary>
	private List<Sprite> getElementIconStrongAnimation(Element element)
	{
		List<Sprite> spriteList = null;
		switch(element)
		{
		case Element.fire:
			spriteList = elementSpriteIconList_FireStrong;
			break;
		case Element.water: 
			spriteList =  elementSpriteIconList_WaterStrong;
			break;
		case Element.wood:
			spriteList =  elementSpriteIconList_WoodStrong;
			break;
		}
		return spriteList;
	}

    private List<Sprite> getElementArrowStrongAnimation(Element element)
    {
        List<Sprite> spriteList = null;
        switch (element)
        {
            case Element.fire:
            spriteList = elementSpriteArrowList_FireStrong;
            break;
            case Element.water:
            spriteList = elementSpriteArrowList_WaterStrong;
            break;
            case Element.wood:
            spriteList = elementSpriteArrowList_WoodStrong;
            break;
        }
        return spriteList;
    }

    private List<Sprite> getElementBGStrongAnimation(Element element)
	{
		List<Sprite> spriteList = null;
		switch(element)
		{
		case Element.fire:
			spriteList = elementSpriteBGList_FireStrong;
			break;
		case Element.water: 
			spriteList =  elementSpriteBGList_WaterStrong;
			break;
		case Element.wood:
			spriteList =  elementSpriteBGList_WoodStrong;
			break;
		}
		return spriteList;
	}

	private List<Sprite> getElementIconWeakAnimation(Element element)
	{
		List<Sprite> spriteList = null;
		switch(element)
		{
		case Element.fire:
			spriteList = elementSpriteIconList_FireWeak;
			break;
		case Element.water: 
			spriteList =  elementSpriteIconList_WaterWeak;
			break;
		case Element.wood:
			spriteList =  elementSpriteIconList_WoodWeak;
			break;
		}
		return spriteList;
	}

    private List<Sprite> getElementArrowWeakAnimation(Element element)
    {
        List<Sprite> spriteList = null;
        switch (element)
        {
            case Element.fire:
            spriteList = elementSpriteArrowList_FireWeak;
            break;
            case Element.water:
            spriteList = elementSpriteArrowList_WaterWeak;
            break;
            case Element.wood:
            spriteList = elementSpriteArrowList_WoodWeak;
            break;
        }
        return spriteList;
    }

    private List<Sprite> getElementBGWeakAnimation(Element element)
	{
		List<Sprite> spriteList = null;
		switch(element)
		{
		case Element.fire:
			spriteList = elementSpriteBGList_FireWeak;
			break;
		case Element.water: 
			spriteList =  elementSpriteBGList_WaterWeak;
			break;
		case Element.wood:
			spriteList =  elementSpriteBGList_WoodWeak;
			break;
		}
		return spriteList;
	}


    private List<Sprite> getElementArrowNoneAnimation(Element element)
    {
        List<Sprite> spriteList = null;
        switch (element)
        {
            case Element.fire:
            spriteList = elementSpriteArrowList_FireNone;
            break;
            case Element.water:
            spriteList = elementSpriteArrowList_WaterNone;
            break;
            case Element.wood:
            spriteList = elementSpriteArrowList_WoodNone;
            break;
        }
        return spriteList;
    }

    private List<Sprite> getElementIconNoneAnimation(Element element)
	{
		List<Sprite> spriteList = null;
		switch(element)
		{
		case Element.fire:
			spriteList = elementSpriteIconList_FireNone;
			break;
		case Element.water: 
			spriteList =  elementSpriteIconList_WaterNone;
			break;
		case Element.wood:
			spriteList =  elementSpriteIconList_WoodNone;
			break;
		}
		return spriteList;
	}

	private List<Sprite> getElementBGNoneAnimation(Element element)
	{
		List<Sprite> spriteList = null;
		switch(element)
		{
		case Element.fire:
			spriteList = elementSpriteBGList_FireNone;
			break;
		case Element.water: 
			spriteList =  elementSpriteBGList_WaterNone;
			break;
		case Element.wood:
			spriteList =  elementSpriteBGList_WoodNone;
			break;
		}
		return spriteList;
	}

  	/// <summary>
  	/// Builds one cycle: a tween lasting Length/gameFrame seconds that feeds its value to
  	/// sequenceAnime, followed by the loop callback. For example, 12 sprites with gameFrame 30 take
  	/// 12 × (1/30) = 0.4 s, which is one sprite per 1/30 s. The action is not run here; callers
  	/// either run it or queue it.
  	/// </summary>
  	private CCActionInterval createAction(Sprite[] animeSequence, SpriteRenderer renderer, CCCallFunc.CallbackWithoutParam func)
	{
		CCActionInterval action = null;
		action = CCSequence.Create(
			CCActionTween.Create(animeSequence.Length*(1f/PVPGameManager.gameFrame),
				                 sequenceAnime, new object[]{renderer, animeSequence}, default(long),
				                 (long)animeSequence.Length),
			CCCallFunc.Create(func));
		return action;
	}

	/// <summary>
	/// The tween value is truncated to a frame index, so 2.7 shows sprite 2. A value at or past
	/// Length clears the sprite, leaving the renderer blank until the next cycle sets it.
	/// </summary>
	private void sequenceAnime(double value,object arg)
	{
		object[] paramObject = (object[])arg;
		SpriteRenderer animeRender = (SpriteRenderer)paramObject[0];
		Sprite[] Sprites = (Sprite[])paramObject[1];
		int currentFrame = (int)value;
		if (currentFrame >= Sprites.Length) {
			animeRender.sprite = null;
			return;
		}
		animeRender.sprite = Sprites[currentFrame < Sprites.Length ? currentFrame : Sprites.Length - 1];
	}

    //上升的動作
    private void arrowStrongMove()
    {
        // Stopping first drops any earlier motion or endless bob on the arrow, so repeated calls
        // don't stack motions.
        CocosAction.StopAllActions(arrowRender.gameObject);
        arrowRender.transform.localPosition = startP;
        float radius = 0.02f;
        // Grows in from zero scale over 0.2 s and sinks by radius over 0.4 s. It then bobs
        // forever: up 2×radius in 0.1 s and down 2×radius in 0.3 s. With radius 0.02 it moves
        // between startP.y - 0.02 and startP.y + 0.02.
        arrowRender.transform.localScale = Vector3.zero;
        arrowMove = CCSequence.Create(
            CCEaseInOut.Create(
                CCScaleTo.Create(arrowRender.gameObject, 0.2f,
                    new Vector3(1f, 1f, 0)), 1),
            CCEaseInOut.Create(
                CCMoveBy.Create(arrowRender.gameObject, 0.4f,
                new Vector3(0f, -radius, 0f), CCCoordinate.Local), 2),
            CCCallFunc.Create(() => {
                //在往下動
                CocosAction.RunAction(arrowRender.gameObject,
                    CCRepeatForever.Create(
                        CCSequence.Create(
                            CCEaseInOut.Create(
                                CCMoveBy.Create(
                                    arrowRender.gameObject, 0.1f, new Vector3(0f, radius * 2, 0f),
                                    CCCoordinate.Local), 2),
                            CCEaseInOut.Create(
                                CCMoveBy.Create(
                                    arrowRender.gameObject, 0.3f, new Vector3(0f, -radius * 2, 0f),
                                    CCCoordinate.Local), 2))
                    ));
            }));
        CocosAction.RunAction(arrowRender.gameObject, arrowMove);
    }

    //上升的動作
    private void arrowWeekMove()
    {
        CocosAction.StopAllActions(arrowRender.gameObject);
        arrowRender.transform.localPosition = startP;
        // Same shape as arrowStrongMove, but with radius 0.03 and a slower 0.4 s fall, so it bobs
        // between startP.y - 0.03 and startP.y + 0.03.
        float radius = 0.03f;
        arrowRender.transform.localScale = startP;
        arrowMove = CCSequence.Create(
            CCEaseInOut.Create(
                CCScaleTo.Create(arrowRender.gameObject, 0.2f,
                    new Vector3(1f, 1f, 0)), 1),
            CCEaseInOut.Create(
                CCMoveBy.Create(arrowRender.gameObject, 0.4f,
                new Vector3(0f, -radius, 0f), CCCoordinate.Local), 2),
            CCCallFunc.Create(() => {
                CocosAction.RunAction(arrowRender.gameObject,
                    CCRepeatForever.Create(
                        CCSequence.Create(
                            CCEaseInOut.Create(
                                CCMoveBy.Create(
                                    arrowRender.gameObject, 0.1f, new Vector3(0f, radius * 2, 0f),
                                    CCCoordinate.Local), 2),
                            CCEaseInOut.Create(
                                CCMoveBy.Create(
                                    arrowRender.gameObject, 0.4f, new Vector3(0f, -radius * 2, 0f),
                                    CCCoordinate.Local), 3))
                    ));
            }));
        CocosAction.RunAction(arrowRender.gameObject, arrowMove);
    }

    //消失的动画
    private void arrowBecomeNone()
    {
        // When no arrow sprite is shown, there is nothing to shrink, and the current motion keeps
        // running.
        if (arrowRender.sprite == null)
            return;
        CocosAction.StopAllActions(arrowRender.gameObject);
        // Scaling to zero and moving back to startP run together over 0.2 s, and then arrowNone
        // blanks the sprite. The next strong or weak motion scales it back in.
        arrowMove = CCSequence.Create(
            CCSpawn.Create(
                CCEaseInOut.Create(
                    CCScaleTo.Create(arrowRender.gameObject, 0.2f,
                        new Vector3(0, 0, 0)), 1),
                CCEaseInOut.Create(
                    CCMoveTo.Create(arrowRender.gameObject, 0.2f, startP, CCCoordinate.Local), 1)),
            CCCallFunc.Create(arrowNone));
        CocosAction.RunAction(arrowRender.gameObject, arrowMove);
    }

    private void arrowNone()
    {
        arrowRender.sprite = null;
    }

    private void nextBGActionLoop()
	{
		// The queued action runs once and is cleared. Without one, the current element and
		// relation are rebuilt, so the animation loops until the element is cleared.
		if (_iconElement == Element.none)
		{
			thisBGActionInterval = null;
			nextBGActionInterval = null;
			return;
		}
		if (nextBGActionInterval != null)
		{
			thisBGActionInterval = nextBGActionInterval;
			CocosAction.RunAction(this.gameObject, thisBGActionInterval);
			nextBGActionInterval = null;
		} else {
			thisBGActionInterval = createAction(getElementBGAnimation(this._iconElement, this._iconElementRelation).ToArray(), backgeoundRender, nextBGActionLoop);
			CocosAction.RunAction(this.gameObject, thisBGActionInterval);
		}
	}

	/// <summary>
	/// Same queue-or-rebuild step as nextBGActionLoop, for the icon renderer.
	/// </summary>
	private void nextIconActionLoop()
	{
		if (_iconElement == Element.none)
		{
			thisIconActionInterval = null;
			nextIconActionInterval = null;
			return;
		}
		if (nextIconActionInterval != null)
		{
			thisIconActionInterval = nextIconActionInterval;
			CocosAction.RunAction(this.gameObject, thisIconActionInterval);
			nextIconActionInterval = null;
		} else {
			thisIconActionInterval = createAction(getElementIconAnimation(this._iconElement, this._iconElementRelation).ToArray(), iconRender, nextIconActionLoop);
			CocosAction.RunAction(this.gameObject, thisIconActionInterval);
		}
	}

    /// <summary>
    /// Same step for the arrow. A rebuild uses the stored relation, so after a switch to None it
    /// plays the None arrow lists.
    /// </summary>
    private void nextArrowActionLoop()
    {
        if (_iconElement == Element.none)
        {
            thisArrowActionInterval = null;
            nextArrowActionInterval = null;
            return;
        }
        if (nextArrowActionInterval != null)
        {
            thisArrowActionInterval = nextArrowActionInterval;
            CocosAction.RunAction(this.gameObject, thisArrowActionInterval);
            nextArrowActionInterval = null;
        }
        else
        {
            thisArrowActionInterval = createAction(getElementArrowAnimation(this._iconElement, this._iconElementRelation).ToArray(), arrowRender, nextArrowActionLoop);
            CocosAction.RunAction(this.gameObject, thisArrowActionInterval);
        }
    }
}
