/*
 * One illustration entry: a localised caption and a sprite loaded from Resources by type and
 * title.
 */
using UnityEngine;

public class GameIllustrationDisplay : UIIcon {

	DatabaseManager dbManager;

	TextMeshEx text;
	SpriteRenderer picture;

	public void initizlize(){
		dbManager = DatabaseManager.getRuntime();

		text = transform.Find("Text").GetComponent<TextMeshEx>();
		picture = GetComponent<SpriteRenderer>();
	}

	public void setIllustrationInfo(string type, string title) {
		// The backPack entry uses a locale key and a sprite path without the type; every other
		// title loads type_title.
		if(title != "backPack") {
			text.setText(dbManager.localeString("dialogs", "illustration", type, title));
			picture.sprite = Resources.Load<Sprite>("UI/HouseDialog/Textures/GameIllustration/" + type + "_" + title);
		}else {
			text.setText(dbManager.localeString("dialogs", "illustration", title));
			picture.sprite = Resources.Load<Sprite>("UI/HouseDialog/Textures/GameIllustration/" + title);
		}
	}
}
