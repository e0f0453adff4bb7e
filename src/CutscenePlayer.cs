/*
 * Plays a scripted cutscene on top of the scene. initialize finds the child parts, links the next
 * button to bubbleClicked, and makes the screen blocker swallow every touch event type. play
 * enables the blocker, sets a title for stage cutscenes and syncs the actor dictionary with the
 * cutscene's actor list. It then runs each screenplay element in turn: start the cues, wait for a
 * tap when there is a line (otherwise wait for the longest animation), then snap all actors to
 * their end state. Finally it parks the actors and calls hide, which disables the blocker, so
 * isPlaying reads false again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class CutscenePlayer : MonoBehaviour
{
    private DatabaseManager dbManager;

    private Transform titleBar;
    private TextMeshEx titleLabel;

    private CutsceneTalkBubble talkBubble;
    private CutsceneNextButton nxtBtn;

    private BoxCollider2D screenBlocker;

    private CutsceneActor cameraman;
    /// <summary>
    /// Indexed by getPosition; out-of-range indices are caught there.
    /// </summary>
    public Transform[] positionAnchors = new Transform[10];
    /// <summary>
    /// Keyed by actor prefab name; actors persist across cutscenes until a later cutscene no longer
    /// lists them or this object is destroyed.
    /// </summary>
    public Dictionary<string, CutsceneActor> actors = new Dictionary<string, CutsceneActor>();
    /// <summary>
    /// Turned on by the next button's tap or press-end and reset before each wait in
    /// playScreenplayElement.
    /// </summary>
    public CoroutineUtility.Trigger bubbleClicked = new CoroutineUtility.Trigger();

    /// <summary>
    /// Reports the blocker's enabled flag, which play sets and hide clears; false before initialize
    /// has run.
    /// </summary>
    public bool isPlaying
    {
        get
        {
            return this.screenBlocker != null ? this.screenBlocker.enabled : false;
        }
    }

    public void initialize(WindowManager windowManager)
    {
        this.dbManager = DatabaseManager.getRuntime();

        this.titleBar    = this.transform.Find("TitleBar_BG");
        this.titleLabel  = this.transform.Find("TitleBar_BG/Title").GetComponent<TextMeshEx>();
        // Places the title bar 0.95 below the window manager's top anchor, so it follows the
        // screen's top edge.
        this.titleBar.localPosition = new Vector3(0f, windowManager.top.localPosition.y - 0.95f, -1.9f);

        this.talkBubble = this.transform.Find("TalkBubble").GetComponent<CutsceneTalkBubble>();
        this.talkBubble.initialize(this);
        this.nxtBtn = this.talkBubble.nxtBtn;

        this.screenBlocker = this.transform.Find("ScreenBlocker").GetComponent<BoxCollider2D>();
        // The cameraman is a CutsceneActor on this same object and receives the cues listed under
        // the "Camera" key.
        this.cameraman = this.GetComponent<CutsceneActor>();
        this.cameraman.initialize(this);

        // Every touch handler on the full-screen blocker is a block handler, so while it is
        // enabled the scene underneath gets no input.
        UIEventListener listener = this.screenBlocker.GetComponent<UIEventListener>();
        listener.OnTouchStartDelegateList += UIEventListener.blockTouchStartEvent;
        listener.OnPressStartDelegateList += UIEventListener.blockPressStartEvent;
        listener.OnDragStartDelegateList  += UIEventListener.blockDragEvent;
        listener.OnTapDelegateList        += UIEventListener.blockTapEvent;
        listener.OnPressEndDelegateList   += UIEventListener.blockPressEndEvent;
        listener.OnDeepPressDelegateList  += UIEventListener.blockDeepPressEvent;

        this.hide();
    }

    public IEnumerator play(Cutscene cutscene, Vector3 origin)
    {
        this.screenBlocker.enabled = true;
        this.transform.position = origin;

        string cutsceneName;
        // "Cutscene" is 8 characters, so Substring(8) passes the rest to Stage. If that stage has
        // ch 3 and st 5, the key is "3-5" and the title reads "3-5" plus the localized stage name.
        if(cutscene.id.StartsWith("Cutscene"))
        {
            Stage stage = new Stage(cutscene.id.Substring(8));
            cutsceneName = stage.ch.ToString() + "-" + stage.st.ToString();
            this.titleLabel.setText(cutsceneName + " " + this.dbManager.localeString("pve", "stageNames", cutsceneName));

            this.titleBar.GetComponent<SpriteRenderer>().enabled = true;
            this.titleLabel.renderer.enabled = true;
        }
        else
        {
            cutsceneName = cutscene.id;
        }

        // Starts with every loaded actor; names the cutscene needs are removed below, and whatever
        // is left gets destroyed.
        List<string> unusedActor = new List<string>();
        foreach(KeyValuePair<string, CutsceneActor> item in this.actors)
        {
            unusedActor.Add(item.Key);
        }

        // load required actor prefabs
        foreach (string actorName in cutscene.actors)
        {
            // A duplicate name in cutscene.actors finds the actor already loaded, and the Remove
            // is then a no-op.
            if (!this.actors.ContainsKey(actorName))
            {
                this.loadCutsceneActor(actorName);
            }
            else
            {
                unusedActor.Remove(actorName);
            }
        }

        // out unused actors
        foreach(string actorName in unusedActor)
        {
            Destroy(this.actors[actorName].gameObject);
            this.actors.Remove(actorName);
        }

        // Each element finishes, including its tap wait, before the next one starts.
        foreach(ScreenplayElement element in cutscene.screenplay)
        {
            yield return StartCoroutine(this.playScreenplayElement(element.anim, element.line));
        }

        // clear all actor positions
        foreach (KeyValuePair<string, CutsceneActor> actor in this.actors)
        {
            // Moves every actor to z 100 rather than destroying it, so the next cutscene can reuse
            // it.
            actor.Value.transform.position = new Vector3(0f, 0f, 100f);
        }
        this.hide();
    }

    /// <summary>
    /// When no prefab exists for the name, this logs and returns without adding anything, and cues
    /// for that name are then skipped in playScreenplayAnimation. Dictionary.Add throws on an
    /// existing key, which play avoids by calling this only for names not yet loaded.
    /// </summary>
    public void loadCutsceneActor(string actorName)
    {
        Transform actorPrefab = Resources.Load<Transform>("PvE/CutsceneActors/" + actorName);
        if(actorPrefab == null)
        {
            Debug.Log("Actor not found: " + actorName);
            return;
        }

        Transform actorObj = Instantiate(actorPrefab, new Vector3(0f, 0f, 50f), Quaternion.identity) as Transform;
        actorObj.GetComponent<CutsceneActor>().initialize(this);

        this.actors.Add(actorName, actorObj.GetComponent<CutsceneActor>());
    }

    /// <summary>
    /// Cues start first so animations run while the line is shown. A line waits for a tap; an
    /// element without one waits for the longest animation time.
    /// </summary>
    private IEnumerator playScreenplayElement(Dictionary<string, List<string>> anim, CutsceneLine line)
    {
        this.talkBubble.hide();
        this.nxtBtn.hide();

        float ete = this.playScreenplayAnimation(anim);

        if(line != null)
        {
            this.talkBubble.setLine(line);
            this.talkBubble.show();
            // The next button stays hidden for this half second, and the trigger is reset after
            // it, so no earlier tap can skip the line.
            yield return new WaitForSeconds(0.5f);

            this.bubbleClicked.reset();
            this.nxtBtn.show();
            // Polls once per frame until the next button turns the trigger on.
            while (true)
            {
                if (this.bubbleClicked.isOn())
                    break;
                yield return null;
            }

            this.talkBubble.hide();
            this.nxtBtn.hide();
        }
        else if(ete > 0f)
        {
            yield return new WaitForSeconds(ete);
        }
        // force setting all actors to end

        foreach (KeyValuePair<string, CutsceneActor> pair in this.actors)
            pair.Value.setToEnd();
    }

    /// <summary>
    /// Returns the largest ete among the performers cued: a camera at 1.2 and an actor at 2.0 give
    /// 2.0, and an empty map gives 0. Keys naming unloaded actors are ignored.
    /// </summary>
    private float playScreenplayAnimation(Dictionary<string, List<string>> anim)
    {
        float ete = 0f;
        foreach(KeyValuePair<string, List<string>> cueList in anim)
        {
            if(cueList.Key == "Camera")
            {
                this.cameraman.perform(cueList.Value);
                if(this.cameraman.ete > ete)
                    ete = this.cameraman.ete;
                continue;
            }

            if (!this.actors.ContainsKey(cueList.Key))
                continue;

            CutsceneActor actor = this.actors[cueList.Key];
            actor.perform(cueList.Value);
            if (actor.ete > ete)
                ete = actor.ete;
        }
        return ete;
    }

    /// <summary>
    /// An index outside the anchor array logs a warning and returns a fixed point at z 70 instead
    /// of throwing.
    /// </summary>
    public Vector3 getPosition(int i)
    {
        if (i < 0 || i >= this.positionAnchors.Length)
        {
            Debug.LogWarning("CutscenePlayer: Access to illegal stage position (" + i.ToString() + ")");
            return new Vector3(0f, 0f, 70f);
        }

        return this.positionAnchors[i].position;
    }

    public void hide()
    {
        this.titleBar.GetComponent<SpriteRenderer>().enabled = false;
        this.titleLabel.renderer.enabled = false;

        this.talkBubble.hide();
        this.screenBlocker.enabled = false;

        this.nxtBtn.hide();
    }

    /// <summary>
    /// Null checks skip entries whose objects Unity has already destroyed.
    /// </summary>
    private void OnDestroy()
    {
        foreach (string actorKey in this.actors.Keys)
        {
            if (this.actors[actorKey] != null)
                GameObject.Destroy(this.actors[actorKey].gameObject);
        }
        this.actors.Clear();
    }
}
