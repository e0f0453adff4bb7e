/*
 * Places the nation war scene's navigation elements on the window manager's screen anchors and
 * shows or hides them as one group. The return button calls leave on the scene manager by method
 * name. The reward button calls checkWinBattleReward on this object in the same way. The info
 * button uses event delegates. The reward and info buttons each open an entry of the
 * nationWarDialogs window. initialize must run before those dialog calls, because it stores the
 * window manager they use.
 */
using UnityEngine;

public class NationWarNaviBar : MonoBehaviour
{
    private DatabaseManager dbManager;
    private WindowManager windowManager;

    public UIIcon statusNaviBar;
    public ChatNaviBar chatNaviBar;
    public UIScreenButton returnBtn;
    public UIScreenButton checkWinBattleRewardBtn;
    public UILabel returnTitle;
    public UILabel checkWinBattleRewardTitle;
    public UIButton infoBtn;
    public NationWarTimeNaviBar timebar;

    public void initialize ( WindowManager windowManager )
    {
        dbManager = DatabaseManager.getRuntime ();
        this.windowManager = windowManager;

        // Each element is reparented to an anchor before its local position is set, so every
        // offset is relative to that corner or edge.
        statusNaviBar.transform.parent = windowManager.top;
        statusNaviBar.transform.localPosition = new Vector3 ( 0, -0.54f, -0.1f );

        chatNaviBar.transform.parent = windowManager.bottomLeft;
        chatNaviBar.transform.localPosition = Vector3.back * 0.1f;
        chatNaviBar.initialize ();

        returnBtn.transform.parent = windowManager.bottomRight;
        returnBtn.transform.localPosition = new Vector3 ( -0.45f, 0.45f, -0.1f );
        // The button is told which method to call by name, so these strings must keep matching the
        // method names on the target.
        returnBtn.target = NationWarSceneManager.getRuntime ().transform;
        returnBtn.methodName = "leave";

        checkWinBattleRewardBtn.transform.parent = windowManager.bottomRight;
        checkWinBattleRewardBtn.transform.localPosition = new Vector3 ( -1.35f, 0.45f ,-0.1f );
        checkWinBattleRewardBtn.target = transform;
        checkWinBattleRewardBtn.methodName = "checkWinBattleReward";

        returnTitle.GetComponent<TextMeshEx> ().setText ( dbManager.localeString ( "icons", "back" ) );
        checkWinBattleRewardTitle.GetComponent<TextMeshEx> ().setText ( dbManager.localeString ( "icons", "selfreward" ) );

        infoBtn.transform.parent = windowManager.topLeft;
        infoBtn.transform.localPosition = new Vector3 (0.28f, -0.27f, -0.1f);
        UIEventListener uiEvent = infoBtn.GetComponent<UIEventListener> ();
        // checkNationWarInfo takes a GameObject only to fit these delegate lists and ignores it.
        // Both tap and press-end are registered to it.
        uiEvent.OnTapDelegateList += checkNationWarInfo;
        uiEvent.OnPressEndDelegateList += checkNationWarInfo;

        timebar.transform.parent = windowManager.bottom;
        timebar.transform.localPosition = new Vector3 ( 0f, 0f, -0.1f );
        // The time bar is initialized only after it has been placed under the bottom anchor.
        timebar.initialize ();
    }

    public void show ()
    {
        statusNaviBar.show ();
        chatNaviBar.show ();
        returnBtn.show ();
        checkWinBattleRewardBtn.show ();
        infoBtn.show ();
        timebar.show ();
        returnTitle.show ();
        checkWinBattleRewardTitle.show ();
    }

    public void hide ()
    {
        statusNaviBar.hide ();
        chatNaviBar.hide ();
        returnBtn.hide ();
        checkWinBattleRewardBtn.hide ();
        infoBtn.hide ();
        timebar.hide ();
        returnTitle.hide ();
        checkWinBattleRewardTitle.hide ();
    }

    public void checkWinBattleReward ()
    {
        windowManager.open ( "nationWarDialogs", NationWarDialogs.NationWarDialogEntry.winBattleReward );
    }

    public void checkNationWarInfo ( GameObject go )
    {
        windowManager.open ( "nationWarDialogs", NationWarDialogs.NationWarDialogEntry.info );
    }
}
