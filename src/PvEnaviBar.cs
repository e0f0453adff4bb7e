/*
 * Controls the PvE navigation overlay: chapter title, left and right arrows, and a return button.
 * initialize moves these into the window manager's screen anchors and points each button at the
 * PvEcaveScene by method name: "move" with 1 for left and 0 for right, and "leave" for return. The
 * arrows are shown only when the scene reports a neighbouring map as available. initialize must
 * run before show or hide because it caches the title label.
 */
using UnityEngine;


public class PvEnaviBar : MonoBehaviour
{
    private PvEcaveScene pveCaveScene;

    public Transform titleBar;
    private TextMeshEx titleLabel;

    public UIScreenButton leftBtn;
    public UIScreenButton rightBtn;
    public UIScreenButton returnBtn;

    public void initialize(WindowManager windowManager)
    {
        GameObject runtimeObj = GameObject.Find("PvEcaveScene");
        if (runtimeObj != null)
            this.pveCaveScene = runtimeObj.GetComponent<PvEcaveScene>();

        // title bar
        this.titleBar.parent = windowManager.top;
        this.titleBar.localPosition = new Vector3(0f, -0.95f, 0f);
        this.titleLabel = this.titleBar.Find("Title").GetComponent<TextMeshEx>();

        // left button
        this.leftBtn.transform.parent = windowManager.left;
        this.leftBtn.transform.localPosition = new Vector3(0f, -1f, -2f);
        // The buttons target the found scene, so the "PvEcaveScene" object must exist when this
        // runs.
        this.leftBtn.target = this.pveCaveScene.transform;
        this.leftBtn.methodName = "move";
        this.leftBtn.parameter = 1f;

        // right button
        this.rightBtn.transform.parent = windowManager.right;
        this.rightBtn.transform.localPosition = new Vector3(0f, -1f, -2f);
        this.rightBtn.target = this.pveCaveScene.transform;
        this.rightBtn.methodName = "move";
        this.rightBtn.parameter = 0f;

        // return button
        this.returnBtn.transform.parent = windowManager.topRight;
        this.returnBtn.transform.localPosition = new Vector3(-0.45f, -0.45f, -2f);
        this.returnBtn.target = this.pveCaveScene.transform;
        this.returnBtn.methodName = "leave";
        this.returnBtn.parameter = 0f;

        this.hide();
    }

    /// <summary>
    /// Called from PvEcaveScene.setFocus after each focus change, so the arrows follow mapFocus.
    /// </summary>
    public void updateInfo()
    {
        if (this.pveCaveScene.isNxtMapAvailable())
            this.rightBtn.show();
        else
            this.rightBtn.hide();

        if (this.pveCaveScene.isPrvMapAvailable())
            this.leftBtn.show();
        else
            this.leftBtn.hide();
    }

    public void show()
    {
        this.updateInfo();

        this.titleBar.GetComponent<SpriteRenderer>().enabled = true;
        this.titleLabel.renderer.enabled = true;

        this.returnBtn.show();
    }

    public void hide()
    {
        this.leftBtn.hide();
        this.rightBtn.hide();

        this.titleBar.GetComponent<SpriteRenderer>().enabled = false;
        this.titleLabel.renderer.enabled = false;

        this.returnBtn.hide();
    }
}
