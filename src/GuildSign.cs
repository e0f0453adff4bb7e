/*
 * Village sign for the guild. initialize must run before Update, since Update reads dbManager, and
 * it wires taps to openGuild. Every frame Update sets the hint text from guild membership and
 * tribal level. It also swings the sign by moving speedHandle smoothly to a random x and feeding
 * that x into the animator's speed parameter. After the tutorial, openGuild warns under-level
 * players, opens the guild menu for non-members, or for members re-reads guild data and loads the
 * Guild scene.
 */
using System.Collections;
using UnityEngine;

public class GuildSign : MonoBehaviour
{
    private DatabaseManager dbManager;
    private CameraControl cameraCtrl;
    private WindowManager windowManager;

    [Header("---- Component Handlers ---------------------------")]
    public Animator anim;
    public Transform speedHandle;

    public TextMeshEx hint;

    private int speedHash;

    [Header("---- Wind Sign Parameters -------------------------")]
    public float minTransitTime;
    public float maxTransitTIme;
    private float timer;
    /// <summary>
    /// Cycles through 0 to 3; quarters 0 and 1 swing to positive x, and quarters 2 and 3 swing to
    /// negative x.
    /// </summary>
    private int quarter;

    public void initialize()
    {
        dbManager = DatabaseManager.getRuntime();
        cameraCtrl = CameraControl.getRuntime();
        windowManager = WindowManager.getRuntime();

        GetComponent<HouseBumper>().initialize(transform);

        speedHash = Animator.StringToHash("speed");

        UIEventListener listener = GetComponent<UIEventListener>();
        listener.OnTapDelegateList += openGuild;
        listener.OnPressEndDelegateList += openGuild;
    }

    void Update()
    {
        if(speedHash < 0) return;     
        if(dbManager.guildSummary == null || dbManager.guildSummary.id < 0)
        {
            if(dbManager.tribeInfo.tribalLevel < dbManager.allowAddBandLevel)
            {
                // The localized text is formatted with the minimum level for joining a guild.
                hint.setText(string.Format(dbManager.localeString("dialogs", "guildSign", "underLevel"), dbManager.allowAddBandLevel));
            }
            else
            {
                hint.setText(dbManager.localeString("dialogs", "guildSign", "noBandHint"));
            }
        }
        else
        {
            hint.setText(dbManager.guildSummary.initials);
        } 
        // 模擬搖擺
        timer -= Time.deltaTime;
        if (timer < 0f)
        {
            // For example, at quarter 2 the target x falls between -1.0 and -0.8, and quarter
            // becomes 3; quarter 3 also swings negative before wrapping to 0.
            float tox = UnityEngine.Random.Range(0.8f, 1.0f);
            if (quarter > 1) tox *= -1f;
            quarter = (quarter + 1) % 4;

            // The move lasts as long as the new wait, so each swing ends about when the next one
            // begins.
            timer = UnityEngine.Random.Range(minTransitTime, maxTransitTIme);
            StartCoroutine(AnimationManager.smoothMove(speedHandle, new Vector3(tox, 1f, 0f), Vector3.one, timer, 0.5f));
        }

        anim.SetFloat(speedHash, speedHandle.localPosition.x);
    }   

    public void openGuild(GameObject go)
    {              
        // Taps are ignored until the tutorial is finished.
        if(!dbManager.missionCenter.isTutorialFinished()) return;

        if (dbManager.guildSummary == null || dbManager.guildSummary.id < 0)
        {
            if(dbManager.tribeInfo.tribalLevel < dbManager.allowAddBandLevel)
            {
                StartCoroutine(SystemDialog.confirmDialog(string.Format(dbManager.localeString("dialogs", "guildSign", "underLevelWarning"), dbManager.allowAddBandLevel),string.Empty));
            }
            else
            {
                 windowManager.open("menuDialogs", MenuDialogs.MenuDialogEntry.guild);
            }           
        }
        else
        {
            // Stopping by name before restarting prevents two scene loads from running when the
            // sign is tapped again.
            StopCoroutine("openGuildSceneAnim");
            StartCoroutine("openGuildSceneAnim");
        }      
    }

    IEnumerator openGuildSceneAnim()
    {
        SystemDialog.showConnectingSplash();                
        yield return StartCoroutine(dbManager.readGuildDetail());
        yield return StartCoroutine(dbManager.readGuildSummary());
        yield return StartCoroutine(dbManager.readGuildCandidates());
        yield return StartCoroutine(dbManager.readAltarDevoteRecord());
        yield return StartCoroutine(dbManager.readNeverReceiveDevoteGifts());
        // Stamps the shared read time, so GuildSceneManager.fetchGuildStatus can skip an immediate
        // re-read once the scene loads.
        GuildSceneManager.lastReadGuildTime = DatabaseManager.now;
        SystemDialog.hideConnectingSplash();

        if (dbManager.gameSettings.bgm) cameraCtrl.GetComponent<BGMspeaker>().stop();
        yield return StartCoroutine(cameraCtrl.fadeOut());
        LoadingScreen.loadNextScene("Guild");      
    }
}
