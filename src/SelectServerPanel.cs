/*
 * Server picker that holds two choices: selectServerInfo is the committed server and
 * showServerInfo the one rows highlight. updateInfo hands the list to the scroll adder and resets
 * both choices to the user's server. waitPlayerSelectServer is a coroutine that waits for select
 * or cancel, then commits or reverts the highlight.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SelectServerPanel : UIIcon
{
    [Header("---- Resources ------------------------------------")]
    public UIButton selectButton;
    public UIButton cancelButton;
    public SelectServerScrollAdder selectServerScrollAdder;

    public GameServerInfoObject selectServerInfo;
    public GameServerInfoObject showServerInfo;

    private List<GameServerInfoObject> serverInfoList = new List<GameServerInfoObject>();

    public void initialize()
    {
        // The adder passes this panel to every row it creates, so it must be set before
        // updateInfo.
        selectServerScrollAdder.initializingAdder(this);
        hide();
    }

    public void updateInfo(List<GameServerInfoObject> serverInfos, GameServerInfoObject userSelectInfo)
    {
        serverInfoList.Clear();
        serverInfoList.AddRange(serverInfos);

        selectServerScrollAdder.setServerInfo(serverInfos);
        selectServerScrollAdder.updateInfo();

        selectServerInfo = userSelectInfo;
        showServerInfo = userSelectInfo;
    }

    public override void show()
    {
        base.show();
        selectServerScrollAdder.updateInfo();
    }

    public override void hide()
    {
        base.hide();
    }

    /// <summary>
    /// Select is checked first, so if both buttons fired before the same check, the highlight is
    /// committed. On exit it clears every tap and press-end handler on both buttons, not only those
    /// added here, so the next call starts with empty lists.
    /// </summary>
    public IEnumerator waitPlayerSelectServer()
    {
        UIEventListener uie = selectButton.GetComponent<UIEventListener>();
        CoroutineUtility.Trigger pressSelected = new CoroutineUtility.Trigger();
        uie.OnTapDelegateList += delegate(GameObject s) { pressSelected.turnOn(); };
        uie.OnPressEndDelegateList += delegate(GameObject s) { pressSelected.turnOn(); };

        uie = cancelButton.GetComponent<UIEventListener>();
        CoroutineUtility.Trigger pressCanceled = new CoroutineUtility.Trigger();
        uie.OnTapDelegateList += delegate(GameObject s) { pressCanceled.turnOn(); };
        uie.OnPressEndDelegateList += delegate(GameObject s) { pressCanceled.turnOn(); };

        while (true)
        {
            if (pressSelected.isOn())
            {
                selectServerInfo = showServerInfo;
                break;
            }
            else if (pressCanceled.isOn())
            {
                showServerInfo = selectServerInfo;
                break;
            }

            yield return null;
        }

        uie = selectButton.GetComponent<UIEventListener>();
        uie.OnTapDelegateList.Clear();
        uie.OnPressEndDelegateList.Clear();

        uie = cancelButton.GetComponent<UIEventListener>();
        uie.OnTapDelegateList.Clear();
        uie.OnPressEndDelegateList.Clear();

        yield break;
    }
}
