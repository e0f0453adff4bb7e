/*
 * Loads cutscene scripts from JSON and drives the objects that act them out. A Cutscene holds an
 * id, an actor list and an ordered screenplay. Each ScreenplayElement carries an optional spoken
 * line plus action strings grouped by key. An actor receives its list through perform, picks one
 * action by priority (lower numbers win), starts its anim coroutine by name and sets ete for how
 * long that action runs; setToEnd stops the coroutine and snaps the actor to the action's final
 * state. Actors need their CutscenePlayer from initialize before perform, because positions and
 * facing are measured against its transform.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

[System.Serializable]
public class CutsceneLine
{
    /// <summary>
    /// Speaker, text and icon are set only in the constructor, so a line cannot change after it is
    /// built.
    /// </summary>
    public string speaker { get; private set; }
    public string text { get; private set; }
    public string icon { get; private set; }

    public CutsceneLine(string speaker, string text, string icon)
    {
        this.speaker = speaker;
        this.text = text;
        this.icon = icon;
    }

    public override string ToString()
    {
        // The icon part is added only when icon has text, e.g. speaker A, text Hi and no icon give
        // [speaker=A, text=Hi].
        string toString = "[speaker=" + speaker + ", text=" + text;
        if (!string.IsNullOrEmpty(icon))
        {
            toString += ", icon=" + icon;
        }

        toString += "]";

        return toString;
    }
}

[System.Serializable]
public class ScreenplayElement
{
    public CutsceneLine line { get; private set; }
    public Dictionary<string, List<string>> anim { get; private set; }

    /// <summary>
    /// Expects an object with an optional line holding speaker, text and icon, and an optional anim
    /// array of one-key objects; missing line fields become empty strings.
    /// </summary>
    public ScreenplayElement(JsonData data)
    {
        if (data.Contains("line"))
        {
            line = new CutsceneLine(
                JsonToValue.String(data["line"], "speaker", string.Empty),
                JsonToValue.String(data["line"], "text", string.Empty),
                JsonToValue.String(data["line"], "icon", string.Empty)
            );
        }
        else
        {
            // With no line this element carries only actions, and ToString leaves the line part
            // out.
            line = null;
        }

        // Always created, even when anim is absent, so readers get an empty map rather than null.
        anim = new Dictionary<string, List<string>>();
        if (data.Contains("anim"))
        {
            string key;

            // Entries sharing a key are appended in array order, e.g. [{A: walk0>2}, {A: happy}]
            // gives anim[A] = [walk0>2, happy].
            for (int i = 0; i < data["anim"].Count; i++)
            {
                // Only the first key of each entry counts; any further keys in the same object are
                // ignored.
                key = getFirstKey(data["anim"][i]);

                if (!anim.ContainsKey(key))
                {
                    anim.Add(key, new List<string>());
                }

                anim[key].Add(JsonToValue.String(data["anim"][i], key, string.Empty));
            }
        }
    }

    /// <summary>
    /// Returns string.Empty for an object with no keys, and that empty string then becomes a key in
    /// anim.
    /// </summary>
    string getFirstKey(JsonData data)
    {
        foreach (string key in data.Keys)
        {
            return key;
        }

        return string.Empty;
    }

    public override string ToString()
    {
        string toString = string.Empty;
        
        if (line != null)
        {
            toString += "line=" + line.ToString() + ", ";
        }

        toString += "anim=[";
        foreach (KeyValuePair<string, List<string>> action in anim)
        {
            // Value[0] always exists because each list is created right before its first Add.
            toString += "{" + action.Key + ": " + action.Value[0];
            for (int i = 1; i < action.Value.Count; i++)
            {
                toString += ", " + action.Value[i];
            }
            toString += "}";
        }
        toString += "]";

        return toString;
    }
}

[System.Serializable]
public class Cutscene
{
    public string id { get; private set; }
    public string[] actors { get; private set; }
    public ScreenplayElement[] screenplay { get; private set; }

    public Cutscene(JsonData data)
    {
        id = JsonToValue.String(data, "id", string.Empty);
        // The keys are capitalised as Actors and Screenplay, unlike id; a missing Actors leaves
        // actors null.
        actors = JsonToValue.StringArray(data, "Actors", null);

        // Screenplay has no default here, so the key must be present; the array order is kept as
        // is.
        screenplay = new ScreenplayElement[data["Screenplay"].Count];
        for (int i = 0; i < data["Screenplay"].Count; i++)
        {
            screenplay[i] = new ScreenplayElement(data["Screenplay"][i]);
        }
    }
}


/*
 * 角色扮演系統
 */
