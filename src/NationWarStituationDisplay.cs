/*
 * Shows one nation's standing in the battle situation bar: its name, total score in the nation's
 * colour, flag, background, ranking badge, and one icon per battle point it holds. updateInfo
 * stores the info it draws so that show can redraw it. The ranking button forwards the stored
 * nation id to the situation bar. initialize must run first, and updateInfo must have received
 * info before show is called.
 */
using UnityEngine;

public class NationWarStituationDisplay : UIIcon
{
    private DatabaseManager dbManager;
    private NationWarBattleSituationBar nationWarBattleSituationBar;

    private TextMeshEx title;
    private TextMeshEx score;
    private SpriteRenderer nationFlag;
    private SpriteRenderer nationBackgroung;
    private SpriteRenderer nationWarRanking;

    private UIScreenButton infoBtn;
    private UILabel infoTitle;

    public Sprite[] nationFlagsSprite;
    public Sprite[] nationBackgroundSprite;
    public Sprite[] nationIconSprite;
    public Sprite[] nationWarRankingSprite;
    public UIIcon[] nationIcon;

    public Color[] nationColor;

    private NationWarRankingInfo nationRankingInfo;

    public void initialize ( NationWarBattleSituationBar nationWarBattleSituationBar )
    {
        dbManager = DatabaseManager.getRuntime ();
        this.nationWarBattleSituationBar = nationWarBattleSituationBar;

        title = transform.Find ( "Title" ).GetComponent<TextMeshEx> ();
        score = transform.Find ( "Score" ).GetComponent<TextMeshEx> ();
        nationFlag = transform.Find ( "NationFlag" ).GetComponent<SpriteRenderer> ();
        nationBackgroung = transform.Find ( "NationBackground" ).GetComponent<SpriteRenderer> ();
        nationWarRanking = transform.Find ( "Ranking" ).GetComponent<SpriteRenderer> ();

        infoBtn = transform.Find ( "RankingInfo" ).GetComponent<UIScreenButton> ();
        // The button calls infoBtnPressed on this transform by method name.
        infoBtn.target = transform;
        infoBtn.methodName = "infoBtnPressed";

        infoTitle = infoBtn.transform.Find ( "title" ).GetComponent<UILabel> ();
        infoTitle.GetComponent<TextMeshEx> ().setText ( dbManager.localeString ( "icons", "ranking" ) );
    }

    public void updateInfo ( NationWarRankingInfo nationRankingInfo )
    {
        this.nationRankingInfo = nationRankingInfo;

        // nationID is zero-based, while the locale keys and ranking badges are one-based. nationID
        // 0 reads the key country1.
        title.setText ( dbManager.localeString ( "dialogs", "country" + ( nationRankingInfo.nationID + 1 ).ToString () ) );
        score.setText ( nationRankingInfo.nationTotalSrore.ToString () );
        // The colour, flag, background and icon arrays are all indexed by nationID, so each needs
        // one entry per nation.
        score.GetComponent<TextMesh> ().color = nationColor [ nationRankingInfo.nationID ];
        nationFlag.sprite = nationFlagsSprite [ nationRankingInfo.nationID ];
        nationBackgroung.sprite = nationBackgroundSprite [ nationRankingInfo.nationID ];
        // nationRanking starts at 1, so ranking 1 uses badge sprite 0.
        nationWarRanking.sprite = nationWarRankingSprite [ nationRankingInfo.nationRanking - 1 ];

        // The first nationBattlePointNum icons get the nation's icon sprite and the rest are
        // hidden. With four icons and two points, icons 0 and 1 show while 2 and 3 hide.
        for ( int i = 0; i < nationIcon.Length; i++ ) {
            if ( i < nationRankingInfo.nationBattlePointNum ) {
                nationIcon [ i ].GetComponent<SpriteRenderer> ().sprite = nationIconSprite [ nationRankingInfo.nationID ];
                nationIcon [ i ].show ();
            }
            else {
                nationIcon [ i ].hide ();
            }
        }
    }

    public override void show ()
    {
        updateInfo ( nationRankingInfo );
        infoBtn.show ();
        infoTitle.show ();
        base.show ();
    }

    public override void hide ()
    {
        // All battle point icons are hidden directly, because show re-runs updateInfo to decide
        // which ones reappear.
        foreach ( UIIcon ni in nationIcon ) {
            ni.hide ();
        }

        infoBtn.hide ();
        infoTitle.hide ();
        base.hide ();
    }

    public void infoBtnPressed ()
    {
        nationWarBattleSituationBar.checkRankingReward ( nationRankingInfo.nationID );
    }
}
