/*
 * Shows a house's produce-editing dialog. initialize links the cancel and back buttons to the
 * parent HouseDialogs exit and back actions, then starts hidden. open loads the house into the
 * edit page, records its type, clears its unlock hint flag and shows the dialog. show then calls
 * updateInfo, which turns on the background for the stored type and refreshes the edit page.
 */
using UnityEngine;

public class ProduceHouseDialog : UIDialog
{
    private DatabaseManager dbManager;
    public ProduceEditPage editPage;
    private HouseDialogs houseDialogs;
    public UIIcon apiaryBg;
    public UIIcon gatheringCampBg;
    public UIIcon farmHouseBg;

    int houseType;

    public override void initialize()
    {
        dbManager = DatabaseManager.getRuntime();
        // The dialog's parent must carry a HouseDialogs component, since the edit page and both
        // buttons use it.
        houseDialogs = transform.parent.GetComponent<HouseDialogs>();
        editPage.initialize(houseDialogs);

        UIEventListener cancelButton = transform.Find("ButtonCancel").GetComponent<UIEventListener>();
        // Both tap and press-end fire the same exit action, so either gesture closes the dialog.
        cancelButton.OnTapDelegateList += houseDialogs.exit.turnOn;
        cancelButton.OnPressEndDelegateList += houseDialogs.exit.turnOn;
        //返回
        UIEventListener backButton = transform.Find("ButtonBack").GetComponent<UIEventListener>();
        backButton.OnTapDelegateList += houseDialogs.back.turnOn;
        backButton.OnPressEndDelegateList += houseDialogs.back.turnOn;

        hide();
    }

    public void open(bool animated, House house)
    {
        editPage.setData(house);
        // houseType must be set before show, because updateInfo reads it to pick the background.
        houseType = house.type;

		//如果那塊土地上建立房子後還沒提示過，則提示
		if(dbManager.isShowHouseUnlockHint(house.id)){
			// The flag is cleared and saved through updateMemberData, so this hint branch is
			// skipped on later opens of the same house.
			dbManager.houseNewSpaceUnlockHint[house.id] = false;
			dbManager.updateMemberData();
		}

        show();

        if (animated)
        {
            gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
            SFXspeaker.play(gameObject, "SE_Fuse", 0.5f);
        }
    }

    public void updateInfo()
    {
        // 調整背景
        if (houseType == (int)HouseType.apiary)
        {
            apiaryBg.show();
        }
        else if (houseType == (int)HouseType.gatheringCamp)
        {
            gatheringCampBg.show();
        }
        else if (houseType == (int)HouseType.farmhouse)
        {
            farmHouseBg.show();
        }

        editPage.updateInfo();
    }

    public void close()
    {
        hide();
    }

    /// <summary>
    /// All three backgrounds are hidden here, so after the next show only the one for the current
    /// house type is visible.
    /// </summary>
    public override void hide(){
        apiaryBg.hide();
        gatheringCampBg.hide();
        farmHouseBg.hide();
        base.hide();
    }

    public override void show()
    {
        base.show();
        updateInfo();
    }
}
