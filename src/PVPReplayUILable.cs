/*
 * Shows the leave or play-again text at the end of a PVP replay and pops it up with an elastic
 * ease. Start sets the localized text and hides the label. gameStepUse reacts only in replay mode
 * and only at GameOverShow.
 */
using UnityEngine;
using System.Collections;

// 錄像離開與再玩一次的字眼組件
public class PVPReplayUILable : MonoBehaviour {

    public int  lableType;                          // 0:離開，1：再玩一次
    private Vector3 startPosition;                    // 初始化的位置
    private UILabel lable;                            // label元件
    private TextMeshEx  lableTextMesh;              // textmesh的字體
    private DatabaseManager dbManager;

	// Use this for initialization
	void Start () 
    {
        dbManager = DatabaseManager.getRuntime();
        string lableStrling = lableType == 0 ? dbManager.localeString("dialogs", "leave") : dbManager.localeString("dialogs", "replay");
        lableTextMesh = GetComponent<TextMeshEx>();
        lable = GetComponent<UILabel>();
        lableTextMesh.setText(lableStrling);
        // Recorded once here so every GameOverShow tweens to the same target, 0.35 above the
        // starting local y, instead of stacking offsets.
        startPosition = transform.localPosition;
        lable.hide();
	}

    public void gameStepUse(PVPGameManager.PVPGameStep targetGameStep)
    {
        if (dbManager.pvpSetInfoObject == null) { return; }
        if ( dbManager.pvpSetInfoObject.pvpMode != PvpModeSet.replay) { return;}

        if (targetGameStep == PVPGameManager.PVPGameStep.GameOverShow)
        {
            lable.show();
            // The play-again label (any lableType other than 0) lags by 0.2s: its move lasts 0.7s
            // and its scale 0.8s, against 0.5s and 0.6s for leave.
            float timer = lableType == 0 ? 0f : 0.2f; 
            Hashtable targetmove = iTween.Hash(
                "y", startPosition.y + 0.35f,
                "easeType", "easeOutElastic",
                "loopType", "none",
                "time", 0.5f + timer,
                "islocal", true);

            Hashtable targetscale = iTween.Hash(
                "x", transform.localScale.x + 0.020f,
                "y", transform.localScale.y + 0.020f,
                "easeType", "easeOutElastic",
                "loopType", "none",
                "time", 0.6f + timer);

            iTween.MoveTo(transform.gameObject, targetmove);
            iTween.ScaleTo(transform.gameObject, targetscale);
        }
    }
}
