/*
 * Shows a scrollable friend list for choosing a PvP opponent. Picking a friend records its showId
 * and switches on the revenge trigger of the parent PvPDialogs; cancel and back switch on its exit
 * and back triggers.
 */
using UnityEngine;

public class PvPSelectFriendDialog : UIDialog
{
	DatabaseManager dbManager;
	PvPDialogs pvpDialogs;
	
	FriendListScrollAdder listScrollAdder;
	/// <summary>
	/// -1 means no friend has been picked; open resets it so an earlier choice does not carry over.
	/// </summary>
	public int resultFriendID = -1;
	
	public override void initialize()
	{
		dbManager = DatabaseManager.getRuntime();
		pvpDialogs = transform.parent.GetComponent<PvPDialogs>();
		
		listScrollAdder = transform.Find("ScrollField").GetComponent<FriendListScrollAdder>();
		listScrollAdder.initializingAdder(null, this);

		transform.Find("Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs","PVP","selectFriend"));
		
		{
			UIEventListener btn_script = transform.Find("ButtonCancel").GetComponent<UIEventListener>();
			btn_script.OnTapDelegateList += pvpDialogs.exit.turnOn;
			btn_script.OnPressEndDelegateList += pvpDialogs.exit.turnOn;
		}
		{
			UIEventListener btn_script = transform.Find("ButtonBack").GetComponent<UIEventListener>();
			btn_script.OnTapDelegateList += pvpDialogs.back.turnOn;
			btn_script.OnPressEndDelegateList += pvpDialogs.back.turnOn;
		}
		hide();
	}
	
	public void open(bool animated)
	{
		resultFriendID = -1;
		show();
		if(animated)
		{
			gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
			SFXspeaker.play(gameObject, "SE_Fuse", 0.5f);
		}
	}
	
	void updateInfo()
	{
		listScrollAdder.updateInfo();
	}
	
	public void close()
	{
		hide();
	}

	public void onSelect(FriendInfoObject data)
	{
		resultFriendID = data.showId;
		pvpDialogs.revenge.turnOn();
	}

	/// <summary>
	/// Refreshes the list before the dialog becomes visible.
	/// </summary>
	public override void show ()
	{
		updateInfo();
		base.show();
	}
}