public class CutsceneActor : MonoBehaviour
{
    /// <summary>
    /// Assigned once in initialize; subclasses use its transform as the reference point for
    /// positions and facing.
    /// </summary>
    protected CutscenePlayer cutscenePlayer { get; private set; }
    /// <summary>
    /// Seconds the current action takes, set by each subclass: 0.8 for fades, 2 for the hint, and
    /// travel distance over speed for moves.
    /// </summary>
    public float ete { get; protected set; }

    public virtual void initialize(CutscenePlayer cutscenePlayer)
    {
        this.cutscenePlayer = cutscenePlayer;
    }

    public virtual void perform(List<string> actions)
    {
        // Started by name so that StopCoroutine("anim") in setToEnd can stop it; the subclass
        // override is the method that runs.
        StartCoroutine("anim");
    }

    protected virtual int getActionPriority(string action)
    {
        // Unknown actions log a warning and return int.MaxValue. The perform loops start from
        // int.MaxValue and use a strict less-than test, so these actions are never chosen.
        Debug.LogWarning("CutsceneActor: Get undefined cutscene action for " + transform.name + " (" + action + ")");
        return int.MaxValue;
    }

    protected virtual IEnumerator anim()
    {
        yield return null;
    }

    public virtual void setToEnd()
    {
        StopCoroutine("anim");
    }
}


public class CutsceneAvatar : CutsceneNPC
{
    Villager villager;

    public int country;
    public People.Gender gender;
    public People.Data.Avatar avatar;

    public override void initialize(CutscenePlayer cutscenePlayer)
    {
        // Runs first so that CutsceneNPC sets up sAnim and the speech bubble before the villager
        // is initialised.
        base.initialize(cutscenePlayer);

        // Builds a People record from fixed values plus the inspector's gender and avatar, and
        // hands it to the Villager component on the same object.
        People people = new People(
            new People.Data(0, gender, string.Empty, People.Profession.valueHolder, 1, 1, -1, Element.none, 1f, 1f, 1f, 1f, 1, new int[] { -1, -1, -1 }, avatar),
            null, null, null
        );

        villager = GetComponent<Villager>();
        villager.initialize(people, country, false);
    }

    void Update()
    {
        // Advances the skeleton animation by the frame time every frame.
        this.sAnim.Update(Time.deltaTime);
    }
}


public class CutsceneCameraman : CutsceneActor
{
    CameraControl cameraCtrl;

    //將要做的攝影畫面
    string movement;

    /// <summary>
    /// Only two camera actions exist; if both are listed, fadeout (31) wins over fadein (32).
    /// </summary>
    protected override int getActionPriority(string action)
    {
        switch (action)
        {
            case "fadeout":
                return 31;
            case "fadein":
                return 32;
            default:
                return base.getActionPriority(action);
        }
    }

    public override void initialize(CutscenePlayer cutscenePlayer)
    {
        cameraCtrl = CameraControl.getRuntime();

        base.initialize(cutscenePlayer);
    }

    public override void perform(List<string> actions)
    {
        // Cleared first so that a step with no camera action leaves movement empty, and then
        // neither anim nor setToEnd touches the fader.
        movement = string.Empty;

        int currentPriority = int.MaxValue;
        int priority;
        foreach (string action in actions)
        {
            priority = getActionPriority(action);
            if (priority < currentPriority)
            {
                currentPriority = priority;
                movement = action;
            }
        }

        // The coroutine starts only when some action was recognised.
        if (movement != string.Empty)
        {
            base.perform(actions);
        }
    }

    protected override IEnumerator anim()
    {
        switch (movement)
        {
            case "fadeout":
                ete = 0.8f;
                // The fade runs as its own coroutine, so stopping anim does not stop it; setToEnd
                // forces the fader's end state instead.
                StartCoroutine(cameraCtrl.fadeOut());
                break;
            case "fadein":
                ete = 0.8f;
                StartCoroutine(cameraCtrl.fadeIn());
                break;
        }

        yield return null;
    }

