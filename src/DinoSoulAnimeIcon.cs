/*
 * Drives one floating soul icon: a dino sprite, a soul-fire sprite and two casting-fire sprites,
 * whose frame animations and alpha fades run as CocosAction sequences. setAnimeSystem must be
 * called before startRevolving, fadeOut or playCastingAnime, because those methods ask the system
 * for frame sequences and play actions. setSuits chooses between its personal and suits animation
 * sets. startRevolving plays a start animation that hands over to a loop while bobbing
 * selfRevolvingObj. playCastingAnime and onPlayEnd share the personalPlay and suitsPlay flags, so
 * a personal cast outranks a suits cast and the suits casting resumes when the personal one ends.
 */
using UnityEngine;

public class DinoSoulAnimeIcon : MonoBehaviour 
{
    private const int PLAY_IDLE = 0;
    private const int PLAY_CASTING = 1;

    /// <summary>
    /// Moved up and down by startRevolving and revolvingFloat; its running actions are cancelled
    /// each time startRevolving begins.
    /// </summary>
    public GameObject selfRevolvingObj;
    public SpriteRenderer dinoIcon;
    public SpriteRenderer soulFire;
    public SpriteRenderer castingFire;
    public SpriteRenderer castingFlashFire;
    /// <summary>
    /// Ordered transforms that compressChildrenZ lays out along z, 0.01 apart.
    /// </summary>
    public Transform[] sortSequence;

    [HideInInspector]
    public Vector3 originPosition;
    public DinoData dinoData;

    DinoSoulAnimeSystem animeSystem;
    bool isSuits;
    /// <summary>
    /// Set to 1 while a personal cast is shown and 0 otherwise; while it is 1 it wins over
    /// suitsPlay when the casting animation is chosen.
    /// </summary>
    int personalPlay;
    int suitsPlay;

    public class DinoData
    {
        public Sprite icon;
        public BtBuff buff;
    }

    public void setAnimeSystem(DinoSoulAnimeSystem animeSystem)
    {
        this.animeSystem = animeSystem;
    }

    public void setSuits(bool isSuits)
    {
        this.isSuits = isSuits;
    }

    /// <summary>
    /// Only world z changes. With this object at z 5, entries 0, 1 and 2 get z 5, 4.99 and 4.98, so
    /// list order becomes a strict depth order.
    /// </summary>
    public void compressChildrenZ()
    {
        float len = 0;
        for (int i = 0; i < sortSequence.Length; ++i)
        {
            Vector3 pos = sortSequence[i].transform.position;
            pos.z = transform.position.z - len;
            sortSequence[i].transform.position = pos;
            len += 0.01f;
        }
    }

    /// <summary>
    /// All four alphas are zeroed first, so the parallel 0.2-second tweens always start from
    /// invisible, whatever state came before.
    /// </summary>
    public void fadeIn()
    {
        setSpriteRendererAlpha(dinoIcon, 0);
        setSpriteRendererAlpha(soulFire, 0);
        setSpriteRendererAlpha(castingFire, 0);
        setSpriteRendererAlpha(castingFlashFire, 0);

        CocosAction.RunAction(gameObject, CCSpawn.Create(
            CCActionTween.Create(0.2f, fadeSprite, dinoIcon, 0, 1),
            CCActionTween.Create(0.2f, fadeSprite, soulFire, 0, 1),
            CCActionTween.Create(0.2f, fadeSprite, castingFire, 0, 1),
            CCActionTween.Create(0.2f, fadeSprite, castingFlashFire, 0, 1)
        ));
    }

    public void fadeOut(CCCallFunc callback)
    {
		// This end animation is played on soulFire in the last step of the sequence below.
		int prepareIdx = isSuits == true ? DinoSoulAnimeSystem.ANIME_SUITS_END : DinoSoulAnimeSystem.ANIME_PERSONAL_END;

		// Order matters: fade both casting fires out and the soul fire to full, stop and hide the
		// casting objects, stop soulFire's loop so the end animation does not compete with it,
		// then fade the icon, deactivate this object and invoke callback. Tween start values are
		// read from the current alphas when this line runs.
		CocosAction.RunAction( gameObject, CCSequence.Create( 
		                           CCSpawn.Create(
			                           CCActionTween.Create( 0.2f, fadeSprite, castingFire, castingFire.color.a, 0 ),
			                           CCActionTween.Create( 0.2f, fadeSprite, castingFlashFire, castingFlashFire.color.a, 0),
			                           CCActionTween.Create( 0.2f, fadeSprite, soulFire, soulFire.color.a, 1)
									   ),
                               CCSpawn.Create(
		                               CCCallFunc.Create(stopAllActions, castingFire.gameObject),
			                           CCSetActive.Create(castingFire.gameObject, false),
			                           CCSetActive.Create(castingFlashFire.gameObject, false)
									   ),
		                           CCCallFunc.Create(stopAllActions, soulFire.gameObject),

		                           CCSpawn.Create( animeSystem.createPlayAction( prepareIdx, soulFire ),
									               CCActionTween.Create( 0.2f, fadeSprite, dinoIcon, dinoIcon.color.a, 0 ) ), 
		                           CCSetActive.Create( gameObject, false ), callback ) );
    }

