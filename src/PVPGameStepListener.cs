/*
 * Passes PVPGameManager's current game step to gameStepUse handlers on this GameObject's
 * components, either once per step change or on every frame.
 */
using UnityEngine;

public class PVPGameStepListener : MonoBehaviour
{
    // ステップ変更時に１回だけ処理を実行する
    public bool sendOneTime = true;

    /// <summary>
    /// The last step sent. It starts at the enum default, so a manager already at that step sends
    /// nothing until the step changes.
    /// </summary>
    private PVPGameManager.PVPGameStep gameStep;
    private PVPGameManager pvpGameManager;

    private void Start()
    {
        pvpGameManager = PVPGameManager.getRuntime();
    }

    private void Update()
    {
        // Null until Start has run, so nothing is sent before then.
        if (pvpGameManager != null)
        {
            stepToWork();
        }
    }

    protected virtual void stepToWork()
    {
        if (sendOneTime)
        {
            if (gameStep != pvpGameManager.gameStep)
            {
                // 自分のコンポーネントを対象にゲームステップを投げる
                SendMessage("gameStepUse", pvpGameManager.gameStep, SendMessageOptions.DontRequireReceiver);
                gameStep = pvpGameManager.gameStep;
            }
        }
        else
        {
            SendMessage("gameStepUse", pvpGameManager.gameStep, SendMessageOptions.DontRequireReceiver);
        }
    }

}
