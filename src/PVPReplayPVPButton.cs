/*
 * Replay-only button that calls gameManager.replayPVP and plays a bounce on tap or press-end.
 * Outside replay mode it is hidden and deactivated, but the listeners are still attached.
 */
using UnityEngine;

public class PVPReplayPVPButton : MonoBehaviour
{
    UIButton button;
    PVPGameManager gameManager;

    void Start()
    {
        gameManager = PVPGameManager.getRuntime();

        DatabaseManager dbManager = DatabaseManager.getRuntime();

        button = gameObject.GetComponent<UIButton>();
        if (dbManager.pvpSetInfoObject.pvpMode != PvpModeSet.replay)
        {
            button.hide();
            gameObject.SetActive(false);
        }

        UIEventListener e = gameObject.GetComponent<UIEventListener>();
        e.OnTapDelegateList += gameManager.replayPVP;
        e.OnPressEndDelegateList += gameManager.replayPVP;

        e.OnTapDelegateList += buttonPress;
        e.OnPressEndDelegateList += buttonPress;
    }

    void buttonPress(GameObject obj)
    {
        // Each press adds another BouncyEffect component.
        gameObject.AddComponent<BouncyEffect>().begin(0.2f, 0.6f, 0.5f, 0.4f, -0.1f);
    }
}
