/*
 * Test harness that builds a result from inspector values and opens or closes the
 * BattleResultDialog with it. Awake creates a persistent Database object with its managers when
 * the scene lacks one, then initializes the DatabaseManager and the dialog. onOpenResult copies
 * the fields into a GameResultInfo and gift lists and passes them to the dialog.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResultTest : MonoBehaviour
{
    /// <summary>
    /// 通關結果
    /// </summary>
    private GameResultInfo gameResultInfo = new GameResultInfo();
    private List<ItemInfoObject> passGiftList = new List<ItemInfoObject>();
    private List<ItemInfoObject> firstPassGiftList = new List<ItemInfoObject>();
    /// <summary>
    /// Never filled in this class, so it reaches the dialog empty.
    /// </summary>
    private List<ItemInfoObject> plasGiftList = new List<ItemInfoObject>();

    private DatabaseManager dbm;
    private BattleResultDialog resultDialog;

    /// <summary>
    /// 1 = (窮弱菜雞) 隨機一隻恐龍
    /// 2 = (挑豐揀肥) 挑選一隻恐龍
    /// </summary>
    public int bonusID = -1;

    #region 測試用假資料
    public string playerName;
    public int playerLevel;
    public int coin;
    public int rank;

    public float dinoHP;
    public int dinoLevel;
    public int dinoSproteID;

    public bool gameResult;
    public int summonPoint;
    public int exp;

    public bool isAttack;

    public ItemInfoObject passGift1;
    public ItemInfoObject passGift2;
    public ItemInfoObject passGift3;
    public ItemInfoObject passGift4;

    public ItemInfoObject firstPassGift1;
    public ItemInfoObject firstPassGift2;
    public ItemInfoObject firstPassGift3;
    public ItemInfoObject firstPassGift4;

    #endregion

	// Use this for initialization
    void Awake()
    {
        GameObject database = GameObject.Find("Database");

        // Built only when no Database object exists, so this scene can run on its own;
        // DontDestroyOnLoad keeps it across scene loads.
        if (database == null)
        {
            database = new GameObject();
            database.name = "Database";
            database.AddComponent<DatabaseManager>();
            database.AddComponent<PeopleAtlasManager>().initialize();
            database.AddComponent<NPCatlasManager>().initialize();
            database.AddComponent<SystemDialog>().initialize();
            DontDestroyOnLoad(database);
        }

        dbm = database.GetComponent<DatabaseManager>();
        
        // Runs even when the Database object already existed before this scene.
        dbm.initialize();

        // Requires a scene object named BattleResultDialog carrying that component.
        resultDialog = GameObject.Find("BattleResultDialog").GetComponent<BattleResultDialog>();
        resultDialog.initialize();
	}

	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// 開啟通關總結
    /// </summary>
    public void onOpenResult()
    {
        updateGameResultInfo();
        updateGift();

        // The first-pass list always holds four entries here, so the plus list is never used; true
        // asks for the black placeholder on plus gifts.
        resultDialog.setResultInfo(gameResultInfo, passGiftList, firstPassGiftList, plasGiftList, true);
    }

    /// <summary>
    /// 關閉通關總結
    /// </summary>
    public void onCloseResult()
    {
        resultDialog.closeResult();
    }

    public void onAniComplete()
    {
        Debug.Log("ResultTest onAniComplete");
    }

    private void updateGameResultInfo()
    {
        gameResultInfo.playerName = playerName;
        gameResultInfo.playerLevel = playerLevel;
        gameResultInfo.coin = coin;
        gameResultInfo.rank = rank;

        gameResultInfo.dinoHP = dinoHP;
        gameResultInfo.dinoLevel = dinoLevel;
        // The inspector field dinoSproteID feeds dinoSpriteID.
        gameResultInfo.dinoSpriteID = dinoSproteID;

        gameResultInfo.gameResult = gameResult;
        gameResultInfo.summonPoint = summonPoint;
        gameResultInfo.exp = exp;
    }


    private void updateGift()
    {
        // Cleared first so repeated opens do not pile up entries; inspector fields left unset are
        // added as they are.
        passGiftList.Clear();
        firstPassGiftList.Clear();

        passGiftList.Add(passGift1);
        passGiftList.Add(passGift2);
        passGiftList.Add(passGift3);
        passGiftList.Add(passGift4);

        firstPassGiftList.Add(firstPassGift1);
        firstPassGiftList.Add(firstPassGift2);
        firstPassGiftList.Add(firstPassGift3);
        firstPassGiftList.Add(firstPassGift4);
    }

}