    public void startRevolving()
    {
        // 기존 명령 모두 취소한다.
        CocosAction.StopAllActions(selfRevolvingObj);

        // Both casting fires start hidden; only playCastingAnime turns them on.
        gameObject.SetActive(true);
        dinoIcon.gameObject.SetActive(true);
        soulFire.gameObject.SetActive(true);
        castingFire.gameObject.SetActive(false);
        castingFlashFire.gameObject.SetActive(false);

        int idx = isSuits == true ? DinoSoulAnimeSystem.ANIME_SUITS_START : DinoSoulAnimeSystem.ANIME_PERSONAL_START;
        // Shows the first start frame immediately, before the play action runs.
        soulFire.sprite = animeSystem.getAnimeSequence( idx )[0];

        // The start animation plays once, then nextLoop replaces it with the repeating loop.
        CocosAction.RunAction(soulFire.gameObject, CCSequence.Create(
            animeSystem.createPlayAction(idx, soulFire),
            CCCallFunc.Create(nextLoop)
        ));

        // 여4개의 혼이 간격을 가지고 있는 효과를 주기위해서, 최대 범위 0.1을 흔들어줍니다. 나머지 시간동안 상대적인 시간을 비교하여 실행한다.
        const float RANGE = 0.1f;
        // The float starts at a random offset in [-0.1, 0.1], then climbs to +0.1 at 0.1 units per
        // second. For example, start -0.05 gives rest 0.15, and rest / duration gives 1.5 seconds.
        // From there revolvingFloat continues at the same speed.
        float start = UnityEngine.Random.Range(-RANGE, RANGE);
        float rest = RANGE - start;
        float duration = RANGE / 1f;

        selfRevolvingObj.transform.position = transform.position + new Vector3(0, start, 0);

        CocosAction.RunAction(selfRevolvingObj, CCSequence.Create(
            CCEaseInOut.Create(CCMoveBy.Create(selfRevolvingObj, rest / duration,
                new Vector3(0, rest, 0), CCCoordinate.World), 2),
            CCCallFunc.Create(revolvingFloat)
        ));
    }

    // 목걸이 캐스팅두 3번째 레이어 공격대기 반복 시작.
    void nextLoop()
    {
        int idx = isSuits == true ? DinoSoulAnimeSystem.ANIME_SUITS_LOOP : DinoSoulAnimeSystem.ANIME_PERSONAL_LOOP;

        // The loop runs until fadeOut or clear stops soulFire's actions.
        CocosAction.RunAction(soulFire.gameObject, CCRepeatForever.Create(
            animeSystem.createPlayAction(idx, soulFire)));
    }

    // 혼불이 위아래로 떠다니는 효과
    void revolvingFloat()
    {
        const float RANGE = 0.1f;

        // Starting from +0.1, the object moves down 0.2 to -0.1 and back up in 2 seconds each way,
        // eased, forever.
        CocosAction.RunAction(selfRevolvingObj, CCRepeatForever.Create(CCSequence.Create(
            CCEaseInOut.Create(CCMoveBy.Create(selfRevolvingObj, 2, new Vector3(0, -RANGE * 2, 0), CCCoordinate.World), 2),
            CCEaseInOut.Create(CCMoveBy.Create(selfRevolvingObj, 2, new Vector3(0, RANGE * 2, 0), CCCoordinate.World), 2)
        )));
    }

	// 만약 현재 수트 버프가 있다면 isSuitsBuff를 매개로 넘겨줘야 합니다.
	public void playCastingAnime( enumCastType castType, bool isSuitsBuff )
	{
		// Moment and DurationStart show the casting, DurationEnd ends it, and any other cast type
		// does nothing.
		switch ( castType )
		{
		case enumCastType.Moment:
		case enumCastType.DurationStart:
		{
			// A suits cast that arrives while a personal cast is showing only records suitsPlay,
			// and the personal visuals stay.
			if( isSuitsBuff == true )
			{
				suitsPlay = 1;
				if( personalPlay == 1 )
					return;
			}
			else
			{
				personalPlay = 1;
			}

			// Example: a suits cast alone leaves personalPlay at 0, so the suits casting animation
			// is chosen.
			int animeIdx = personalPlay == 1 ? DinoSoulAnimeSystem.ANIME_PERSONAL_CASTING : DinoSoulAnimeSystem.ANIME_SUITS_CASTING;
			
			castingFire.gameObject.SetActive(true);
			setSpriteRendererAlpha(castingFire, 1);
			castingFire.sprite = animeSystem.getAnimeSequence( animeIdx )[0];

			// Stops any earlier casting loop so that two frame loops never drive the same sprite.
			CocosAction.StopAllActions( castingFire.gameObject );
			CocosAction.RunAction( castingFire.gameObject, CCRepeatForever.Create( animeSystem.createPlayAction( animeIdx, castingFire ) ) );
			
			castingFlashFire.gameObject.SetActive(true);
			setSpriteRendererAlpha(castingFlashFire, 1);
			castingFlashFire.sprite = animeSystem.getAnimeSequence(DinoSoulAnimeSystem.ANIME_CASTING_START)[0];
			
			// The flash plays its start animation once and hides itself, while the soul fire fades
			// from 1 to 0 in parallel.
			CCActionInterval cast_anim = 
						CCSequence.Create(animeSystem.createPlayAction(DinoSoulAnimeSystem.ANIME_CASTING_START, castingFlashFire),
			                                   CCSetActive.Create(castingFlashFire.gameObject, false));

			cast_anim = CCSpawn.Create( cast_anim, CCActionTween.Create(0.2f, fadeSprite, soulFire, 1, 0) );

			// Only a Moment cast ends itself by calling onPlayEnd by name; duration casts wait for
			// DurationEnd.
			if (castType == enumCastType.Moment)
			{
			    cast_anim = CCSequence.Create(cast_anim,
				                              CCCallFunc.Create(gameObject, "onPlayEnd", isSuitsBuff));
			}

			CocosAction.RunAction( gameObject, cast_anim );
		}
		break;

		case enumCastType.DurationEnd:
		{
			onPlayEnd( isSuitsBuff );
		}
		break;
		}
	}

