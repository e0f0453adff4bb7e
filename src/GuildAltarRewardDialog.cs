/*
 * Altar reward list dialog. initialize prepares the scroll list and title and binds the cancel
 * button. open shows the dialog, which refreshes the list, then waits frame by frame until onExit
 * sets result to 0 before hiding.
 */
using UnityEngine;
using System.Collections;

public class GuildAltarRewardDialog : UIDialog
{
	private DatabaseManager dbManager;
	private GuildAltarDevoteRewardScrollAdder altarRewardScrollAdder;
	private int result;

	public override void initialize ()
	{
		dbManager = DatabaseManager.getRuntime ();
		// UI children are gathered only when none are known yet. The same check after the scroll
		// adder's initialisation picks them up if the list is still empty at that point.
		if (children.Count == 0) {
			getUICompontChild ();
		}

		altarRewardScrollAdder = transform.Find ("ScrollField").GetComponent<GuildAltarDevoteRewardScrollAdder> ();
		altarRewardScrollAdder.initializingAdder (this);
		if (children.Count == 0) {
			getUICompontChild ();
		}

		transform.Find ("Title").GetComponent<TextMeshEx> ().setText (dbManager.localeString ("dialogs", "altarReward", "title"));

		UIEventListener listener = transform.Find("ButtonCancel").GetComponent<UIEventListener>();
		listener.OnTapDelegateList += onExit;
		listener.OnPressEndDelegateList += onExit;

		hide ();
	}

	public IEnumerator open (bool animated = false)
	{
		show ();
		if (animated) {
			gameObject.AddComponent<BouncyEffect> ().begin (0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
			SFXspeaker.play (gameObject, "SE_Fuse", 0.5f);
		}

		result = -1;
		while (true) {
			if (result == 0) {
				break;
			}
			yield return null;
		}
		close ();
	}

	public void updateInfo ()
	{
		altarRewardScrollAdder.updateInfo ();
	}

	private void close ()
	{
		hide ();
	}

	public override void show ()
	{
		updateInfo ();
		base.show ();
	}

	private void onExit (GameObject go)
	{
		result = 0;
	}

}
