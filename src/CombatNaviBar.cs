/*
 * Combat-area navigation bar with three labelled buttons: combat, record and ranking. initialize
 * must run first: it caches the managers, binds each button to a method of this object by name,
 * chooses the ranking handler from the from argument, and fills the titles with localized strings.
 * show and hide switch the buttons and titles together. Each handler opens a dialog window and
 * passes a single entry value that selects the dialog's starting view.
 */
using UnityEngine;

public class CombatNaviBar : MonoBehaviour
{
	DatabaseManager dbManager;
	WindowManager windowManager;

	// about defiance mode
	public UIScreenButton combatBtn;
	public UILabel combatTitle;
	
	// about my record
	public UIScreenButton recordBtn;
	public UILabel recordTitle;
	
	// about ranking
	public UIScreenButton rankingBtn;
	public UILabel rankingTitle;

	public void initialize(string from)
	{
		windowManager = WindowManager.getRuntime();
		dbManager = DatabaseManager.getRuntime();

		// combat button set
		combatBtn.target = transform;
		combatBtn.methodName = "startCombat";

		// record button set
		recordBtn.target = transform;
		recordBtn.methodName = "openRecordDialog";

		// ranking button set
		rankingBtn.target = transform;
		// "Tribal" routes the ranking button to the general ranking dialog and "Guild" to the
		// guild ranking dialog.
		if (from == "Tribal")
		{
			rankingBtn.methodName = "openRankingDialog";
		}else if (from == "Guild")
		{
			rankingBtn.methodName = "openGuildRankingDialog";
		}

		// Each title reads a localized string by an "icons" key path and is set through the
		// TextMeshEx on the label's own object.
		combatTitle.GetComponent<TextMeshEx>().setText(dbManager.localeString(new object[2] { "icons", "combat" }));
		recordTitle.GetComponent<TextMeshEx>().setText(dbManager.localeString(new object[2] { "icons", "record" }));
		rankingTitle.GetComponent<TextMeshEx>().setText(dbManager.localeString(new object[2] { "icons", "ranking" }));
	}

	public void show()
	{
		combatBtn.show();
		recordBtn.show();
		rankingBtn.show();
		
		combatTitle.show();
		recordTitle.show();
		rankingTitle.show();
	}
	
	public void hide()
	{
		combatBtn.hide();
		recordBtn.hide();
		rankingBtn.hide();
		
		combatTitle.hide();
		recordTitle.hide();
		rankingTitle.hide();
	}
	
	public void startCombat(float isPvP)
	{
		windowManager.open("pvpDialogs", new object[1]{PvPDialogs.PvPDialogEntry.selectMode});
	}

	public void openRecordDialog()
	{
		windowManager.open("pvpDialogs", new object[1]{PvPDialogs.PvPDialogEntry.record});
	}

	public void openRankingDialog()
	{
		windowManager.open("menuDialogs", new object[1]{MenuDialogs.MenuDialogEntry.ranking});
	}

	public void openGuildRankingDialog()
	{
		windowManager.open("guildDialogs", new object[1]{GuildDialogs.GuildDialogEntry.ranking});
	}
}
