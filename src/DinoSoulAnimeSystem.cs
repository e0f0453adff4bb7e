/*
 * Shows a ring of dinosaur-soul icons that trails a parent transform, and plays sprite-sequence
 * effects on them. A factory instantiates the prefab, init builds the icon pool, and setDinoInfo
 * fills the pool and preloads the sprite atlases that the mode needs. startPlay then lays the
 * icons out and marks the system playing, and buffCasting reacts only while it is playing. Frame
 * arrays are built lazily per atlas group from frame-name tables, exposed through getAnimeSequence
 * and createPlayAction, and drive the group effect renderer. Each LateUpdate eases the system
 * toward the parent, keeps icons upright at their orbit points and restacks their depth, while
 * stopPlay fades or clears icons back into the pool.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class DinoSoulAnimeSystem : MonoBehaviour
{
    public DinoSoulAnimeIcon dinoIconPrefab;
    /// <summary>
    /// Duration of one sprite frame. A sequence plays for its frame count times this value, so the
    /// 15-frame personal start takes 15 × 1/40 = 0.375 s.
    /// </summary>
    public float secondsPerFrame = 1f / 40f;
    /// <summary>
    /// Renderer for the group effect that plays only in suits mode around suits buff casts; it is
    /// hidden whenever no such effect runs.
    /// </summary>
    public SpriteRenderer suitsSfxRenderer;

    #region Const

    /// <summary>
    /// Sequence ids accepted by getAnimeSequence and createPlayAction, from 0 to 11. Each belongs
    /// to one atlas group, and that group decides what loadResource loads; PERSONAL_CASTING and
    /// CASTING_START belong to the common group.
    /// </summary>
    public const int ANIME_PERSONAL_START = 0;
    public const int ANIME_PERSONAL_LOOP = 1;
    public const int ANIME_PERSONAL_END = 2;
    public const int ANIME_PERSONAL_CASTING = 3;
    public const int ANIME_SUITS_START = 4;
    public const int ANIME_SUITS_LOOP = 5;
    public const int ANIME_SUITS_END = 6;
    public const int ANIME_SUITS_CASTING = 7;
    public const int ANIME_SUITS_SFX_START = 8;
    public const int ANIME_SUITS_SFX_LOOP = 9;
    public const int ANIME_SUITS_SFX_END = 10;
    public const int ANIME_CASTING_START = 11;

    private const string PATH_PREFAB = "PVP/Effect/DinoSoulAnimeSystem";
    private const string PATH_ATLAS_PERSONAL = "PVP/DinoSoul/Personal";
    private const string PATH_ATLAS_SUITS = "PVP/DinoSoul/Suits";
    private const string PATH_ATLAS_COMMON = "PVP/DinoSoul/Common";
    /// <summary>
    /// Atlas group keys for loadResource. Personal and suits are alternatives chosen by isSuits,
    /// and refreshResource always loads common.
    /// </summary>
    private const int RES_PERSONAL = 0;
    private const int RES_SUITS = 1;
    private const int RES_COMMON = 2;

    /// <summary>
    /// Frame-name prefixes. A sprite name is a prefix plus a three-digit entry from the matching
    /// index table, for example soul_start_blue_ plus 000.
    /// </summary>
    private const string PERSONAL_START = "soul_start_blue_";
    private const string PERSONAL_LOOP = "soul_loop_blue_";
    private const string PERSONAL_END = "soul_end_blue_";
    private const string SUITS_START = "soul_start_green_";
    private const string SUITS_LOOP = "soul_loop_green_";
    private const string SUITS_END = "soul_end_green_";
    private const string SUITS_CASTING = "soul_activate_loop_green_";
    private const string SUITS_SFX_START = "group_effect_start_";
    private const string SUITS_SFX_LOOP = "group_effect_loop_";
    private const string SUITS_SFX_END = "group_effect_end_";
    private const string PERSONAL_CASTING = "soul_activate_loop_blue_";
    private const string CASTING_START = "soul_activate_wave_";

    /// <summary>
    /// Each table lists the suffixes of one sequence's frames in play order, so its length is the
    /// frame count. The loop tables name each even frame twice, so odd frames are not shown and
    /// each shown frame lasts two frame durations.
    /// </summary>
    private static readonly string[] PERSONAL_START_INDEX = { "000", "001", "002", "003", "004", "005", "006", "007", "008", "009", "010", "011", "012", "013", "014" };
    private static readonly string[] PERSONAL_LOOP_INDEX = { "000", "000", "002", "002", "004", "004", "006", "006", "008", "008", "010", "010", "012", "012", "014", "014" };
    private static readonly string[] PERSONAL_END_INDEX = { "000", "001", "002", "003", "004", "005", "006", "007", "008", "009", "010", "010", "012" };
    private static readonly string[] SUITS_START_INDEX = { "000", "001", "002", "003", "004", "005", "006", "007", "008", "009", "010", "011", "012", "013", "014" };
    private static readonly string[] SUITS_LOOP_INDEX = { "000", "000", "002", "002", "004", "004", "006", "006", "008", "008", "010", "010", "012", "012", "014", "014" };
    private static readonly string[] SUITS_END_INDEX = { "000", "001", "002", "003", "004", "005", "006", "007", "008", "009", "010", "010", "012" };
    private static readonly string[] SUITS_CASTING_INDEX = { "000", "001", "002", "003", "004", "005", "006", "007", "008", "009", "010", "011", "012", "013", "014", "015" };
    private static readonly string[] SUITS_SFX_START_INDEX = { "000", "001", "002", "003", "004", "005", "006", "007", "008", "009", "010", "011", "012", "013", "014", "015", "016", "017", "018", "019", "020", "021", "022",
     "023", "024", "025", "026", "027", "028", "029" };
    private static readonly string[] SUITS_SFX_LOOP_INDEX = { "000", "001", "002", "003", "004", "005", "006", "007", "008", "009", "010", "011" };
    private static readonly string[] SUITS_SFX_END_INDEX = { "000", "001", "002", "003", "004", "005", "006", "007", "008", "009", "010", "011", "012", "013", "014", "015", "016", "017", "018", "019", "020", "021", "022",
     "023", "023", "025" };
    private static readonly string[] PERSONAL_CASTING_INDEX = { "000", "001", "002", "003", "004", "005", "006", "007", "008", "009", "010", "011", "012", "013", "014", "015" };
    private static readonly string[] CASTING_START_INDEX = { "000", "001", "002", "003", "004", "005", "006", "007", "008", "009", "010", "010", "012", "009", "014", "009", "016", "009", "010", "009", "020", "009", "022" };

    /// <summary>
    /// Lifecycle: STOP allows startPlay and PLAYING allows buffCasting. STOPING lasts from a
    /// non-immediate stopPlay until the last icon's fade calls clearIcons.
    /// </summary>
    private const int STATE_STOP = 0;
    private const int STATE_PLAYING = 1;
    private const int STATE_STOPING = 2;

    private const float ACCEL_RATE = 4f;

    #endregion

    #region Parameter

    /// <summary>
    /// Cached frame arrays, built once per atlas group by loadResource and then shared by every
    /// caller.
    /// </summary>
    private Sprite[] personalStartSequence;
    private Sprite[] personalLoopSequence;
    private Sprite[] personalEndSequence;
    private Sprite[] suitsStartSequence;
    private Sprite[] suitsLoopSequence;
    private Sprite[] suitsEndSequence;
    private Sprite[] suitsCastingSequence;
    private Sprite[] suitsSfxStartSequence;
    private Sprite[] suitsSfxLoopSequence;
    private Sprite[] suitsSfxEndSequence;
    private Sprite[] personalCastingSequence;
    private Sprite[] castingStartSequence;

    /// <summary>
    /// Holds the icon objects. Its using list is the set of icons currently shown, in the order
    /// startPlay lays them out.
    /// </summary>
    private GGameObjectPool dinoPool;
    /// <summary>
    /// The group buff. When isSuits is true, casting it animates every icon and drives the group
    /// effect, instead of animating one matching icon.
    /// </summary>
    private BtBuff suitsBuff;

    private bool isInit = false;
    private bool isSuits;
    /// <summary>
    /// Multiplier on the orbit speed, 1 at rest. Tweens raise it to 4 during a suits cast and bring
    /// it back to 1 afterward.
    /// </summary>
    private float iconRoundSpeedRate;
    private int playState;

    /// <summary>
    /// Transform the system follows, and the local point on it that LateUpdate eases toward.
    /// </summary>
    private Transform parent;
    private Vector3 systemOffset;

    #endregion

    #region factory method

    /// <summary>
    /// Builds a system with no passive or suits buffs, so no buff is tied to any icon.
    /// </summary>
    public static DinoSoulAnimeSystem CreateForSLG(Transform parent, Vector3 offset, Sprite[] dinoIcons, bool isSuits)
    {
        return DinoSoulAnimeSystem.CreateForBattle(parent, offset, dinoIcons, null, null, isSuits);
    }

    /// <summary>
    /// Instantiates the prefab from Resources and configures its component. Parent and offset are
    /// set before init and setDinoInfo, so getParentPosition already has its target when playback
    /// starts.
    /// </summary>
    public static DinoSoulAnimeSystem CreateForBattle(Transform parent, Vector3 offset, Sprite[] dinoIcons, BtBuff[] dinoPassiveBuffs, BtBuff suitsBuff, bool isSuits)
    {
        GameObject prefab = UnityEngine.Object.Instantiate(Resources.Load(PATH_PREFAB)) as GameObject;
        DinoSoulAnimeSystem system = prefab.GetComponent<DinoSoulAnimeSystem>();
        system.parent = parent;
        system.systemOffset = offset;
        system.init();
        system.setDinoInfo(dinoIcons, isSuits, dinoPassiveBuffs, suitsBuff);
        return system;
    }

    #endregion

    /// <summary>
    /// Loads the atlas group that owns the requested sequence if it is not loaded yet, then returns
    /// the cached array. An id outside 0 to 11 returns null. Example: ANIME_PERSONAL_CASTING (3)
    /// loads the common group, not the personal one.
    /// </summary>
    public Sprite[] getAnimeSequence(int animeType)
    {
        switch (animeType)
        {
            case ANIME_PERSONAL_START:
            case ANIME_PERSONAL_LOOP:
            case ANIME_PERSONAL_END:
                loadResource(RES_PERSONAL);
                switch (animeType)
                {
                    case ANIME_PERSONAL_START:
                        return personalStartSequence;
                    case ANIME_PERSONAL_LOOP:
                        return personalLoopSequence;
                    case ANIME_PERSONAL_END:
                        return personalEndSequence;
                }
                break;
            case ANIME_SUITS_START:
            case ANIME_SUITS_LOOP:
            case ANIME_SUITS_END:
            case ANIME_SUITS_CASTING:
            case ANIME_SUITS_SFX_START:
            case ANIME_SUITS_SFX_LOOP:
            case ANIME_SUITS_SFX_END:
                loadResource(RES_SUITS);
                switch (animeType)
                {
                    case ANIME_SUITS_START:
                        return suitsStartSequence;
                    case ANIME_SUITS_LOOP:
                        return suitsLoopSequence;
                    case ANIME_SUITS_END:
                        return suitsEndSequence;
                    case ANIME_SUITS_CASTING:
                        return suitsCastingSequence;
                    case ANIME_SUITS_SFX_START:
                        return suitsSfxStartSequence;
                    case ANIME_SUITS_SFX_LOOP:
                        return suitsSfxLoopSequence;
                    case ANIME_SUITS_SFX_END:
                        return suitsSfxEndSequence;
                }
                break;
            case ANIME_CASTING_START:
            case ANIME_PERSONAL_CASTING:
                loadResource(RES_COMMON);
                switch (animeType)
                {
                    case ANIME_PERSONAL_CASTING:
                        return personalCastingSequence;
                    case ANIME_CASTING_START:
                        return castingStartSequence;
                }
                break;
        }
        return null;
    }

    /// <summary>
    /// Replaces the icon set: an immediate stop empties the pool first, then one pooled icon is
    /// taken per sprite. Buffs are matched by index, and an icon past the end of dinoPassiveBuffs,
    /// or any icon when that array is null, gets no buff. Resources for the chosen mode load last,
    /// after isSuits and suitsBuff are current.
    /// </summary>
    public void setDinoInfo(Sprite[] dinoIcons, bool isSuits, BtBuff[] dinoPassiveBuffs = null, BtBuff suitsBuff = null)
    {
        init();
        stopPlay(true);

        for (int i = 0; i < dinoIcons.Length; i++)
        {
            DinoSoulAnimeIcon icon = dinoPool.getObject().GetComponent<DinoSoulAnimeIcon>();
            icon.setSuits(isSuits);
            icon.setAnimeSystem(this);
            icon.dinoData = new DinoSoulAnimeIcon.DinoData
            {
                icon = dinoIcons[i],
                buff = dinoPassiveBuffs != null && i < dinoPassiveBuffs.Length ? dinoPassiveBuffs[i] : null
            };
            icon.reset();
            // getObject activates the pooled object, so it is hidden again here to keep it
            // invisible until startPlay.
            icon.gameObject.SetActive(false);
        }
        this.suitsBuff = suitsBuff;
        this.isSuits = isSuits;
        refreshResource();
    }

    /// <summary>
    /// With immediate set, icons are cleared now. Otherwise every shown icon fades, and only the
    /// last one gets clearIcons as its finish callback, so the pool is recycled once, when that
    /// fade ends.
    /// </summary>
    public void stopPlay(bool immediate = false)
    {
        init();
        if (immediate)
        {
            clearIcons();
        }
        else
        {
            playState = STATE_STOPING;
            // With no icons, no fade would ever call clearIcons, so the else branch clears
            // directly to leave STATE_STOPING.
            if (dinoPool.getUsingObjs().Count > 0)
            {
                for (int i = 0; i < dinoPool.getUsingObjs().Count; i++)
                {
                    DinoSoulAnimeIcon icon = dinoPool.getUsingObjs()[i].GetComponent<DinoSoulAnimeIcon>();
                    icon.fadeOut(i == dinoPool.getUsingObjs().Count - 1 ? CCCallFunc.Create(new CCCallFunc.CallbackWithoutParam(clearIcons)) : null);
                }
                // A running group effect winds down through the same end sequence as a cast end,
                // easing the orbit rate from 4 back to 1 over 0.2 s.
                if (suitsSfxRenderer.gameObject.activeSelf)
                {
                    onSfxEnd(new float[] { 4, 0.2f });
                }
            }
            else
            {
                clearIcons();
            }
        }
    }

    /// <summary>
    /// Each icon is cleared before recycleAll, because recycling empties the using list this loop
    /// walks. Stopping the renderer's actions also ends a repeating group loop before the renderer
    /// is hidden.
    /// </summary>
    private void clearIcons()
    {
        init();
        playState = STATE_STOP;
        for (int i = 0; i < dinoPool.getUsingObjs().Count; i++)
        {
            DinoSoulAnimeIcon icon = dinoPool.getUsingObjs()[i].GetComponent<DinoSoulAnimeIcon>();
            icon.clear();
        }
        dinoPool.recycleAll();
        CocosAction.StopAllActions(suitsSfxRenderer.gameObject);
        suitsSfxRenderer.gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs only from STATE_STOP, so a call while playing or fading does nothing. Snapping to the
    /// parent position keeps LateUpdate's easing from starting at a stale place.
    /// </summary>
    public void startPlay()
    {
        init();
        if (playState != STATE_STOP)
        {
            return;
        }
        transform.position = getParentPosition();

        int dinoCount = dinoPool.getUsingObjs().Count;
        Vector3[] iconPositions = new Vector3[dinoCount];
        float radius = 0.75f;
        float offset = 0.3f;
        // Layout by icon count: one icon sits at x = 0.3 + 0.75 × 0.6 = 0.75, and two sit at x =
        // -0.15 and x = 0.75. Three or more go on a circle of radius 0.75, the first straight up
        // and each next one turned by 360/n degrees about z; with four icons the second lands at
        // (-0.75, 0, 0). With zero icons the method returns and the state stays STOP.
        switch (dinoCount)
        {
            case 0:
                return;
            case 1:
                iconPositions[0] = new Vector3(offset + radius * 0.6f, 0, 0);
                break;
            case 2:
                iconPositions[0] = new Vector3(offset - radius * 0.6f, 0, 0);
                iconPositions[1] = new Vector3(offset + radius * 0.6f, 0, 0);
                break;
            default:
                iconPositions[0] = new Vector3(0, radius, 0);
                float angleOffset = 360f / dinoCount;
                for (int i = 1; i < dinoCount; i++)
                {
                    iconPositions[i] = Quaternion.Euler(0, 0, angleOffset * i) * iconPositions[0];
                }
                break;
        }
        for (int i = 0; i < dinoPool.getUsingObjs().Count; i++)
        {
            DinoSoulAnimeIcon icon = dinoPool.getUsingObjs()[i].GetComponent<DinoSoulAnimeIcon>();
            icon.transform.localPosition = iconPositions[i];
            // LateUpdate writes originPosition back to localPosition every frame, so
            // originPosition, not the transform, holds the orbit state.
            icon.originPosition = iconPositions[i];
            icon.startRevolving();
        }
        playState = STATE_PLAYING;
    }

    /// <summary>
    /// Turns one icon's orbit point clockwise by 20 × iconRoundSpeedRate degrees per second, scaled
    /// by Time.deltaTime; at rate 4 that is 80 degrees per second. arg must be the
    /// DinoSoulAnimeIcon.
    /// </summary>
    private void iconRotateAround(double value, object arg)
    {
        DinoSoulAnimeIcon icon = (DinoSoulAnimeIcon)arg;
        icon.originPosition = Quaternion.Euler(0, 0, -Time.deltaTime * 20 * iconRoundSpeedRate) * icon.originPosition;
    }

    /// <summary>
    /// Reacts only while playing. In suits mode the suits buff plays the group casting on every
    /// icon; any other buff plays on the first icon whose buff equals it, and the loop stops there.
    /// </summary>
    public void buffCasting(BtBuff buff, enumCastType castType)
    {
        init();
        if (playState != STATE_PLAYING)
        {
            return;
        }
        for (int i = 0; i < dinoPool.getUsingObjs().Count; i++)
        {
            DinoSoulAnimeIcon icon = dinoPool.getUsingObjs()[i].GetComponent<DinoSoulAnimeIcon>();
            if (isSuits && buff == this.suitsBuff)
            {
                icon.playCastingAnime(castType, true);
            }
            else if (buff == icon.dinoData.buff)
            {
                icon.playCastingAnime(castType, false);
                break;
            }
        }
        // Moment casts ease faster: their rate tween lasts 0.2 s, against 0.4 s for the other cast
        // types.
        float sfxDelay = castType == enumCastType.Moment ? 0.2f : 0.4f;
        switch (castType)
        {
            case enumCastType.Moment:
            case enumCastType.DurationStart:
                if (isSuits && buff == this.suitsBuff)
                {
                    suitsSfxRenderer.gameObject.SetActive(true);
                    // Showing the first frame at once replaces the previous sprite before the
                    // tween starts. The suits group is already loaded here because setDinoInfo
                    // preloads it whenever isSuits is true.
                    suitsSfxRenderer.sprite = suitsSfxStartSequence[0];
                    // The spawn runs the 1-to-4 rate tween beside the 30-frame start effect, which
                    // lasts 30 × 1/40 = 0.75 s. setIconRoundSpeedRate and onSfxEnd are named only
                    // in strings here, so renaming either method means updating these calls.
                    CCActionInterval action = CCSpawn.Create(
                        CCActionTween.Create(sfxDelay, gameObject, "setIconRoundSpeedRate", 1, 4.0),
                        createPlayAction(ANIME_SUITS_SFX_START, suitsSfxRenderer));
                    // A moment cast winds down right after the start effect. A duration start
                    // loops the effect until DurationEnd arrives.
                    if (castType == enumCastType.Moment)
                    {
                        action = CCSequence.Create(action,
                            CCCallFunc.Create(gameObject, "onSfxEnd", new float[] { 4, sfxDelay }));
                    }
                    else
                    {
                        action = CCSequence.Create(action,
                            CCCallFunc.Create(new CCCallFunc.CallbackWithoutParam(nextSfxLoop)));
                    }
                    CocosAction.RunAction(suitsSfxRenderer.gameObject, action);
                }
                break;
            case enumCastType.DurationEnd:
                if (isSuits && buff == this.suitsBuff)
                {
                    onSfxEnd(new float[] { 4, sfxDelay });
                }
                break;
        }
    }

    /// <summary>
    /// args holds the starting orbit rate and the tween length. Stopping all actions first ends any
    /// running loop or start effect; the rate then eases back to 1 while the end frames play, and
    /// the renderer is hidden once the longer of the two finishes.
    /// </summary>
    private void onSfxEnd(float[] args)
    {
        float startRate = args[0];
        float delay = args[1];
        CocosAction.StopAllActions(suitsSfxRenderer.gameObject);
        CocosAction.RunAction(suitsSfxRenderer.gameObject, CCSequence.Create(
            CCSpawn.Create(
                CCActionTween.Create(delay, gameObject, "setIconRoundSpeedRate", startRate, 1),
                    createPlayAction(ANIME_SUITS_SFX_END, suitsSfxRenderer)
                ),
                CCSetActive.Create(suitsSfxRenderer.gameObject, false)
            ));
    }

    /// <summary>
    /// Runs after a duration start and repeats the 12-frame loop, 0.3 s per pass, until onSfxEnd or
    /// clearIcons stops the renderer's actions.
    /// </summary>
    private void nextSfxLoop()
    {
        CocosAction.RunAction(suitsSfxRenderer.gameObject, CCRepeatForever.Create(
            createPlayAction(ANIME_SUITS_SFX_LOOP, suitsSfxRenderer)));
    }

    #region internal method

    /// <summary>
    /// The body runs only once. Every public entry point calls init, so whichever runs first, the
    /// factory or Start, creates the pool and resets state.
    /// </summary>
    private void init()
    {
        if (isInit)
        {
            return;
        }
        isInit = true;
        playState = STATE_STOP;
        // The icon prefab object itself becomes the first pooled object, under the same parent.
        dinoPool = GGameObjectPool.CreatePrototypeUsual(dinoIconPrefab.gameObject);
        suitsSfxRenderer.gameObject.SetActive(false);
        iconRoundSpeedRate = 1;
    }

    private void setIconRoundSpeedRate(double rate)
    {
        iconRoundSpeedRate = (float)rate;
    }

    /// <summary>
    /// Tween callback. The value runs from 0 to the frame count and is truncated to a frame index,
    /// then clamped to the last frame because the tween ends on the count itself; with 15 frames,
    /// both 14.9 and 15.0 show frame 14.
    /// </summary>
    private void sequenceAnime(double value, object arg)
    {
        object[] args = (object[])arg;
        SpriteRenderer renderer = (SpriteRenderer)args[0];
        Sprite[] sequence = (Sprite[])args[1];

        int index = (int)value;
        renderer.sprite = sequence[index < sequence.Length ? index : sequence.Length - 1];
    }

    #endregion

    #region resource manager

    /// <summary>
    /// Common frames are needed in both modes, so only the atlas for the current mode is added to
    /// them.
    /// </summary>
    private void refreshResource()
    {
        loadResource(RES_COMMON);
        if (isSuits)
        {
            loadResource(RES_SUITS);
        }
        else
        {
            loadResource(RES_PERSONAL);
        }
    }

    /// <summary>
    /// Each group loads once, guarded by one of its arrays being non-null. All sprites of the atlas
    /// are indexed by name, and each sequence picks its frames by prefix plus index entry. A
    /// duplicate sprite name makes Add throw, and a missing frame name makes the indexer throw
    /// KeyNotFoundException.
    /// </summary>
    private void loadResource(int type)
    {
        switch (type)
        {
            case RES_PERSONAL:  // personal animation
                if (personalStartSequence != null)
                {
                    break;
                }
                Sprite[] sprites = Resources.LoadAll<Sprite>(PATH_ATLAS_PERSONAL);
                Dictionary<string, Sprite> spriteCache = new Dictionary<string, Sprite>();
                for (int i = 0; i < sprites.Length; i++)
                {
                    spriteCache.Add(sprites[i].name, sprites[i]);
                }

                personalStartSequence = new Sprite[PERSONAL_START_INDEX.Length];
                for (int i = 0; i < personalStartSequence.Length; i++)
                {
                    personalStartSequence[i] = spriteCache[PERSONAL_START + PERSONAL_START_INDEX[i]];
                }

                personalLoopSequence = new Sprite[PERSONAL_LOOP_INDEX.Length];
                for (int i = 0; i < personalLoopSequence.Length; i++)
                {
                    personalLoopSequence[i] = spriteCache[PERSONAL_LOOP + PERSONAL_LOOP_INDEX[i]];
                }

                personalEndSequence = new Sprite[PERSONAL_END_INDEX.Length];
                for (int i = 0; i < personalEndSequence.Length; i++)
                {
                    personalEndSequence[i] = spriteCache[PERSONAL_END + PERSONAL_END_INDEX[i]];
                }
                break;
            case RES_SUITS:     // suits animation
                if (suitsStartSequence != null)
                {
                    break;
                }
                sprites = Resources.LoadAll<Sprite>(PATH_ATLAS_SUITS);
                spriteCache = new Dictionary<string, Sprite>();
                for (int i = 0; i < sprites.Length; i++)
                {
                    spriteCache.Add(sprites[i].name, sprites[i]);
                }

                suitsStartSequence = new Sprite[SUITS_START_INDEX.Length];
                for (int i = 0; i < suitsStartSequence.Length; i++)
                {
                    suitsStartSequence[i] = spriteCache[SUITS_START + SUITS_START_INDEX[i]];
                }

                suitsLoopSequence = new Sprite[SUITS_LOOP_INDEX.Length];
                for (int i = 0; i < suitsLoopSequence.Length; i++)
                {
                    suitsLoopSequence[i] = spriteCache[SUITS_LOOP + SUITS_LOOP_INDEX[i]];
                }

                suitsEndSequence = new Sprite[SUITS_END_INDEX.Length];
                for (int i = 0; i < suitsEndSequence.Length; i++)
                {
                    suitsEndSequence[i] = spriteCache[SUITS_END + SUITS_END_INDEX[i]];
                }

                suitsCastingSequence = new Sprite[SUITS_CASTING_INDEX.Length];
                for (int i = 0; i < suitsCastingSequence.Length; i++)
                {
                    suitsCastingSequence[i] = spriteCache[SUITS_CASTING + SUITS_CASTING_INDEX[i]];
                }

                suitsSfxStartSequence = new Sprite[SUITS_SFX_START_INDEX.Length];
                for (int i = 0; i < suitsSfxStartSequence.Length; i++)
                {
                    suitsSfxStartSequence[i] = spriteCache[SUITS_SFX_START + SUITS_SFX_START_INDEX[i]];
                }

                suitsSfxLoopSequence = new Sprite[SUITS_SFX_LOOP_INDEX.Length];
                for (int i = 0; i < suitsSfxLoopSequence.Length; i++)
                {
                    suitsSfxLoopSequence[i] = spriteCache[SUITS_SFX_LOOP + SUITS_SFX_LOOP_INDEX[i]];
                }

                suitsSfxEndSequence = new Sprite[SUITS_SFX_END_INDEX.Length];
                for (int i = 0; i < suitsSfxEndSequence.Length; i++)
                {
                    suitsSfxEndSequence[i] = spriteCache[SUITS_SFX_END + SUITS_SFX_END_INDEX[i]];
                }
                break;
            case RES_COMMON:    // common animation
                // The common group uses castingStartSequence as its guard, and that array is
                // assigned after personalCastingSequence.
                if (castingStartSequence != null)
                {
                    break;
                }
                sprites = Resources.LoadAll<Sprite>(PATH_ATLAS_COMMON);
                spriteCache = new Dictionary<string, Sprite>();
                for (int i = 0; i < sprites.Length; i++)
                {
                    spriteCache.Add(sprites[i].name, sprites[i]);
                }

                personalCastingSequence = new Sprite[PERSONAL_CASTING_INDEX.Length];
                for (int i = 0; i < personalCastingSequence.Length; i++)
                {
                    personalCastingSequence[i] = spriteCache[PERSONAL_CASTING + PERSONAL_CASTING_INDEX[i]];
                }

                castingStartSequence = new Sprite[CASTING_START_INDEX.Length];
                for (int i = 0; i < castingStartSequence.Length; i++)
                {
                    castingStartSequence[i] = spriteCache[CASTING_START + CASTING_START_INDEX[i]];
                }
                break;
        }
    }

    #endregion 
    #region helper method

    /// <summary>
    /// Builds a tween that lasts frames × secondsPerFrame and feeds sequenceAnime with the
    /// renderer, the frames and a value running from 0 to the frame count. An unknown id gives a
    /// null sequence, and this line then throws.
    /// </summary>
    public CCActionInterval createPlayAction(int animeSequenceType, SpriteRenderer renderer)
    {
        Sprite[] sequence = getAnimeSequence(animeSequenceType);
        return CCActionTween.Create(sequence.Length * secondsPerFrame, new CCActionTween.TweenWithParam(sequenceAnime), new object[] { renderer, sequence }, 0, sequence.Length);
    }

    #endregion

    #region progress method

    /// <summary>
    /// Without a parent, returns the current position, so LateUpdate's easing stays put.
    /// </summary>
    private Vector3 getParentPosition()
    {
        return parent == null ? transform.position : parent.TransformPoint(systemOffset);
    }

    /// <summary>
    /// Moves 5% of the remaining distance to the parent point each frame, so the system trails the
    /// parent instead of snapping to it.
    /// </summary>
    private void LateUpdate()
    {
        transform.position = Vector3.Lerp(transform.position, getParentPosition(), 0.05f);
        for (int i = 0; i < dinoPool.getUsingObjs().Count; i++)
        {
            DinoSoulAnimeIcon icon = dinoPool.getUsingObjs()[i].GetComponent<DinoSoulAnimeIcon>();
            // Zero world angles keep icons and the group effect upright even when the parent
            // rotates. localPosition is rewritten from originPosition so that orbit changes show
            // up here.
            icon.transform.eulerAngles = Vector3.zero;
            icon.transform.localPosition = icon.originPosition;
        }
        suitsSfxRenderer.transform.eulerAngles = Vector3.zero;

        // 為了依照 z 軸深度去排序，僅在遊戲中有使用到，UGUI 應該沒有這個需求
        GameObject[] gameObjects = new GameObject[dinoPool.getUsingObjs().Count + 1];
        for (int i = 0; i < dinoPool.getUsingObjs().Count; i++)
        {
            gameObjects[i] = dinoPool.getUsingObjs()[i];
        }
        gameObjects[gameObjects.Length - 1] = suitsSfxRenderer.gameObject;
        // A bubble sort puts larger world z first, with the group effect renderer included. The
        // next loop gives the first entry the system's z and each following entry 0.1 less, so
        // stacking stays fixed relative to the system. That loop stops before the final sorted
        // entry, whose z is left unchanged, and compressChildrenZ is applied to icons only.
        for (int i = 0; i < gameObjects.Length - 1; i++)
        {
            for (int k = 0; k < gameObjects.Length - 1 - i; k++)
            {
                if (gameObjects[k].transform.position.z < gameObjects[k + 1].transform.position.z)
                {
                    GameObject tempGO = gameObjects[k + 1];
                    gameObjects[k + 1] = gameObjects[k];
                    gameObjects[k] = tempGO;
                }
            }
        }
        float offsetZ = 0;
        for (int i = 0; i < gameObjects.Length - 1; i++)
        {
            GameObject gameObject = gameObjects[i];
            Vector3 vector3 = gameObject.transform.position;
            vector3.z = transform.position.z - offsetZ;
            gameObject.transform.position = vector3;
            DinoSoulAnimeIcon icon = gameObject.GetComponent<DinoSoulAnimeIcon>();
            if (icon != null)
            {
                icon.compressChildrenZ();
            }
            offsetZ += 0.1f;
        }
    }

    #endregion

    /// <summary>
    /// Covers instances placed in a scene without the factory. After a factory call, init has
    /// already run and this call does nothing.
    /// </summary>
    void Start()
    {
        init();
    }
}
