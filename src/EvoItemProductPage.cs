/*
 * Lists evolution item cards for the workshop under two tabs chosen by sortingOption: tab 0 shows
 * production records with ids 11 to 99, tab 1 those with ids 3001 and 3002. updateInfo fills the
 * fixed pool of EvoItemDisplay cards in order and pushes unused cards out of view along z.
 * changeSortingOptionTo marks the chosen tab button and refreshes. When a card is tapped, the page
 * stores the item id and status in public fields and opens the produce dialog.
 */
using UnityEngine;
using System.Collections.Generic;

public class EvoItemProductPage : UIIcon {

	DatabaseManager dbManager;

	EvoWorkshopDialog evoWorkshopDialog;
	HouseDialogs houseDialogs;

	public UIContent content;
	public EvoItemDisplay[] evoItemDisplays;

	public int activatedEvoItemType;	// for produce evo item page
	public int activatedEvoItemStatus;

	public int	sortingOption;
	public UIButton[] sortingBtn;
	/// <summary>
	/// Label keys for the tab buttons, matched by index, so sortingBtn may hold at most two
	/// buttons.
	/// </summary>
	string[] btnName = new string[] {"evoItem", "battleItem"};


	public void initialize()
	{
		dbManager = DatabaseManager.getRuntime();

		evoWorkshopDialog = transform.parent.GetComponent<EvoWorkshopDialog>();
		houseDialogs = evoWorkshopDialog.houseDialogs;

		for(int i=0; i<evoItemDisplays.Length; i++)
		{
			evoItemDisplays[i].initialize();
		}

		for(int i=0; i<sortingBtn.Length; i++)
		{
			sortingBtn[i].transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "evoWorkshop", btnName[i]));
			UIEventListener sortingBtnListener = sortingBtn[i].transform.GetComponent<UIEventListener>();
			sortingBtnListener.OnTapDelegateList += sortingOptionBtnPressed;
			sortingBtnListener.OnPressEndDelegateList += sortingOptionBtnPressed;
		}

		hide ();
	}

	void	updateInfo()
	{
		int 	count = 0;
		// count is both the number of matched records and the number of cards filled; records
		// beyond the card pool are not shown.
		if(sortingOption == 0)
		{
			List<int> evoIds = new List<int>();
			foreach(KeyValuePair<int, EvoItemProductionInfo> pair in dbManager.tribeInfo.evoItemProductionInfos)
			{
				// Collects the ids that are in range; cards are then filled by those ids in
				// ascending order, so the ids need not be consecutive.
				if(pair.Key >= 11 && pair.Key < 100)
				{
					evoIds.Add(pair.Key);
					count ++;
				}
			}
			evoIds.Sort();
			for(int i=0; i<evoItemDisplays.Length; i++)
			{
				if(i < count)
				{
					evoItemDisplays[i].setItemInfo(dbManager.tribeInfo.evoItemProductionInfos[evoIds[i]].id);
					showAnItem(evoItemDisplays[i].transform);
				}
				else
				{
					hideAnItem(evoItemDisplays[i].transform);
				}
			}
			content.width = 8.9f;
		}
		else
		{
			foreach(KeyValuePair<int, EvoItemProductionInfo> pair in dbManager.tribeInfo.evoItemProductionInfos)
			{
				if(pair.Key >= 3001 && pair.Key < 3003)
				{
					count ++;
				}
			}
			for(int i=0; i<evoItemDisplays.Length; i++)
			{
				if(i < count)
				{
					// Card i is filled from the record keyed i + 3001, so card 0 takes 3001 and
					// card 1 takes 3002.
					evoItemDisplays[i].setItemInfo(dbManager.tribeInfo.evoItemProductionInfos[i + 3001].id);
					showAnItem(evoItemDisplays[i].transform);
				}
				else
				{
					hideAnItem(evoItemDisplays[i].transform);
				}
			}
			content.width = 7.12f;
		}
	}

	public override void show ()
	{
		// The page always opens on tab 0, with the cards refreshed for it.
		sortingOption = 0;
		changeSortingOptionTo(0);
		updateInfo();
		base.show ();
	}
	
	public override void hide ()
	{
		for(int i=0; i<evoItemDisplays.Length; i++)
		{
			evoItemDisplays[i].hide();
		}
		base.hide ();
	}

	public	void	itemBtnPressed(int id, int status)	// item button pressed
	{
		// Stores the tapped card's id and status before the produce dialog turns on, so both are
		// set when it opens.
		activatedEvoItemType = id;
		activatedEvoItemStatus = status;
		houseDialogs.produceEvoItem.turnOn();
	}
	
	public	void	sortingOptionBtnPressed(GameObject go)
	{
		// The button's id is used as the tab index, so it must match the button's position in
		// sortingBtn.
		changeSortingOptionTo(go.GetComponent<UIButton>().id);
	}
	
	void	changeSortingOptionTo(int option)
	{
		sortingOption = option;
		for (int i = 0; i < sortingBtn.Length; i++) 
		{
			if(i == sortingOption)
			{
				// The chosen tab's button is disabled and its label tinted green; the others are
				// enabled again in white.
				disableLabeledButton(sortingBtn[i]);
			}
			else
			{
				enableLabeledButton(sortingBtn[i]);
			}
		}

		updateInfo();
	}
	
	void	disableLabeledButton(UIButton btn)
	{
		btn.enabled = false;
		btn.transform.Find("Label").GetComponent<TextMesh>().color = new Color(0.56f, 1f, 0.71f);
	}
	
	void	enableLabeledButton(UIButton btn)
	{
		btn.enabled = true;
		btn.transform.Find("Label").GetComponent<TextMesh>().color = new Color(1f, 1f, 1f);
	}

	/// <summary>
	/// Cards are hidden by moving them to z = 50 and shown again at z = -0.1; only depth changes, x
	/// and y stay.
	/// </summary>
	protected void hideAnItem(Transform i)
	{
		Vector3 pos = i.localPosition;
		pos.z = 50;
		i.localPosition = pos;
	}

	protected void showAnItem(Transform i)
	{
		Vector3 pos = i.localPosition;
		pos.z = -0.1f;
		i.localPosition = pos;
	}
}
