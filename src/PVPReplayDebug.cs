/*
 * Hidden entry to a replay-by-ID dialog in replay or dummy PVP mode. While the game is paused,
 * seven taps on the left button followed by seven on the right open a numeric input, and OK reads
 * that replay into DatabaseManager, swaps the sides' data, and loads the PVPTest scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class PVPReplayDebug : MonoBehaviour
{
    public GameObject leftCheckingIconButton;
    public GameObject rightCheckingIconButton;
    public InputDialog inputDialog;
    public UIInputBox pvpIDInputBox;
    public GameObject okButton;
    public GameObject closeButton;

    /// <summary>
    /// Progress through the tap sequence: 1 to 7 for left taps, 8 to 14 for right taps.
    /// </summary>
    int chickCount;
    float timer;

    void Awake()
    {
        inputDialog.gameObject.SetActive(false);
    }

    void Start()
    {
        inputDialog.gameObject.SetActive(false);
        if (DatabaseManager.getRuntime().pvpSetInfoObject.pvpMode == PvpModeSet.replay || DatabaseManager.getRuntime().pvpSetInfoObject.pvpMode == PvpModeSet.dummyPVP)
        {
            inputDialog.initialize();
            leftCheckingIconButton.GetComponent<UIEventListener>().OnTapDelegateList += checkButtonClick;
            rightCheckingIconButton.GetComponent<UIEventListener>().OnTapDelegateList += checkButtonClick;
            okButton.GetComponent<UIEventListener>().OnTapDelegateList += okButtonClick;
            closeButton.GetComponent<UIEventListener>().OnTapDelegateList += closeButtonClick;
        }
        else
        {
            leftCheckingIconButton.SetActive(false);
            rightCheckingIconButton.SetActive(false);
        }
    }

    void Update()
    {
        // Time.deltaTime is in seconds, so the count clears after about 1000 seconds without a
        // tap; the timer stops growing once it reaches that limit.
        if (timer >= 1000)//塞过久后清空，可能有误触
        {
            if (chickCount != 0)
            {
                chickCount = 0;
            }
        }
        else
        {
            timer += Time.deltaTime;
        }
    }

    public void checkButtonClick(GameObject go)
    {
        // The sequence only counts while the game is paused.
        if (!PVPGameManager.getRuntime().pause)
        {
            return;
        }
        
        if(go == leftCheckingIconButton)
        {
            // An eighth left tap resets the count to zero instead of continuing.
            if (chickCount < 7)
            {
                chickCount++;
                timer = 0;
            }
            else
            {
                chickCount = 0;
                timer = 0;
                return;
            }
        }
        else if(go == rightCheckingIconButton)
        {
            // A right tap counts only after seven left taps; any earlier right tap resets, so L×7
            // then R×7 reaches 14.
            if (chickCount >= 7)
            {
                chickCount++;
                timer = 0;
            }
            else
            {
                chickCount = 0;
                timer = 0;
                return;
            }
        }

        if(chickCount == 14)
        {
            inputDialog.gameObject.SetActive(true);
            inputDialog.show("Input PVPID", "0", TouchScreenKeyboardType.NumberPad);
            PVPGameManager.getRuntime().pause = true;
            chickCount = 0;
        }
    }

    public void okButtonClick(GameObject go)
    {
        // The dialog's default "0" keeps it open; a non-numeric entry makes Convert.ToInt32 throw.
        if (System.Convert.ToInt32(pvpIDInputBox.content) != 0)
        {
            inputDialog.gameObject.SetActive(false);
            inputDialog.hide();
            // The coroutine is started by name, so the string must match loadReplay exactly.
            StartCoroutine("loadReplay");
        }
    }

    IEnumerator loadReplay()
    {
        DatabaseManager dbm = DatabaseManager.getRuntime();

        int pvpID = System.Convert.ToInt32(pvpIDInputBox.content);

        PvPlogSummaryInfoObject summaryInfo = new PvPlogSummaryInfoObject();
        summaryInfo.pvpID = pvpID;
        yield return StartCoroutine(dbm.readReplay(summaryInfo));

        // A failed read leaves the scene as it is with no message.
        if (!summaryInfo.isLoadReplayCorrect)
        {
            yield break;
        }

        // The replay's offensive side fills the player's backup slots and its defence fills the
        // enemy slots; the attacker is then relabelled with the current user's details and the
        // defender is cleared with empty strings and totem 1.
        dbm.tribeInfoBackup = dbm.replayInfo.offensiveInfo;
        dbm.backupGuildSummary = dbm.replayInfo.offensiveGuildSummary;
        dbm.enemyTribeInfo = dbm.replayInfo.defenseInfo;
        dbm.enemyGuildSummary = dbm.replayInfo.defenseGuildSummary;
        dbm.backupDinoSkinsList = new System.Collections.Generic.List<int>(dbm.replayInfo.offensDinoSkins);
        dbm.replayInfo.setAttacker(dbm.userInfo.name, dbm.userInfo.countryName, dbm.userInfo.fbImageURL, dbm.userInfo.totemId);
        dbm.replayInfo.setDefender(string.Empty, string.Empty, string.Empty, 1);

        SceneManager.LoadScene("PVPTest");
    }

    public void closeButtonClick(GameObject go)
    {
        inputDialog.gameObject.SetActive(false);
        inputDialog.hide();
        // Closing resets the count, so the full fourteen-tap sequence is needed again.
        chickCount = 0;
    }
}
