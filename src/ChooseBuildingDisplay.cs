/*
 * Shows one buildable house type as a card in the building-choice dialog, graying it out and
 * adding a hint when the type cannot be built. show classifies the type through getAvailableType,
 * which weighs the tribe's current build limit, the next tribal level that raises it, the houses
 * already built and the tribe's wood and stone. The result is kept in the available field. Tapping
 * the button hands the type and that stored status to the parent ChooseBuildingDialog, so show
 * must have run before a tap for the status to be current.
 */
using UnityEngine;

public class ChooseBuildingDisplay : UIIcon
{
	/// <summary>
	/// Status codes returned by getAvailableType, stored in available and passed to
	/// ChooseBuildingDialog.selectOne; only ok and notEnoughResources keep the card enabled.
	/// </summary>
	public const int ok = 0;
	public const int notEnoughResources = 1;
	public const int levelLimitReached = 2;
	public const int buildLimitReached = 3;
	public const int locked = 4;

	// Exported
	public HouseType type;

	// Cached variable
	DatabaseManager dbManager;
	ChooseBuildingDialog chooseBuildingDlg;

	[Header("---- Components -----------------------------------")]
	public SpriteRenderer background;
	public TextMeshEx nameLabel;
	public TextMeshEx descLabel;
	public UIIcon infoBG;
	public UILabel builtLabel;     // e.g. 2/3 (current has built / max limit) display
	public TextMeshEx hintLabel;
	public UILabel woodLabel;
	public UILabel stoneLabel;
	public UIButton button;
	public UILabel costLabel;   // Icon + text

	[Header("---- Resources ------------------------------------")]
	public Sprite backgroundA;
	public Sprite backgroundB;

	public Sprite infoBGa;
	public Sprite infoBGb;

	public Color nameColorA;
	public Color nameColorB;

	public Color descColorA;
	public Color descColorB;

	[SerializeField]
	int available;