    public override void setToEnd()
    {
        base.setToEnd();

        switch (movement)
        {
            case "fadeout":
                // Jumps the fader to the state the chosen fade ends in, e.g. fully black after
                // fadeout.
                cameraCtrl.resetFaderToBlack();
                break;
            case "fadein":
                cameraCtrl.resetFaderToTransparent();
                break;
        }
    }
}


/// <summary>
/// Same scheme as CutsceneNPC but with its own clips: haha as the resting loop, and enter for both
/// run and walk, which differ only in speed.
/// </summary>
public class CutsceneGaDa : CutsceneNPC
{
    protected override IEnumerator anim()
    {
        switch (movement)
        {
            case "set":
                sAnim.state.SetAnimation(0, "haha", true);      //setToEnd會動到這
                // With zero duration the actor jumps straight to endPosition through setToEnd.
                ete = 0f;
                setToEnd();
                break;
            case "run":
                moveClipName = "enter";
                moveSpeed = 2.5f;
                yield return StartCoroutine("move");
                break;
            case "walk":
                moveClipName = "enter";
                moveSpeed = 1.9f;
                yield return StartCoroutine("move");
                break;

            case "likeable":
                setAnim(likeable);
                break;
            case "fulfilled":
                setAnim(fulfilled);
                break;
            case "calm":
                setAnim(calm);
                break;
            case "sad":
                setAnim(sad);
                break;
            case "disgust":
                setAnim(disgust);
                break;
            case "angry":
                setAnim(angry);
                break;
            case "suprise":
                setAnim(suprise);
                break;
            case "happy":
                setAnim(happy);
                break;
            case "speak":
                setAnim(speak);
                break;
        }
    }

    /// <summary>
    /// Stops anim directly rather than through CutsceneActor.setToEnd, then snaps to endPosition
    /// and faces toward the cutscene player's x.
    /// </summary>
    public override void setToEnd()
    {
        StopCoroutine("move");
        speechBubble.speak(string.Empty);

        StopCoroutine("anim");
        transform.position = endPosition;
        if (transform.position.x > cutscenePlayer.transform.position.x)
        {
            transform.localScale = new Vector3(-1f, 1f, 1f);
        }
        else
        {
            transform.localScale = new Vector3(1f, 1f, 1f);
        }
        sAnim.state.AddAnimation(0, "haha", true, 0f);      //循環播放
    }

    /// <summary>
    /// Same as CutsceneNPC.setAnim except that it falls back to haha and does not play the
    /// setting's sound.
    /// </summary>
    protected override void setAnim(CutsceneNPCanimSetting c)
    {
        if (c.repeatTime == 0)
        {
            sAnim.state.SetAnimation(0, c.clipName, true);
        }
        else
        {
            sAnim.state.SetAnimation(0, c.clipName, false);
            for (int i = 1; i < c.repeatTime; i++)
            {
                sAnim.state.AddAnimation(0, c.clipName, false, 0f);
            }
            sAnim.state.AddAnimation(0, "haha", true, 0f);
        }

        ete = c.ete;
    }

    /// <summary>
    /// Same travel as CutsceneNPC.move, ending in the haha loop.
    /// </summary>
    protected override IEnumerator move()
    {
        transform.position = startPosition;
        float direction;
        if (startPosition.x < endPosition.x)
        {
            transform.localScale = new Vector3(1f, 1f, 1f);
            direction = 1f;
        }
        else
        {
            transform.localScale = new Vector3(-1f, 1f, 1f);
            direction = -1f;
        }

        sAnim.state.SetAnimation(0, moveClipName, true);

        ete = Mathf.Abs(endPosition.x - startPosition.x) / moveSpeed;
        float timer = Time.deltaTime;
        while (timer < ete)
        {
            transform.position += Vector3.right * direction * moveSpeed * Time.deltaTime;
            timer += Time.deltaTime;
            yield return null;
        }
        transform.position = endPosition;

        if (transform.position.x > cutscenePlayer.transform.position.x)
        {
            transform.localScale = new Vector3(-1f, 1f, 1f);
        }
        else
        {
            transform.localScale = new Vector3(1f, 1f, 1f);
        }
        sAnim.state.SetAnimation(0, "haha", true);        
    }
}


