using UnityEngine;

/// <summary>
/// Totem page listing the skins the tribe has unlocked; choosing one puts it on the totem and
/// tells the server.
/// </summary>
public class ChangeTotemSkinPage : UIIcon
{
	private DatabaseManager dbManager;
	private TotemEditDialog totemEditDialog;
	private SelectTotemScrollAdder selectTotemScrollAdder;

	public void initialize()
	{
		dbManager = DatabaseManager.getRuntime();
		totemEditDialog = transform.parent.GetComponent<TotemEditDialog>();

		selectTotemScrollAdder = transform.Find("ScrollField").GetComponent<SelectTotemScrollAdder>();
		selectTotemScrollAdder.initializingAdder(this);

		hide();
	}

	public override void show()
	{
		selectTotemScrollAdder.updateInfo();
		base.show();
	}

	/// <summary>
	/// Puts the skin of the dino staticDinoID on the totem; choosing the current one does nothing.
	/// </summary>
	public void setSelected(int staticDinoID)
	{
		if (dbManager.tribeInfo.photoID_Totem == staticDinoID)
			return;

		dbManager.tribeInfo.photoID_Totem = staticDinoID;
		StartCoroutine(dbManager.upTotem());
		SFXspeaker.play(gameObject, "click");

		if (totemEditDialog.totem != null)
			totemEditDialog.totem.updateAvatar();
		selectTotemScrollAdder.updateInfo();
	}
}
