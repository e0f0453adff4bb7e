/*
 * Makes one stage button on a chapter map. updateInfo picks its sprites from the stage's order
 * relative to the current stage and shows stars from the tribe's progress array. A tap or
 * press-end starts PvEcaveScene.selectStage with this button's stage name.
 */
using UnityEngine;

/// <summary>
/// PvE stage button
/// </summary>
public class PvEstageButtons : UIButton
{
    private DatabaseManager dbManager;
    private PvEcaveScene pveCaveScene;

    private SpriteRenderer spriteRenderer;

    public int stageID;
    public SpriteRenderer[] stars;

    public Sprite stageNormal;
    public Sprite stageNormalDown;
    public Sprite stageNow;
    public Sprite stageNowDown;

    protected override void Awake()
    {
        base.Awake();
        this.dbManager = DatabaseManager.getRuntime();
        // Expects the PvEcaveScene on the grandparent, which is the map's parent.
        this.pveCaveScene = this.transform.parent.parent.GetComponent<PvEcaveScene>();

        this.spriteRenderer = this.GetComponent<SpriteRenderer>();
        UIEventListener listener = this.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += this.onButtonPress;
        listener.OnPressEndDelegateList += this.onButtonPress;
    }

    /// <summary>
    /// The current stage uses the "now" sprites and earlier stages the normal ones. Later stages
    /// have their button component disabled and keep their existing sprite.
    /// </summary>
    public void updateInfo(int lastStageID)
    {
        if (this.stageID == lastStageID)
        {
            this.spriteRenderer.sprite = this.stageNow;
            this.normal = this.stageNow;
            this.pressed = this.stageNowDown;
            this.enabled = true;
        }
        else if (this.stageID < lastStageID)
        {
            this.spriteRenderer.sprite = this.stageNormal;
            this.normal = this.stageNormal;
            this.pressed = this.stageNormalDown;
            this.enabled = true;
        }
        else
        {
            this.enabled = false;
        }

        // pveProgress is indexed by stageID - 1. Stars by value: 1 shows the first, 2 the first
        // and second, 3 the first and third, and 4 all three.
        int starLevel = this.dbManager.tribeInfo.pveProgress[this.stageID - 1];
        this.stars[0].enabled = starLevel > 0;
        this.stars[1].enabled = starLevel == 2 || starLevel == 4;
        this.stars[2].enabled = starLevel > 2;
    }

    public void onButtonPress(GameObject go)
    {
        this.StartCoroutine(this.pveCaveScene.selectStage(Stage.toStageName(this.stageID)));
    }
}