/// <summary>
/// Shows its sprite over the cutscene player for the show action and ignores every other action.
/// </summary>
public class CutsceneHint : CutsceneActor
{
    SpriteRenderer spriteRenderer;

    public override void initialize(CutscenePlayer cutscenePlayer)
    {
        spriteRenderer = GetComponent<SpriteRenderer>();

        base.initialize(cutscenePlayer);
    }

    public override void perform(List<string> actions)
    {
        string movement = string.Empty;
        foreach (string action in actions)
        {
            // One show anywhere in the list is enough to start the effect.
            if (action == "show")
            {
                movement = action;
                break;
            }
        }

        if (movement != string.Empty)
        {
            base.perform(actions);
        }
    }

    protected override IEnumerator anim()
    {
        // 2 s is the 0.4 s fade-in below plus the 1.6 s hold.
        ete = 2f;

        spriteRenderer.color = new Color(1f, 1f, 1f, 0f);
        spriteRenderer.enabled = true;

        // Placed one unit along -z from the cutscene player's position.
        transform.position = cutscenePlayer.transform.position + Vector3.back;

        float alpha = 0f;
        while (alpha < 1f)
        {
            // Alpha rises with frame time to reach 1 in 0.4 s, and the clamp makes the loop end on
            // exactly 1.
            alpha += Time.deltaTime / 0.4f;
            if (alpha > 1f)
            {
                alpha = 1f;
            }

            spriteRenderer.color = new Color(1f, 1f, 1f, alpha);

            yield return null;
        }
        yield return new WaitForSeconds(1.6f);
    }

    public override void setToEnd()
    {
        base.setToEnd();

        // Fades from whatever alpha was reached, so a hint stopped at alpha 0.5 takes 0.2 s to
        // vanish.
        StartCoroutine(fadeOut());
    }

    IEnumerator fadeOut()
    {
        float alpha = spriteRenderer.color.a;
        while (alpha > 0f)
        {
            alpha -= Time.deltaTime / 0.4f;
            if (alpha < 0f)
            {
                alpha = 0f;
            }

            spriteRenderer.color = new Color(1f, 1f, 1f, alpha);

            yield return null;
        }

        // Once transparent, the renderer is switched off; the next show resets the colour and
        // enables it again.
        spriteRenderer.color = new Color(0f, 0f, 0f, 0f);
        spriteRenderer.enabled = false;
    }
}

/// <summary>
/// Inspector data for one emotion action. A repeatTime of 0 loops clipName forever. A positive
/// repeatTime plays the clip that many times and then falls back to the idle loop, e.g. 3 gives one
/// SetAnimation plus two queued copies.
/// </summary>
[System.Serializable]
public class CutsceneNPCanimSetting
{
    public string clipName;
    /// <summary>
    /// Optional; CutsceneNPC plays it on this object only when it is assigned.
    /// </summary>
    public AudioClip sound;
    public int repeatTime;
    /// <summary>
    /// Copied into the actor's ete when the setting is played.
    /// </summary>
    public float ete;
}

/// <summary>
/// Skeleton-animated actor that moves between the cutscene player's numbered positions, plays
/// emotion clips and shows a speech bubble.
/// </summary>
public class CutsceneNPC : CutsceneActor
{
    protected SkeletonAnimation sAnim;
    protected CutsceneSpeechBubble speechBubble;

    public CutsceneNPCanimSetting likeable;
    public CutsceneNPCanimSetting fulfilled;
    public CutsceneNPCanimSetting calm;
    public CutsceneNPCanimSetting sad;
    public CutsceneNPCanimSetting disgust;
    public CutsceneNPCanimSetting angry;
    public CutsceneNPCanimSetting suprise;
    public CutsceneNPCanimSetting happy;
    public CutsceneNPCanimSetting speak;
    
    protected string movement;      //將要做的移動動作
    protected string speech;        //將要冒出的頭頂台詞

    /// <summary>
    /// Filled by parsePositionAction before anim runs; move travels from start to end, and setToEnd
    /// snaps to end.
    /// </summary>
    protected Vector3 startPosition;
    protected Vector3 endPosition;
    protected string moveClipName;
    protected float moveSpeed;

