/*
 * Toggles replay pause for the PVP game and shows the button only while a replay is in gameplay.
 * Start hides the button and routes both tap and press-end events to the toggle. gameStepUse runs
 * on each game step: it deactivates the object outside replay mode, and otherwise shows or hides
 * the button by step.
 */
using UnityEngine;

// PVP錄像暫停/播放按鈕
public class PVPReplayPauseButton : MonoBehaviour
{
    private PVPGameManager gameManager;
    private DatabaseManager dbManager;
	private UIButton button;
    private SpriteRenderer sprite;

    public Sprite	pauseNormal;
    public Sprite	pausePressed;
    public Sprite	pauseDisabled;

    public Sprite	playNormal;
    public Sprite	playPressed;
    public Sprite	playDisabled;
	
	
	void Start()
	{
        sprite = GetComponent<SpriteRenderer>();
        gameManager = PVPGameManager.getRuntime();
        dbManager = DatabaseManager.getRuntime();
		button = GetComponent<UIButton> ();
		button.hide ();
        UIEventListener eventListener = gameObject.GetComponent<UIEventListener>();
        eventListener.OnTapDelegateList 		+= pauseButtonPress;
		eventListener.OnPressEndDelegateList	+= pauseButtonPress;
	}
    void pauseButtonPress(GameObject obj)
    {
        // The icon set follows the state after the flip below. When currently paused, the button
        // switches back to pause icons because play resumes; when running, it switches to play
        // icons.
        if (gameManager.pause)
        {
            button.normal   = pauseNormal;
            button.pressed  = pausePressed;
            button.disabled = pauseDisabled;
            sprite.sprite   = pauseNormal;

            // Only on resuming does it also turn on the ok control of the manager's dino info
            // dialog.
            gameManager.dinoInfoDialog.ok.turnOn();
        }
        else
        {
            sprite.sprite = playNormal;
            button.normal   = playNormal;
            button.pressed  = playPressed;
            button.disabled = playDisabled;
        }

        gameManager.pause = !gameManager.pause;
        gameObject.AddComponent<BouncyEffect>().begin(0.2f, 0.6f, 0.5f, 0.4f, -0.1f);
    }

    public void gameStepUse(PVPGameManager.PVPGameStep targetGameStep)
    {
		if (dbManager.pvpSetInfoObject == null)
		{
			gameObject.SetActive (false);
			return;
		}

        if (dbManager.pvpSetInfoObject.pvpMode != PvpModeSet.replay)
        {
            gameObject.SetActive(false);
            return;
        }

        if (targetGameStep == PVPGameManager.PVPGameStep.GamePlay)//進入遊戲開啟按鈕
        {
            button.show();
        }

        if(targetGameStep != PVPGameManager.PVPGameStep.GamePlay)
        {
            button.hide();
        }
    }
}
