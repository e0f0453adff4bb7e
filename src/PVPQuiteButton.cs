/*
 * Replay-only button that calls gameManager.replayBackToSLG. Outside replay mode the object is
 * deactivated in Start, but the listeners are still attached. Tap and press-end each fire both the
 * game-manager handler and the bounce.
 */
using UnityEngine;

public class PVPQuiteButton : MonoBehaviour
{
    PVPGameManager gameManager;

    void Start()
    {
        gameManager = PVPGameManager.getRuntime();

        DatabaseManager dbManager = DatabaseManager.getRuntime();

        if (dbManager.pvpSetInfoObject.pvpMode != PvpModeSet.replay)
        {
            gameObject.SetActive(false);
        }

        UIEventListener e = gameObject.GetComponent<UIEventListener>();
        e.OnTapDelegateList += gameManager.replayBackToSLG;
        e.OnPressEndDelegateList += gameManager.replayBackToSLG;

        e.OnTapDelegateList += buttonPress;
        e.OnPressEndDelegateList += buttonPress;
    }

    void buttonPress(GameObject obj)
    {
        // Each press adds another BouncyEffect component.
        gameObject.AddComponent<BouncyEffect>().begin(0.2f, 0.6f, 0.5f, 0.4f, -0.1f);
    }
}
