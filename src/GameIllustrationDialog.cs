/*
 * A help dialog that lists the illustrations for one building type and waits for its close button.
 */
using UnityEngine;
using System.Collections;

public class GameIllustrationDialog : UIDialog {

	DatabaseManager dbManager;

	TextMeshEx title;

	GameIllustrationScrollAdder gameIllustrationScrollAdder;

	string illustrationType;

	CoroutineUtility.Trigger ok = new CoroutineUtility.Trigger();

	public override void initialize(){
		dbManager = DatabaseManager.getRuntime();

		title = transform.Find("Title").GetComponent<TextMeshEx>();

		gameIllustrationScrollAdder = transform.Find("ScrollField").GetComponent<GameIllustrationScrollAdder>();
		gameIllustrationScrollAdder.initializingAdder();

		UIEventListener confirmButton = transform.Find("InfoCloseBtn").GetComponent<UIEventListener>();
		
		// Tap and press-end both close the dialog.
		confirmButton.OnTapDelegateList += ok.turnOn;
		confirmButton.OnPressEndDelegateList += ok.turnOn;

		hide();
	}

	/// <summary>
	/// Coroutine. The type must be stored before show, because show builds the list from it. The
	/// loop yields once per frame until the close button turns on the trigger, then the dialog
	/// hides.
	/// </summary>
	public IEnumerator open(string illustrationType){
		ok.reset();
		
		this.illustrationType = illustrationType;

		show();
		
		while(true) {
			if(ok.isOn()) {
				break;
			}
			
			yield return null;
		}

		hide();
	}

	public void updateInfo(){
		title.setText(dbManager.localeString("dialogs", "illustration", illustrationType, "title"));
		gameIllustrationScrollAdder.getIllustration(illustrationType);
	}

	public override void show(){
		updateInfo();

		base.show();
	}
}