	// 첫번째 다른 플래그가 버프 시간이 다되어서 넘어오면, 전용선계, 또는 전체 일변도 버프를 같은 그룹에 가지고 있는지
	// 다시 계산한다. 같은 그룹이 있다면, 캐스팅중 상태를 유지한다.
	void onPlayEnd( bool isSuitsBuff )
	{
		// When a personal cast ends while a suits buff is still set, castingFire switches to the
		// suits casting loop; otherwise the casting fades out.
		if( personalPlay == 1 && isSuitsBuff == false )
		{
			personalPlay = 0;

			// 전체 선계 버프가 밑에 깔려 있기때문에 선계 버프가 끝나고 해당 캐스팅으로 변경해야 합니다.
			if( suitsPlay == 1 )
			{
				castingFire.sprite = animeSystem.getAnimeSequence(DinoSoulAnimeSystem.ANIME_SUITS_CASTING)[0];
				CocosAction.StopAllActions( castingFire.gameObject );
				CocosAction.RunAction( castingFire.gameObject, CCRepeatForever.Create(animeSystem.createPlayAction( DinoSoulAnimeSystem.ANIME_SUITS_CASTING, castingFire ) ) );
			}
			else
			{
				CocosAction.RunAction( castingFire.gameObject, createEndAction() );
			}
		}
		else if( suitsPlay == 1)
		{
			suitsPlay = 0;

			// When a suits cast ends while a personal cast is still showing, the visuals stay as
			// they are.
			if( personalPlay != 1 )
			{
				CocosAction.RunAction( castingFire.gameObject, createEndAction() );
			}
		}
	}

	/// <summary>
	/// The soul fire fades in over 0.2 s, then castingFire fades out over 1 s and is hidden.
	/// Stopping its actions comes last, so no earlier step of this sequence, which runs on that
	/// same object, is cut off.
	/// </summary>
	CCActionInterval createEndAction()
	{
		return CCSequence.Create(CCActionTween.Create( 0.2f, fadeSprite, soulFire, 0, 1 ),
		                         CCSequence.Create(CCActionTween.Create( 1, fadeSprite, castingFire, 1, 0 ),
		                                           CCSetActive.Create(castingFire.gameObject, false),
		                                           CCCallFunc.Create( stopAllActions, castingFire.gameObject)));
	}

    /// <summary>
    /// Adapter for CCCallFunc's object argument, which must be a GameObject.
    /// </summary>
    void stopAllActions(object arg)
    {
        CocosAction.StopAllActions((GameObject)arg);
    }

    public void clear()
    {
        // After clear, reset must not be called until dinoData is assigned again, because reset
        // reads dinoData.icon.
        dinoData = null;
        dinoIcon.sprite = null;
		personalPlay = 0;
		suitsPlay = 0;

        CocosAction.StopAllActions(gameObject);
        CocosAction.StopAllActions(selfRevolvingObj);
        CocosAction.StopAllActions(dinoIcon.gameObject);
        CocosAction.StopAllActions(soulFire.gameObject);
        CocosAction.StopAllActions(castingFire.gameObject);
        CocosAction.StopAllActions(castingFlashFire.gameObject);
    }

    public void reset()
    {
        dinoIcon.sprite = dinoData.icon;
    }

    void setSpriteRendererAlpha(SpriteRenderer renderer, float alpha)
    {
        // Color is a struct, so it is copied, changed and written back.
        Color color = renderer.color;
        color.a = alpha;
        renderer.color = color;
    }

    /// <summary>
    /// Tween callback: value is the current tween value and arg is the SpriteRenderer given to
    /// CCActionTween.Create.
    /// </summary>
    void fadeSprite(double value, object arg)
    {
        SpriteRenderer renderer = (SpriteRenderer)arg;
        Color color = renderer.color;
        color.a = (float)value;
        renderer.color = color;
    }
}
