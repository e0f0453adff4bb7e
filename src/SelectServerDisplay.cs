/*
 * Shows one server row's name and reports a tap by setting the owning SelectServerPanel's
 * showServerInfo. Every frame it compares its own info with that field to choose the highlighted
 * or plain look, so a tap moves the highlight on all rows at once. initialize must receive the
 * panel before the row is shown.
 */
using UnityEngine;

public class SelectServerDisplay : UIIcon
{
    [Header("---- Resources ------------------------------------")]

    public UILabel nameLabel;
    public UIIcon selectBG;
    public UIIcon unSelectBG;

    private SelectServerPanel selectServerPanel;

    private string serverName;

    private GameServerInfoObject _serverInfo;

    /// <summary>
    /// Setting the info updates the label at once; null clears it to an empty name.
    /// </summary>
    public GameServerInfoObject serverInfo
    {
        get
        {
            return _serverInfo;
        }
        set
        {
            _serverInfo = value;
            if (_serverInfo != null)
            {
                setName(value.name);
            }
            else
            {
                setName(string.Empty);
            }
        }
    }

    public void initialize(SelectServerPanel selectServerPanel)
    {
        this.selectServerPanel = selectServerPanel;

        UIEventListener listener = transform.GetComponent<UIEventListener>();

        listener.OnTapDelegateList += selected;
        listener.OnPressEndDelegateList += selected;
    }

    /// <summary>
    /// While shown, serverInfo must be non-null, since Equals is called on it. The matching row
    /// hides its unselected background and uses black text; every other row shows it with white
    /// text.
    /// </summary>
    void Update()
    {
        if (!isHiding())
        {
            if (serverInfo.Equals(selectServerPanel.showServerInfo))
            {
                unSelectBG.hide();
                nameLabel.GetComponent<TextMeshEx>().color = Color.black;
            }
            else
            {
                unSelectBG.show();
                nameLabel.GetComponent<TextMeshEx>().color = Color.white;
            }
        }
    }

    /// <summary>
    /// Changes only the highlight. The panel commits it when its select button is pressed.
    /// </summary>
    public void selected(GameObject go)
    {
        selectServerPanel.showServerInfo = serverInfo;
    }

    private void setName(string name)
    {
        serverName = name;
        nameLabel.GetComponent<TextMeshEx>().setText(serverName);
    }

    public override void setCutoff(bool _cutoff, Vector4 _cutoffArea)
    {
        nameLabel.setCutoff(_cutoff, _cutoffArea);

        selectBG.setCutoff(_cutoff, _cutoffArea);
        unSelectBG.setCutoff(_cutoff, _cutoffArea);
        base.setCutoff(_cutoff, _cutoffArea);
    }
}
