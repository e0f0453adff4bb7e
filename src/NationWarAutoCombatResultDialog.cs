/*
 * Shows the results of one nation-war station's auto battles. open fills each result display with
 * its chosen dino, win flag and opponent data, then runs a timed reveal: darken the screen, play a
 * loading animation, show the displays one at a time, then show the OK button. It then waits for
 * the OK trigger, hides the dialog and asks NationWarSceneManager to update the scene. open is a
 * coroutine that the caller must start.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;



public class NationWarAutoCombatResultDialog : UIDialog
{
	private DatabaseManager dbManager;
	private CameraControl cameraCtrl;
	private NationWarSceneManager nationWarSceneManager;

	[Header("---- Component Handlers ---------------------------")]

	public GameObject loadingAnim;
	public NationWarAutoCombatResultDisplay[] resultDisplays;
	public UIButton okBtn;

	[Header("---- Data -----------------------------------------")]

	public int station;

	private CoroutineUtility.Trigger exit = new CoroutineUtility.Trigger();

	public override void initialize()
	{
		dbManager = DatabaseManager.getRuntime();
		cameraCtrl = CameraControl.getRuntime();
		nationWarSceneManager = NationWarSceneManager.getRuntime();

		for (var i=0; i<resultDisplays.Length; ++i)
		{
			resultDisplays[i].initialize();
		}
		transform.Find("TitleBG/Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "nationWar", "autoCombatResult"));

		okBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "confirm"));

		UIEventListener listener;
		listener = okBtn.GetComponent<UIEventListener>();
		listener.OnTapDelegateList += exit.turnOn;
		listener.OnPressEndDelegateList += exit.turnOn;

		hide();
	}

	public IEnumerator open(int station, int[] selectedDinoIDs, int[] results)
	{
		for (var i=0; i<resultDisplays.Length; ++i)
		{
			// Each station owns three consecutive opponent entries, so station 2 reads indices 3,
			// 4 and 5. selectedDinoIDs and results must be at least as long as resultDisplays, and
			// a result of 1 counts as a win.
			int stationNum = station * 3 - 3 + i;

			resultDisplays[i].selectedDinoID = selectedDinoIDs[i];
			resultDisplays[i].win = (results[i]==1);
			resultDisplays[i].opponent = dbManager.nationWarOpponentSummaries[stationNum];
			resultDisplays[i].opponentTribe = dbManager.nationWarOpponentTribes[stationNum];
		}

		yield return StartCoroutine(cameraCtrl.fadeTo(new Color(0,0,0,0.4f)));
		loadingAnim.SetActive(true);
		// The loading animation plays for a random 1 to 2 seconds.
		yield return new WaitForSeconds(UnityEngine.Random.Range(1f, 2f));
		loadingAnim.SetActive(false);
		show();
		yield return StartCoroutine(cameraCtrl.fadeIn());
		for (var i=0; i<resultDisplays.Length; ++i)
		{
			resultDisplays[i].show();
			yield return new WaitForSeconds(0.4f);
		}

		yield return new WaitForSeconds(1.3f);
		okBtn.show();

		// Clearing the trigger first stops earlier taps from skipping the wait; the loop then
		// checks it once per frame.
		exit.reset();
		while (true)
		{
			if (exit.isOn())
				break;
			yield return null;
		}

		hide();

		nationWarSceneManager.updateScene();
	}

	public override void hide()
	{
		// Also stops the loading animation, in case the dialog is hidden partway through open.
		loadingAnim.SetActive(false);
		for (var i=0; i<resultDisplays.Length; ++i)
		{
			resultDisplays[i].hide();
		}
		okBtn.hide();
		base.hide();
	}
}