    /// <summary>
    /// Commands with arguments, such as set2, run0&gt;3 or walk1&gt;4, are reduced to their prefix
    /// for ranking. Lower values win: 1 to 3 are movements and 11 to 19 are emotions.
    /// </summary>
    protected override int getActionPriority(string action)
    {
        if (action.StartsWith("set"))
        {
            action = "set";
        }
        else if (action.StartsWith("run"))
        {
            action = "run";
        }
        else if (action.StartsWith("walk"))
        {
            action = "walk";
        }

        switch (action)
        { 
            case "set":
                return 1;
            case "run":
                return 2;
            case "walk":
                return 3;
            case "likeable":
                return 11;
            case "fulfilled":
                return 12;
            case "calm":
                return 13;
            case "sad":
                return 14;
            case "disgust":
                return 15;
            case "angry":
                return 16;
            case "suprise":
                return 17;
            case "happy":
                return 18;
            case "speak":
                return 19;
            default:
                return base.getActionPriority(action);
        }
    }

    public override void initialize(CutscenePlayer cutscenePlayer)
    {
        sAnim = GetComponent<SkeletonAnimation>();
        // The object must have a child at Head/CutsceneSpeechBubble carrying a
        // CutsceneSpeechBubble component.
        speechBubble = transform.Find("Head/CutsceneSpeechBubble").GetComponent<CutsceneSpeechBubble>();

        base.initialize(cutscenePlayer);
    }

    /// <summary>
    /// Pins both positions to the current one, so a later setToEnd leaves the actor where it
    /// stands.
    /// </summary>
    public void stay()
    {
        startPosition = transform.position;
        endPosition = transform.position;
    }

    public override void perform(List<string> actions)
    {
        movement = string.Empty;
        speech = string.Empty;

        int currentSpeechPriority = int.MaxValue;
        int currentPriority = int.MaxValue;
        int priority;
        // One pass makes two picks: movement is the lowest rank overall, and speech is the lowest
        // among emotions (11 to 19). For [walk0>3, happy, sad], movement is walk0>3 and speech is
        // sad; for [happy], both are happy.
        foreach (string action in actions)
        {
            priority = getActionPriority(action);

            if (priority < currentPriority)
            {
                currentPriority = priority;
                movement = action;
            }

            if (priority > 10 && priority < 20 && priority < currentSpeechPriority)
            {
                currentSpeechPriority = priority;
                speech = action;
            }
        }

        // Must run before base.perform so that anim sees the bare verb and both positions are
        // already set.
        parsePositionAction();

        // Receives an empty string when no emotion was listed.
        speechBubble.speak(speech);

        base.perform(actions);
    }

    protected override IEnumerator anim()
    {
        switch (movement)
        {
            case "set":
                sAnim.state.SetAnimation(0, "idle_village", true);      //角色移動結束鎖定idle_village
                // With zero duration the actor is placed at endPosition at once by setToEnd.
                ete = 0f;
                setToEnd();
                break;
            case "run":
                moveClipName = "run_village";
                moveSpeed = 2.5f;
                // Started by name so that setToEnd can stop it; run and walk differ only in clip
                // and speed (2.5 against 1.9 units per second).
                yield return StartCoroutine("move");
                break;
            case "walk":
                moveClipName = "walk_village_fast";
                moveSpeed = 1.9f;
                yield return StartCoroutine("move");
                break;

            case "likeable":
                setAnim(likeable);
                break;
            case "fulfilled":
                setAnim(fulfilled);
                break;
            case "calm":
                setAnim(calm);
                break;
            case "sad":
                setAnim(sad);
                break;
            case "disgust":
                setAnim(disgust);
                break;
            case "angry":
                setAnim(angry);
                break;
            case "suprise":
                setAnim(suprise);
                break;
            case "happy":
                setAnim(happy);
                break;
            case "speak":
                setAnim(speak);
                break;

        }
    }
    //結束所有動畫->setToEnd
    public override void setToEnd()
    {
        // Stops any running move or anim and clears the bubble, then places the actor at the
        // step's final position.
        StopCoroutine("move");
        speechBubble.speak(string.Empty);

        base.setToEnd();
        transform.position = endPosition;
        // Faces left (x scale -1) when to the right of the cutscene player and right otherwise, so
        // the actor always turns toward it.
        if (transform.position.x > cutscenePlayer.transform.position.x)
        {
            transform.localScale = new Vector3(-1f, 1f, 1f);
        }
        else
        {
            transform.localScale = new Vector3(1f, 1f, 1f);
        }
        // Queued with AddAnimation rather than set, so the current track entry is not cut off.
        sAnim.state.AddAnimation(0, "idle_village", true, 0f);
    }

