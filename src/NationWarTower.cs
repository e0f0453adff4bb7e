/*
 * Shows the nation war tower according to the schedule in nationWarSettings. A blimp animation is
 * scrubbed by normalized time blimpPos: 0 before the start, moving toward 0.5 during the war and
 * toward 1 after it. The guard's isHiding flag follows the same phase. A countdown sign shows days
 * or time left, then a results message for 1,800,000 ms after the end, then a wait message.
 * Tapping opens the NationWar scene for tribal level 15 or above, during the war or after the
 * results window, and re-reads status first if the last read is more than 30,000 ms old.
 */
using UnityEngine;
using System.Collections;


public class NationWarTower : MonoBehaviour 
{
	DatabaseManager dbManager = null;
	CameraControl cameraCtrl = null;

	[Header("---- Component Handlers ---------------------------")]
	public Transform tower = null;
	public UIIcon countDownSign = null;
	public TextMeshEx countDownText = null;
	public Animator blimp = null;
	public Animator guard = null;
	
	int blimpPosAnimHash;
	int guardStateHash;
	
	[Header("---- Movements ------------------------------------")]
	[Range(0f,1f)]
	public float blimpPos = 0;
	public bool guardIsHiding = false;
	/// <summary>
	/// Seconds needed to cover the full 0 to 1 range; with 30, moving from 0 to 0.5 takes 15
	/// seconds.
	/// </summary>
	public float animationLength = 30.0f;
	
	public void initialize () 
	{
		dbManager = DatabaseManager.getRuntime();
		cameraCtrl = CameraControl.getRuntime();

		GetComponent<HouseBumper>().initialize(tower);
		
		// initialize jumps straight to the phase's end position; only Update animates between
		// positions.
		if (DatabaseManager.now < dbManager.nationWarSettings.startTime)
		{
			blimpPos = 0;
			guardIsHiding = true;
		}
		else if (DatabaseManager.now < dbManager.nationWarSettings.endTime)
		{
			blimpPos = 0.5f;
			guardIsHiding = false;
		}
		else
		{
			blimpPos = 1f;
			guardIsHiding = false;
		}
		
		blimpPosAnimHash = Animator.StringToHash ("BlimpPosition");
		// Playing the state at normalized time blimpPos on layer -1 sets the animation frame
		// directly.
		blimp.Play( blimpPosAnimHash, -1, blimpPos );
		
		guardStateHash = Animator.StringToHash ("isHiding");
		guard.SetBool(guardStateHash, guardIsHiding);
		
		UIEventListener listener = GetComponent<UIEventListener>();
		listener.OnTapDelegateList += openNationWar;
		listener.OnPressEndDelegateList += openNationWar;
	}
	
	void Update()
	{
		if(DatabaseManager.now < dbManager.nationWarSettings.startTime)
		{
			blimpPos = 0;
			guardIsHiding = true;
		}
		else if (DatabaseManager.now < dbManager.nationWarSettings.endTime)
		{
			if (blimpPos < 0.5f)
			{
				// Example: with a deltaTime of 0.02 and a length of 30, blimpPos grows by about
				// 0.00067 per frame and stops at 0.5.
				blimpPos = Mathf.Clamp(blimpPos + Time.deltaTime/animationLength, 0, 0.5f);
			}
			guardIsHiding = false;
		}
		else
		{
			if (blimpPos < 1)
			{
				// The lower bound of 0.5 moves a blimp still short of the midpoint up to at least
				// 0.5 once the war has ended.
				blimpPos = Mathf.Clamp(blimpPos + Time.deltaTime/animationLength, 0.5f, 1);
			}
			guardIsHiding = true;
		}
		
		blimp.Play( blimpPosAnimHash, -1, blimpPos );
		guard.SetBool(guardStateHash, guardIsHiding);
		
		if (DatabaseManager.now > dbManager.nationWarSettings.startTime && DatabaseManager.now < dbManager.nationWarSettings.endTime)
		{
			countDownSign.hide();
		}
		else if (DatabaseManager.now < dbManager.nationWarSettings.startTime)
		{
			// Multiplying the millisecond difference by 10,000 converts it to TimeSpan ticks.
			// Example: 36 hours gives Days = 1, so the time-left string is used; only two or more
			// whole days use the day format.
			System.TimeSpan time = new System.TimeSpan((dbManager.nationWarSettings.startTime - DatabaseManager.now) * 10000);
			if (time.Days > 1)
			{
				countDownText.setText(string.Format(dbManager.localeString("dialogs", "nationWar", "towerCountdown"), time.Days));
			}
			else
			{
				countDownText.setText(UILabel.getTimeLeftString(dbManager.nationWarSettings.startTime - DatabaseManager.now));
			}
			countDownSign.show();
		}
		else if (DatabaseManager.now < dbManager.nationWarSettings.endTime + 1800000)
		{
			countDownText.setText(dbManager.localeString("dialogs", "nationWar", "towerResulting"));
			countDownSign.show();
		}
		else
		{
			countDownText.setText(dbManager.localeString("dialogs", "nationWar", "towerWaitForNextTime"));
			countDownSign.show();
		}
	}
	
	public void openNationWar(GameObject go)
	{
		if (dbManager.tribeInfo.tribalLevel < 15)
		{
			StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "nationWar", "towerLevelLimit"),string.Empty));
		}
		else if ((dbManager.nationWarSettings.startTime < DatabaseManager.now && DatabaseManager.now < dbManager.nationWarSettings.endTime) || dbManager.nationWarSettings.endTime + 1800000 < DatabaseManager.now)
		{
			// Starting by name lets StopCoroutine cancel an earlier run, so two taps do not load
			// the scene twice.
			StopCoroutine("openNationWarAnim");
			StartCoroutine("openNationWarAnim");
		}
	}
	
	IEnumerator openNationWarAnim()
	{
		if (DatabaseManager.now - NationWarSceneManager.lastReadNationWarTime > 30000)
		{
			SystemDialog.showConnectingSplash();
			yield return StartCoroutine(dbManager.readNationWarStatus());
			NationWarSceneManager.lastReadNationWarTime = DatabaseManager.now;
			SystemDialog.hideConnectingSplash();
		}
		
		// Music is stopped only when the BGM setting is on.
		if (dbManager.gameSettings.bgm)
			cameraCtrl.GetComponent<BGMspeaker>().stop();
		
		yield return StartCoroutine(cameraCtrl.fadeOut());
		
		LoadingScreen.loadNextScene("NationWar");
	}
}
