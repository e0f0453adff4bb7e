/*
 * Shows the guild scene's floating shortcut buttons for the altar and recruit center. Update
 * re-evaluates them every frame from DatabaseManager state and lays the visible ones out right to
 * left. initialize wires the buttons to goAltar and goRecruit, which pan the camera to the
 * matching house, and must run before Update does anything. hide and show only toggle a flag that
 * Update obeys.
 */
using UnityEngine;

public class GuildEventNaviBar : MonoBehaviour
{
    #region --- Field Declaration ---
    // Normal Fields --------------------------------------------------------------------------------------------------
    private CameraControl cameraCtrl;
    private DatabaseManager dbManager;
	public UIScreenButton altarActivityStartBtn;
    public UIScreenButton recruitApplyBtn;
    public UIGeneralHouse altar;
    public UIGeneralHouse recruitCenter;
    public GameObject recruitItemBubble;
    private bool isHiding = false;
    #endregion

    #region --- Method Declaration ---
    //--------------------------------------------------
    //  Method Declaration.
    //--------------------------------------------------
    public void initialize(GuildSceneManager guildSceneManager)
    {
        cameraCtrl = guildSceneManager.cameraCtrl;
        dbManager = DatabaseManager.getRuntime();
        // The buttons call a method by name on this transform; the names match goAltar and
        // goRecruit below.
        altarActivityStartBtn.target = transform;
		altarActivityStartBtn.methodName = "goAltar";

        recruitApplyBtn.target = transform;
        recruitApplyBtn.methodName = "goRecruit";

        isHiding = false;
    }

    private void Update()
    {
        // Counts the buttons placed this frame. The first shown sits at x -0.45 and the next at
        // -1.35; if the altar button is hidden, the recruit button takes -0.45.
        int orderIndex = 0;

        // Update does nothing until initialize sets cameraCtrl.
        if (cameraCtrl == null) return;

        if (isHiding)
        {
            altarActivityStartBtn.hide();
            recruitApplyBtn.hide();
            return;
        }

        // The altar button shows during the processing hour or while unclaimed rewards are listed.
        if (AltarFSMSystem.checkProcessingHour() || dbManager.guildReceiveRewardList.Count > 0)
        {
            altarActivityStartBtn.transform.localPosition = new Vector3(-0.45f - 0.9f * orderIndex, 0.45f, 0.0f);
            orderIndex++;
            altarActivityStartBtn.show();
        }
        else
        {
            altarActivityStartBtn.hide();
        }

        // 不是所有成員，只有公會管理者才能看申請
        if (dbManager.guildDetail != null)
        {
            // The recruit button needs idType 1 and at least one candidate. When guildDetail is
            // null, the button and bubble keep their last state.
            var list = dbManager.guildCandidates;
            if (dbManager.guildDetail.idType == 1 && list.Count > 0)
            {
                recruitApplyBtn.transform.localPosition = new Vector3(-0.45f - 0.9f * orderIndex, 0.45f, 0.0f);
                orderIndex++;
                recruitApplyBtn.show();
                
                // The activeSelf checks call SetActive only when the state has to change.
                if(!recruitItemBubble.activeSelf)
                {
                    recruitItemBubble.SetActive(true);
                }
            }
            else
            {
                if(recruitItemBubble.activeSelf)
                {
                    recruitItemBubble.SetActive(false);
                }
                recruitApplyBtn.hide();
            }
        }
    }

	public void goAltar()
	{
		cameraCtrl.moveTo(altar.transform.position);
	}

    public void goRecruit()
    {
        cameraCtrl.moveTo(recruitCenter.transform.position);
    }

    public void show()
    {
        isHiding = false;
    }

    public void hide()
    {
        // Only sets the flag. Update hides both buttons from the next frame and leaves the bubble
        // as it is.
        isHiding = true;
    }
    #endregion
}
