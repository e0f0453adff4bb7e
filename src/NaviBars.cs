/*
 * Places the HUD bars under the window manager's screen-corner anchors, each slightly in front at
 * local z -0.1, and initializes them. show and hide then act on all of them together. The mission
 * guide bar is created from its prefab under the slider panel, so it moves with that panel. The
 * toast bar is optional and skipped when unassigned.
 */
using UnityEngine;

public class NaviBars : MonoBehaviour {

	public ChatNaviBar chatNaviBar;
	public PositionNaviBar positionNaviBar;
	public EventNaviBar eventNaviBar;	
	public SLGsliderPanel slgSliderPanel;
    public StoreNaviBar storeNaviBar;
	public MissionGuideBar missionGuideBar;
    public ToastNaviBar toastNaviBar;

	public void initialize(WindowManager windowManager, TribalManager tribalManager)
	{
        // Reparenting keeps the world position, so the local position is set afterwards to pin
        // each bar to its corner.
        chatNaviBar.transform.parent = windowManager.bottomLeft;
        chatNaviBar.transform.localPosition = Vector3.back * 0.1f;
		chatNaviBar.initialize();
		
		positionNaviBar.transform.parent = windowManager.bottomLeft;
        positionNaviBar.transform.localPosition = Vector3.back * 0.1f;
		positionNaviBar.initialize(tribalManager);
		
		eventNaviBar.transform.parent = windowManager.bottomRight;
        eventNaviBar.transform.localPosition = Vector3.back * 0.1f;
		eventNaviBar.initialize(tribalManager);

		slgSliderPanel.transform.parent = windowManager.topLeft;
		slgSliderPanel.transform.localPosition = Vector3.back * 0.1f;
		slgSliderPanel.initialize();

        storeNaviBar.transform.parent = windowManager.topRight;
        storeNaviBar.transform.localPosition = Vector3.back * 0.1f;
        storeNaviBar.initialize();

        // Sits at offset (0.9, -1, -0.1) from the slider panel. It is created here rather than
        // assigned, so initialize must run before show or hide.
        missionGuideBar = MissionGuideBar.Create(slgSliderPanel.transform, new Vector3(0.9f, -1, 0) + Vector3.back * 0.1f);
        missionGuideBar.initialize(tribalManager);

		if (toastNaviBar != null)
		{
			toastNaviBar.transform.parent = windowManager.bottomRight;
			toastNaviBar.transform.localPosition = Vector3.back * 0.1f;
			toastNaviBar.initialize();
		}
  }

	public void show()
	{
		chatNaviBar.show();
		positionNaviBar.show();
		eventNaviBar.show();
		slgSliderPanel.show();
        storeNaviBar.show();
        missionGuideBar.show();
		if (toastNaviBar != null)
		{
			toastNaviBar.show();
		}
	}

	public void hide()
	{
		chatNaviBar.hide();
		positionNaviBar.hide();
		eventNaviBar.hide();
		slgSliderPanel.hide();
        storeNaviBar.hide();
        missionGuideBar.hide();
		if (toastNaviBar != null)
		{
			toastNaviBar.hide();
		}
	}
}