    protected void parsePositionAction()
    {
        // set<n> keeps the current spot as the start and ends at position n, e.g. set2 ends at
        // getPosition(2). The text after the prefix must parse as an integer.
        if (movement.StartsWith("set"))
        {
            startPosition = transform.position;
            endPosition = cutscenePlayer.getPosition(Convert.ToInt32(movement.Substring(3)));
            movement = "set";
        }
        else if (movement.StartsWith("run"))
        {
            // For run<a>><b>, e.g. run0>3, Substring(3, index - 3) reads a = 0 and the text after
            // > reads b = 3.
            int index = movement.IndexOf(">");

            if (index < 0)
            {
                Debug.Log("CutsceneNPC: command parse error (" + movement + ")");
                // With movement cleared, anim matches no case and nothing moves.
                movement = string.Empty;
            }
            else
            {
                startPosition = cutscenePlayer.getPosition(Convert.ToInt32(movement.Substring(3, index - 3)));
                endPosition = cutscenePlayer.getPosition(Convert.ToInt32(movement.Substring(index + 1)));
                movement = "run";
            }
        }
        else if (movement.StartsWith("walk"))
        {
            int index = movement.IndexOf(">");

            if (index < 0)
            {
                Debug.Log("CutsceneNPC: command parse error (" + movement + ")");
                movement = string.Empty;
            }
            else
            {
                // The walk prefix has four letters, hence the offset of 4.
                startPosition = cutscenePlayer.getPosition(Convert.ToInt32(movement.Substring(4, index - 4)));
                endPosition = cutscenePlayer.getPosition(Convert.ToInt32(movement.Substring(index + 1)));
                movement = "walk";
            }
        }
        else
        {
            // Non-movement actions keep the actor in place, so setToEnd does not move it.
            startPosition = transform.position;
            endPosition = transform.position;
        }

        // Start takes the end's depth. Move changes only x, so any difference in y is applied by
        // the final snap to endPosition.
        startPosition.z = endPosition.z;
    }

    protected virtual void setAnim(CutsceneNPCanimSetting c)
    {
        if (c.repeatTime == 0)
        {
            sAnim.state.SetAnimation(0, c.clipName, true);
        }
        else
        {
            sAnim.state.SetAnimation(0, c.clipName, false);
            for (int i = 1; i < c.repeatTime; i++)
            {
                sAnim.state.AddAnimation(0, c.clipName, false, 0f);
            }
            sAnim.state.AddAnimation(0, "idle_village", true, 0f);
        }
        if (c.sound != null)
        {
            SFXspeaker.play(gameObject, c.sound, 0.8f);
        }
        ete = c.ete;
    }

    /// <summary>
    /// Example: start x = -3, end x = 2 and speed 2.5 give ete = 2 s and direction +1, with about
    /// 2.5 * dt per frame. The final assignment removes any overshoot or shortfall, and equal x
    /// values give ete 0, so the loop is skipped.
    /// </summary>
    protected virtual IEnumerator move()
    {
        transform.position = startPosition;
        float direction;
        if (startPosition.x < endPosition.x)
        {
            transform.localScale = new Vector3(1f, 1f, 1f);
            direction = 1f;
        }
        else
        {
            transform.localScale = new Vector3(-1f, 1f, 1f);
            direction = -1f;
        }

        sAnim.state.SetAnimation(0, moveClipName, true);

        ete = Mathf.Abs(endPosition.x - startPosition.x) / moveSpeed;
        float timer = Time.deltaTime;
        while (timer < ete)
        {
            transform.position += Vector3.right * direction * moveSpeed * Time.deltaTime;
            timer += Time.deltaTime;
            yield return null;
        }
        transform.position = endPosition;

        if (transform.position.x > cutscenePlayer.transform.position.x)
        {
            transform.localScale = new Vector3(-1f, 1f, 1f);
        }
        else
        {
            transform.localScale = new Vector3(1f, 1f, 1f);
        }
        // Replaces the travel clip with the idle loop once the actor arrives.
        sAnim.state.SetAnimation(0, "idle_village", true);
    }
}
