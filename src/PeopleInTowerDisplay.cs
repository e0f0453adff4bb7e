using UnityEngine;

/// <summary>
/// Wraps a people info display for the tower edit page and, when the shown person is in that page's
/// defense sequence, shows a numbered billboard and disables the villager view and function button.
/// </summary>
public class PeopleInTowerDisplay : UIIcon {
	private TowerEditPage editPage;

	[HideInInspector]
	public PeopleInfoDisplay infoDisplay { get; private set; }

	public UIIcon billboard;
	public SpriteRenderer billboardNumber;
	public Sprite[] numberSprites;


	public void initialize(TowerEditPage editPage) {
		this.editPage = editPage;

		infoDisplay = PeopleInfoDisplay.Create(
			null,
			PeopleInfoDisplay.Type.Simple,
			PeopleInfoDisplay.DataType.People
		);
		addChild(infoDisplay);
		infoDisplay.transform.parent = transform;
		infoDisplay.transform.localPosition = Vector3.zero;

		hide();
	}

	public void setPeople(People people) {
		infoDisplay.setPeople(people);

		updateInfo();
	}

	public void updateInfo() {
		if (infoDisplay.getPeople() == null) {
			billboard.hide();
			return;
		}

		int index = -1;

		// The person's position in the defense sequence picks the number sprite, so numberSprites
		// must cover every sequence index.
		for (int i = 0; i < editPage.defenseSequence.Count; i++) {
			if (editPage.defenseSequence[i] == infoDisplay.getPeople().id) {
				index = i;
				break;
			}
		}

		if (index != -1) {
			billboard.show();
			billboardNumber.sprite = numberSprites[index];

			Vector3 position = billboard.transform.localPosition;

			// The billboard's x offset follows the layout: 0.47 for the simple view, 0.8 for the
			// complete one.
			if (infoDisplay.getType() == PeopleInfoDisplay.Type.Simple) {
				position.x = 0.47f;
			} else {
				position.x = 0.8f;
			}
			billboard.transform.localPosition = position;

			infoDisplay.hideVillager();
			infoDisplay.setFunctionBtnEnabled(false);
		} else {
			billboard.hide();
			infoDisplay.showVillager();
			infoDisplay.setFunctionBtnEnabled(true);
		}
	}

	public People getPeople() {
		return infoDisplay.getPeople();
	}

	public void setDataType(PeopleInfoDisplay.DataType dataType) {
		infoDisplay.setDataType(dataType);
	}

	public void setDisplayType(PeopleInfoDisplay.Type type) {
		infoDisplay.setType(type);
		updateInfo();
	}

	/// <summary>
	/// Refreshes after showing, so the billboard matches the current defense sequence.
	/// </summary>
	public override void show() {
		base.show();
		updateInfo();
	}

	public override void hide() {
		base.hide();
	}
}
