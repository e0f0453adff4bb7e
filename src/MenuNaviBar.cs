/*
 * Runs a three-button navigation bar (menu, missions, store) with localized titles and two
 * notification badges. initialize must run first: it finds the managers, points each button at a
 * method of this object and sets the titles. Update keeps the badges current, show and hide switch
 * everything together, and the open methods launch dialog windows.
 */
using UnityEngine;

public class MenuNaviBar :　MonoBehaviour
{

	MissionCenter missionCenter;
	WindowManager windowManager;
	DatabaseManager dbManager;

	public UIScreenButton menuBtn, missionBtn, storeBtn;

	public SpriteRenderer menuNotification;
	public SpriteRenderer missionNotification;

	public UILabel menuTitle;
	public UILabel missionTitle;
	public UILabel storeTitle;
	
	//You can use this function to initialize components that are not serializable. (It will be called before other methods)
	public void initialize ()
	{
		missionCenter = GameObject.Find ("Database").GetComponent<MissionCenter> ();
		windowManager = WindowManager.getRuntime();
		dbManager = DatabaseManager.getRuntime ();

		menuBtn.target = this.transform;
		// Each methodName matches one of the open methods below, so renaming a method means
		// changing its string here too.
		menuBtn.methodName = "openMenuDialog";

		missionBtn.target = this.transform;
		missionBtn.methodName = "openMissionDialog";

		storeBtn.target = this.transform;
		storeBtn.methodName = "openStoreDialog";

		menuTitle.GetComponent<TextMeshEx>().setText(dbManager.localeString("icons", "mainmenu"));
		missionTitle.GetComponent<TextMeshEx>().setText(dbManager.localeString("icons", "mission"));
		storeTitle.GetComponent<TextMeshEx>().setText(dbManager.localeString("icons", "shop"));
	}

	void Update ()
	{
		// The null check skips the badge refresh in any frame before initialize has run.
		if (missionCenter != null) 
		{
			// The badge is forced off while the button's renderer is disabled, so the state set by
			// hide lasts across frames.
			missionNotification.enabled = missionBtn.renderer.enabled ? missionCenter.isAnythingFinished() : false;
		}

		if (dbManager != null) 
		{
			menuNotification.enabled = menuBtn.renderer.enabled ? dbManager.tribeInfo.isCraftDinosAvaliable(dbManager) : false;
		}



	}

	public void show()
	{
		menuBtn.show ();
		// Setting the badges here makes them correct at once instead of on the next Update; unlike
		// Update, this needs initialize to have run.
		menuNotification.enabled = dbManager.tribeInfo.isCraftDinosAvaliable (dbManager);
		
		missionBtn.show ();
		missionNotification.enabled = missionCenter.isAnythingFinished ();
		
		storeBtn.show ();
		
		menuTitle.show ();
		missionTitle.show ();
		storeTitle.show ();
	}

	public void hide()
	{
		menuBtn.hide ();
		menuNotification.enabled = false;

		missionBtn.hide ();	
		missionNotification.enabled = false;

		storeBtn.hide ();	

		menuTitle.hide ();
		missionTitle.hide ();
		storeTitle.hide ();	
	}

	public void openMenuDialog ()
	{
		windowManager.open ("menuDialogs", MenuDialogs.MenuDialogEntry.main);
	}
	
	public void openMissionDialog ()
	{
		windowManager.open ("menuDialogs", MenuDialogs.MenuDialogEntry.mission);
	}

	public void openStoreDialog ()
	{
		AnalyticsManager.clickEvent ("ShopNav");
		windowManager.open ("storeDialogs", global::StoreDialogs.StoreDialogEntry.shop);
	}



}
