using UnityEngine;

/// <summary>
/// Build-choice dialog for an empty plot: one ChooseBuildingDisplay card per house type. Tapping a
/// card keeps its type in result and its status code in availableType, and asks the house
/// dialogs to buy.
/// </summary>
public class ChooseBuildingDialog : UIDialog
{
	private DatabaseManager dbManager;
	private HouseDialogs houseDialogs;
	private ChooseBuildingDisplay[] displays;

	public HouseType result;
	public int availableType = -1;

	public override void initialize()
	{
		dbManager = DatabaseManager.getRuntime();
		houseDialogs = transform.parent.GetComponent<HouseDialogs>();

		transform.Find("Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "tribe", "build"));

		displays = GetComponentsInChildren<ChooseBuildingDisplay>();
		foreach (ChooseBuildingDisplay display in displays) {
			display.initialize();
		}

		UIEventListener listener = transform.Find("ButtonCancel").GetComponent<UIEventListener>();
		listener.OnTapDelegateList += houseDialogs.exit.turnOn;
		listener.OnPressEndDelegateList += houseDialogs.exit.turnOn;

		listener = transform.Find("ButtonBack").GetComponent<UIEventListener>();
		listener.OnTapDelegateList += houseDialogs.back.turnOn;
		listener.OnPressEndDelegateList += houseDialogs.back.turnOn;

		hide();
	}

	public void open(bool animated)
	{
		availableType = -1;
		show();
		if (animated) {
			gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
			SFXspeaker.play(gameObject, "SE_Fuse", 0.5f);
		}
	}

	public void close()
	{
		hide();
	}

	/// <summary>
	/// Cards work out their status on show, so each opening reflects the tribe as it is then.
	/// </summary>
	public override void show()
	{
		foreach (ChooseBuildingDisplay display in displays) {
			display.show();
		}
		base.show();
	}

	public override void hide()
	{
		foreach (ChooseBuildingDisplay display in displays) {
			display.hide();
		}
		base.hide();
	}

	public void selectOne(HouseType type, int available)
	{
		result = type;
		availableType = available;
		houseDialogs.buy.turnOn();
	}
}