	public void initialize()
	{
		dbManager = DatabaseManager.getRuntime();
		// The parent object must carry a ChooseBuildingDialog, or taps fail when they reach tap.
		chooseBuildingDlg = transform.parent.GetComponent<ChooseBuildingDialog>();

		// Set name
		nameLabel.setText(dbManager.localeString("dialogs", "tribe", type.ToString()));

		// set desc text
		descLabel.GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "tribe", type.ToString(), "explanation"));

		//subscribe
		UIEventListener listener = button.GetComponent<UIEventListener>();
		// Both a tap and the end of a press call tap.
		listener.OnTapDelegateList += tap;
		listener.OnPressEndDelegateList += tap;

		hide();
	}

	int getAvailableType()
	{
		int tribalLevel = dbManager.tribeInfo.tribalLevel;
		int alreadyBuilt = countCurrentBuilt();
		// The checks run in order and the first match wins: a zero limit means locked before
		// anything else, and resources are only checked when the limit still has room. Example:
		// with limit 2, two built and a later level that raises the limit, the result is
		// buildLimitReached even with no wood.
		int available = ok;

		int limit = dbManager.buildLimit[tribalLevel].getLimit(type);
		int nextLimitLevel = getNextBuildLimitLevel();
		// Costs are read from entry 1 of this type's houseSettings.
		int requiredWood = dbManager.houseSettings[(int) type][1].requiredWood;
		int requiredStone = dbManager.houseSettings[(int) type][1].requiredStone;

		if (limit == 0)  
		{
			available = locked;
		}
		else if (alreadyBuilt >= limit && nextLimitLevel >= 0)
		{
			available = buildLimitReached;
		}
		else if (alreadyBuilt >= limit && nextLimitLevel < 0)
		{
			available = levelLimitReached;
		}
		else if (dbManager.tribeInfo.wood < requiredWood || dbManager.tribeInfo.stone < requiredStone)
		{
			available = notEnoughResources;
		}

		return available;
	}

	/// <summary>
	/// Walks tribal levels upward from the next one and returns the first whose limit for this type
	/// exceeds the current one, or -1 as soon as a level has no buildLimit entry. Example: at level
	/// 2 with limit 3, level 3 also at 3 and level 4 at 5 gives 4; if level 3 has no entry it gives
	/// -1 even when higher levels exist.
	/// </summary>
	int getNextBuildLimitLevel()
	{
		int tribalLevel = dbManager.tribeInfo.tribalLevel;
		int limit = dbManager.buildLimit[tribalLevel].getLimit(type);
		
		int nextLevel = tribalLevel + 1;
		while (true)
		{
			if (!dbManager.buildLimit.ContainsKey(nextLevel))
			{
				nextLevel = -1;
				break;
			}
			
			if (dbManager.buildLimit[nextLevel].getLimit(type) > limit)
			{
				break;
			}
			nextLevel++;
		}

		return nextLevel;
	}

	/// <summary>
	/// Counts the tribe's houses whose type matches this card's type.
	/// </summary>
	int countCurrentBuilt()
	{
		int count = 0;
		foreach(HouseDynamicInfoObject house in dbManager.tribeInfo.houses)
		{
			if (house.type == (int) type)
			{
				count++;
			}
		}
		return count;
	}

	public override void show()
	{
		// Stored so that tap reports the status seen at the last show.
		available = getAvailableType();
		if (available == ok || available == notEnoughResources)
		{
			background.sprite = backgroundA;
			(infoBG.renderer as SpriteRenderer).sprite = infoBGa;
			nameLabel.GetComponent<TextMesh>().color = nameColorA;
			descLabel.GetComponent<TextMesh>().color = descColorA;
			
			// Enabled cards show the built count at full opacity, disabled ones at 0.75 alpha.
			builtLabel.GetComponent<TextMesh>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			
			button.enabled = true;

			costLabel.textEx = dbManager.localeString("dialogs", "tribe", "build");
			costLabel.color = Color.white;
		}
		else 
		{
			background.sprite = backgroundB;
			(infoBG.renderer as SpriteRenderer).sprite = infoBGb;
			nameLabel.GetComponent<TextMesh>().color = nameColorB;
			descLabel.GetComponent<TextMesh>().color = descColorB;
			
			builtLabel.GetComponent<TextMesh>().color = new Color(1.0f, 1.0f, 1.0f, 0.75f);
			
			button.enabled = false;

			costLabel.textEx = dbManager.localeString("dialogs", "tribel", "locked");
			costLabel.color = new Color(0.5f, 0.5f, 0.5f);
		}

		// Show the current info
		if (available != locked)
		{
			int tribalLevel = dbManager.tribeInfo.tribalLevel;
			// For a locked type the limit is zero, so the else branch shows a fixed 0/0 instead of
			// counting houses.
			builtLabel.text = countCurrentBuilt().ToString() + "/" + dbManager.buildLimit[tribalLevel].getLimit(type).ToString();
		}
		else
		{
			builtLabel.text = "0/0";
		}
		
		switch(available)
		{
		case ok:
			hintLabel.setText(string.Empty);
			hintLabel.renderer.enabled = false;
			break;
			
		case notEnoughResources:
			hintLabel.setText(string.Empty);
			hintLabel.renderer.enabled = false;
			break;
			
		case buildLimitReached:
			// The hint fills in the tribal level returned by getNextBuildLimitLevel.
			hintLabel.setText(string.Format(dbManager.localeString("dialogs", "tribe", "buildingUnlock"), getNextBuildLimitLevel()));
			hintLabel.renderer.enabled = true;
			break;
			
		case levelLimitReached:
			hintLabel.setText(dbManager.localeString("dialogs", "tribe", "gotBuilingLimit"));
			hintLabel.renderer.enabled = true;
			break;
			
		case locked:
			hintLabel.setText(string.Format(dbManager.localeString("dialogs", "tribe", "unlockTribeLevel"), getNextBuildLimitLevel()));
			hintLabel.renderer.enabled = true;
			break;
		}

		//set cost wood icon and label
		int wood = dbManager.houseSettings[(int) type][1].requiredWood;
		woodLabel.text = wood.ToString();
		// check tribe wood < required wood, if true, set red
		if (dbManager.tribeInfo.wood < wood)
		{
			woodLabel.color = new Color(0.73f, 0.0f, 0.08f);
		}
		else
		{
			woodLabel.color = dbManager.getCurrencyColor(DatabaseManager.ItemType.wood);
		}

		//set cost stone icon and label
		int stone = dbManager.houseSettings[(int) type][1].requiredStone;
		stoneLabel.text = stone.ToString();
		// check tribe stone < required stone, if true, set red
		if (dbManager.tribeInfo.stone < stone)
		{
			stoneLabel.color = new Color(0.73f, 0.0f, 0.08f);
		}
		else
		{
			stoneLabel.color = dbManager.getCurrencyColor(DatabaseManager.ItemType.stone);
		}

		base.show();
	}

	public override void hide()
	{
		base.hide();
		// The hint label is hidden on its own, since show may have enabled its renderer.
		hintLabel.GetComponent<UILabel>().hide();
	}

	public void tap(GameObject go)
	{
		chooseBuildingDlg.selectOne(type, available);
	}

}
