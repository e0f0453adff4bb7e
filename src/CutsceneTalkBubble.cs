/*
 * Fills the cutscene dialogue box with a localized speaker name, the line text and an optional
 * icon. It sizes the text around the measured width of the speaker name. initialize must run
 * before setLine so the database manager is cached, and it passes the player on to the next
 * button.
 */
using UnityEngine;


public class CutsceneTalkBubble : UIIcon
{
    private DatabaseManager dbManager;

    [Header("---- Components -----------------------------------")]
    public TextMeshEx lineSpeaker;
    public TextMeshEx lineText;
    public SpriteRenderer lineIcon;
    public CutsceneNextButton nxtBtn;

    [Header("---- Settings -------------------------------------")]
    public float lineWidth = 7.8f;

    public void initialize(CutscenePlayer cutscenePlayer = null)
    {
        this.dbManager = DatabaseManager.getRuntime();

        this.nxtBtn.initialize(cutscenePlayer);
    }

    /// <summary>
    /// Speaker and text share one position. With lineWidth 7.8 and a speaker width of 1.2, x is
    /// -3.9 + 1.2 = -2.7 and the text width is 7.8 + 0.16 - 1.2 = 6.76.
    /// </summary>
    public void setLine(CutsceneLine line)
    {
        this.lineSpeaker.setText(this.dbManager.localeString("NPC", "name", "color", line.speaker));
        float speakerWidth = this.lineSpeaker.GetComponent<Renderer>().bounds.size.x;
        this.lineSpeaker.transform.localPosition = new Vector3(
            - this.lineWidth / 2 + speakerWidth,
            0.36f,
            -0.1f
        );

        this.lineText.transform.localPosition = new Vector3(
            - this.lineWidth / 2 + speakerWidth,
            0.36f,
            - 0.1f
        );
        this.lineText.width = this.lineWidth + 0.16f - speakerWidth;
        // Every "<userid>" in the line is replaced by the player's name.
        this.lineText.setText(line.text.Replace("<userid>", this.dbManager.userInfo.name));

        // Without an icon name the sprite stays as hide left it, which is null.
        if(!string.IsNullOrEmpty(line.icon))
        {
            this.lineIcon.sprite = Resources.Load<Sprite>("PvE/CutsceneActors/Icons/" + line.icon);
        }
    }

    /// <summary>
    /// Clears the icon so a later line without one shows none, and hides the next button along with
    /// the box.
    /// </summary>
    public override void hide()
    {
        this.lineIcon.sprite = null;
        this.nxtBtn.hide();
        base.hide();
    }
}
