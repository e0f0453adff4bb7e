/*
 * Lets the player pick a skin for one dino. open stores the target dino, rebuilds and resets the
 * scroll pages, and lists every available skin in a scrollable info panel: white if collected,
 * grey otherwise. The abilities of the collected skins are summed into the ability list. The adder
 * reports the centered page through setCenteredSkin, which disables the equip button when that
 * skin is already the dino's current one.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkinEquipDialog : UIDialog {
	private DatabaseManager dbManager;
	private DinoDialogs dinoDialogs;

	public TextMeshEx nameLabel;
	public UIContent infoScroll;
	public TextMeshEx collectedSkinLabel;
	public TextMeshEx abilityLabel;
	public SkinAbilityList skinAbilityList;
	public PageHintBarController pageHint;
	public SkinEquipScrollAdder skinEquipScrollAdder;
	public UIButton equipBtn;

	public Dino target;
	public int centeredSkin;

	public SkinEquipDialog(){}

	public override void initialize(){
		dbManager = DatabaseManager.getRuntime();
		dinoDialogs = transform.parent.GetComponent<DinoDialogs>();

		skinEquipScrollAdder.initializingAdder(this);

		transform.Find("Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs","equipSkin","title"));
		infoScroll.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs","equipSkin","collected"));
		abilityLabel.setText(dbManager.localeString("dialogs","equipSkin","totalBuff"));
		equipBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs","equipSkin","equip"));

		UIEventListener listener;

		listener = transform.Find("ButtonCancel").GetComponent<UIEventListener>();
		listener.OnTapDelegateList += dinoDialogs.exit.turnOn;
		listener.OnPressEndDelegateList += dinoDialogs.exit.turnOn;

		listener = transform.Find("ButtonBack").GetComponent<UIEventListener>();
		listener.OnTapDelegateList += dinoDialogs.back.turnOn;
		listener.OnPressEndDelegateList += dinoDialogs.back.turnOn;

		listener = equipBtn.GetComponent<UIEventListener>();
		listener.OnTapDelegateList += dinoDialogs.equipSkin.turnOn;
		listener.OnPressEndDelegateList += dinoDialogs.equipSkin.turnOn;

		hide();
	}

	public void open(bool animated, Dino dino){
		target = dino;
		skinEquipScrollAdder.updateInfo();
		skinEquipScrollAdder.resetScroll();
		updateInfo();
		show();
		if(animated){
			gameObject.AddComponent<BouncyEffect>().begin(0.4f,1.5f,1.5f,0.05f,-0.1f);
			SFXspeaker.play(gameObject,"SE_Fuse",0.5f);
		}
	}
		
	private void updateInfo(){
		DinoStaticInfoObject staticInfo = target.staticData;
		int collectedNum = 0;
		string allSkin = string.Empty;
		List<DinoSkinSkillInfo> skinSKills = new List<DinoSkinSkillInfo>();
		for(int i=0;i<staticInfo.availableSkinIdList.Count;i++){
			int skinID = staticInfo.availableSkinIdList[i];
			// The default skin always counts as collected. Only collected skins add skills, which
			// SkinAbilityList merges by target and type.
			if(skinID==staticInfo.defaultSkinId || dbManager.possessDinoSkinsList.Contains(skinID)){
				collectedNum++;
				allSkin+="<color=#ffffffff>";
				skinSKills.AddRange(dbManager.dinoSkinsStatic[skinID].skills);
			}else{
				allSkin+="<color=#808080ff>";
			}
			if(skinID==staticInfo.defaultSkinId){
				allSkin+=dbManager.localeString("dinos",target.staticDataID.ToString(),"name");
			}else{
				allSkin+=dbManager.localeString("dinoSkins",skinID.ToString("00000"),"name");
			}
			// Each name is wrapped in a color tag and ended with <p>.
			allSkin+="</color><p>";
		}

		float height = 0.6f;
		nameLabel.setText(dbManager.localeString("dinos",target.staticDataID.ToString(),"name"));
		collectedSkinLabel.setText(allSkin);
		// Height is 0.6 plus the label height plus 1, but the ability label never sits above
		// -2.86. A label height of 0.8 gives 2.4, so the label goes to -2.86 and height becomes
		// 2.86.
		height += (collectedSkinLabel.renderer.bounds.size.y+1);
		if(height>2.86f){
			abilityLabel.transform.localPosition = new Vector3(0.74f,-1*height,-0.1f);
		}else{
			abilityLabel.transform.localPosition = new Vector3(0.74f,-2.86f,-0.1f);
			height = 2.86f;
		}
		skinAbilityList.transform.localPosition = abilityLabel.transform.localPosition + new Vector3(-0.54f,-0.14f,0);
		skinAbilityList.setData(skinSKills);
		// Adds the list height with 0.24 of spacing; the scroll area is at least 4.9 high, else
		// height plus 0.1.
		height += (0.14f + skinAbilityList.height + 0.1f);

		infoScroll.width = 1.46f;
		if(height<4.9f){
			infoScroll.height = 4.9f;
		}else{
			infoScroll.height = height + 0.1f;
		}

		// One hint per collected skin.
		pageHint.updateInfo(collectedNum);
	}

	public void close(){
		hide();
	}

	public override void hide(){
		pageHint.hide();
		base.hide();
	}

	public void setCenteredSkin(int skinID){
		centeredSkin = skinID;
		// Equipping is blocked for the dino's current skin by disabling the button and greying its
		// label; any other skin restores it to white.
		if(centeredSkin == target.curSkin){
			disableLabeledButton(equipBtn);
		}else{
			enableLabeledButton(equipBtn);
		}
	}

	private void disableLabeledButton(UIButton btn){
		btn.enabled = false;
		btn.transform.Find("Label").GetComponent<TextMesh>().color = new Color(0.5f,0.5f,0.5f);
	}

	private void enableLabeledButton(UIButton btn){
		btn.enabled = true;
		btn.transform.Find("Label").GetComponent<TextMesh>().color = new Color(1,1,1);
	}
}
