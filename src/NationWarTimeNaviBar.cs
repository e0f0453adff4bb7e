/*
 * Keeps a nation war time bar current. Each frame it shows the time left until endTime, then a
 * ranking-check message for 1,800,000 ms (30 minutes) after endTime, then an ended message, and it
 * resizes the background box to fit the label. The refresh button, wired in initialize, reloads
 * nation war status in a coroutine and updates the scene. The button then stays greyed and
 * disabled for refreshTime seconds of frame time. initialize must run before Update, because
 * Update reads the database manager that initialize fetches.
 */
using UnityEngine;
using System.Collections;

public class NationWarTimeNaviBar : MonoBehaviour 
{
	DatabaseManager dbManager = null;
	NationWarSceneManager sceneManager = null;

	public SpriteRenderer box = null;
	public TextMeshEx timeLabel = null;
	public UIButton refreshBtn = null;
	
	private float timer = 0;
	private bool isRefresh = false;
	/// <summary>
	/// Cooldown in seconds, compared with accumulated Time.deltaTime.
	/// </summary>
	private float refreshTime = 10;
	
	public void initialize()
	{
		dbManager = DatabaseManager.getRuntime();
		sceneManager = NationWarSceneManager.getRuntime();
		
		refreshBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "friendList", "refresh"));
		
		UIEventListener listener = refreshBtn.transform.GetComponent<UIEventListener>();
		listener.OnTapDelegateList += refresh;
		listener.OnPressEndDelegateList += refresh;
	}
	
	void Update()
	{
		if (dbManager.nationWarSettings.endTime > DatabaseManager.now)
		{
			timeLabel.setText(dbManager.localeString("dialogs", "nationWar", "beforeEnd") + UILabel.getTimeLeftString(dbManager.nationWarSettings.endTime - DatabaseManager.now));
		}
		else if (dbManager.nationWarSettings.endTime + 1800000 > DatabaseManager.now)
		{
			timeLabel.setText(dbManager.localeString("dialogs", "nationWar", "endCheckRanking"));
			timeLabel.color = Color.red;
			// Once the war has ended the button is hidden every frame, so refreshing is only
			// possible during the war.
			refreshBtn.hide();
		}
		else
		{
			timeLabel.setText(dbManager.localeString("dialogs", "nationWar", "end"));
			timeLabel.color = Color.red;
			refreshBtn.hide();
		}
		
		if(isRefresh)
		{
			timer += Time.deltaTime;
			if (timer >= refreshTime)
				restRefreshButton();
		}
		
		// Label width plus 0.3 of padding, scaled against 3.84; for example, a label 3.54 wide
		// gives a width of 3.84 and an x scale of 1.
		float width = timeLabel.GetComponent<Renderer>().bounds.size.x + 0.3f;
		box.transform.localScale = new Vector3(width / 3.84f, 1.5f, 1);
	}
	
	void refresh(GameObject go)
	{
		// Both tap and press-end call this method. StartCoroutine runs disableRefreshButton at
		// once, so a second call from the same touch is ignored.
		if (isRefresh)
			return;
		
		StartCoroutine(getNationWarData());
	}
	
	void restRefreshButton()
	{
		timer = 0;
		refreshBtn.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
		refreshBtn.transform.Find("Label").GetComponent<UILabel>().color = new Color(1, 1, 1, 1);
		refreshBtn.enabled = true;
		isRefresh = false;
	}
	
	void disableRefreshButton()
	{
		refreshBtn.GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f, 1);
		refreshBtn.transform.Find("Label").GetComponent<UILabel>().color = new Color(0.5f, 0.5f, 0.5f, 1);
		refreshBtn.enabled = false;
		isRefresh = true;
	}
	
	IEnumerator getNationWarData()
	{
		// Disabling first sets isRefresh, so the cooldown timer runs while the request is still in
		// progress.
		disableRefreshButton();
		SystemDialog.showConnectingSplash();
		
		yield return StartCoroutine(dbManager.readNationWarStatus());
	
		SystemDialog.hideConnectingSplash();
		
		sceneManager.updateScene();
	}
	
	public void show()
	{
		box.enabled = true;
		timeLabel.GetComponent<UILabel>().show();
	}
	
	public void hide()
	{
		box.enabled = false;
		timeLabel.GetComponent<UILabel>().hide();
	}
}
