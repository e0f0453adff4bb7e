/*
 * Shows one opponent's result card after an automatic nation war battle. It fills the dino icon,
 * the opponent's country marks, level, portrait and name, plus the win or lose artwork, from the
 * public data fields, then runs or freezes its Animator. initialize must run first, since it
 * fetches the database and Animator and leaves the card hidden. Callers set selectedDinoID, win,
 * opponent and opponentTribe before show, because show reads them again through updateInfo every
 * time.
 */
using UnityEngine;

public class NationWarAutoCombatResultDisplay : UIIcon
{
    private DatabaseManager dbManager;

    [Header("---- Component Handlers ---------------------------")]
    public SpriteRenderer attackDinoIcon;
    public UIIcon fbPlayerIcon;
    public UIIcon nonFbPlayerIcon;
    public SpriteRenderer countryMark;
    public UILabel levelLabel;
    public SpriteRenderer realCountryMark;
    public TextMeshEx playerName;
    public SpriteRenderer background;
    public SpriteRenderer resultIcon;
    public SpriteRenderer resultShadow;

    private Animator anim;
    /// <summary>
    /// Hash of the clip name, computed once in initialize so hide can rewind the clip by hash.
    /// </summary>
    private int clipNameHash;

    [Header("---- Resources ------------------------------------")]
    public Sprite winIcon;
    public Sprite winShadow;
    public Sprite winBackground;
    public Sprite loseIcon;
    public Sprite loseShadow;
    public Sprite loseBackground;

    [Header("---- Data -----------------------------------------")]
    public int selectedDinoID;
    public bool win;
    public PvPSetInfoObject opponent;
    public TribalInfoObject opponentTribe;

    public void initialize()
    {
        dbManager = DatabaseManager.getRuntime();

        anim = GetComponent<Animator>();
        clipNameHash = Animator.StringToHash("NationWarAutoCombatResultDisplay");

        hide();
    }

    void updateInfo()
    {
        // If either opponent object is missing, the method returns before touching any sprite, so
        // the card keeps whatever it showed last.
        if(opponent==null || opponentTribe==null)
        {
            return;
        }
        // Find returns null when no dino in the tribe has selectedDinoID, and the next line reads
        // myDino.curSkin.
        DinoDynamicInfoObject myDino = dbManager.tribeInfo.dinos.Find(delegate (DinoDynamicInfoObject x) { return x.id == selectedDinoID; });

        // The skin number is padded to five digits, e.g. 42 becomes "00042".
        attackDinoIcon.sprite = Resources.Load<Sprite>("Dino/Icons/DinoPick_No" + myDino.curSkin.ToString("00000"));
        countryMark.sprite = Resources.Load<Sprite>("Totem/Textures/CountryMark_" + opponentTribe.country);
        levelLabel.text = opponentTribe.tribalLevel.ToString();

        realCountryMark.sprite = Resources.Load<Sprite>("UI/MenuDialog/Textures/Country/" + opponent.memberCountryName);
        // Resources.Load gives null when no sprite exists for the member's country name, so the
        // Secret sprite is used instead.
        if(realCountryMark.sprite == null)
        {
            realCountryMark.sprite = Resources.Load<Sprite>("UI/MenuDialog/Textures/Country/Secret");
        }

        // Image URLs are fetched asynchronously and the callback sets the sprite later, so the
        // icon can be shown before its picture arrives.
        if (opponent.img.Contains("https://"))
        {
            dbManager.socialHub.getFBimage(opponent.img, image =>
            {
                fbPlayerIcon.GetComponent<SpriteRenderer>().sprite = image;
            });
            fbPlayerIcon.show();
            nonFbPlayerIcon.hide();
        }
        else
        {
            // The totem photo ID is padded to three digits, e.g. 7 becomes "007".
            nonFbPlayerIcon.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Totem/Textures/TotemTop_" + opponentTribe.photoID_Totem.ToString("000"));
            fbPlayerIcon.hide();
            nonFbPlayerIcon.show();
        }
        playerName.setText(opponent.memberName);

        if(win)
        {
            background.sprite = winBackground;
            resultIcon.sprite = winIcon;
            resultShadow.sprite = winShadow;
        }
        else
        {
            background.sprite = loseBackground;
            resultIcon.sprite = loseIcon;
            resultShadow.sprite = loseShadow;
        }
    }

    public override void show()
    {
        updateInfo();
        anim.speed = 1f;
        base.show();
    }

    public override void hide()
    {
        // Rewinding layer 0 to normalized time 0 and setting speed 0 freezes the clip on its first
        // frame until show sets speed back to 1.
        anim.Play(clipNameHash, 0, 0.0f);
        anim.speed = 0f;
        base.hide();
    }
}
