/*
 * Shows one numbered slot of the dino book. The slot shows a coloured icon when the dino's
 * dinoBookList entry is true, and a grey icon otherwise; both use the dino's default-skin sprite.
 * The owning dialog calls initialize once, then setDino for each ID. show re-reads the database so
 * the slot reflects the current collection state, and the info button passes targetID back to the
 * dialog.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class DinoBookListDisplay : UIIcon
{
	private DatabaseManager dbManager;
	private DinoBookListDialog dinoBookListDialog;

	public UIIcon dinoIcon;
	public UIIcon dinoGreyIcon;
	public UILabel propertyLabel;
	public UIButton dinoInfoBtn;

	private int targetID;

	//------------------------------------------------------
	public void initialize(DinoBookListDialog dinoBookListDialog)
	{
		dbManager = DatabaseManager.getRuntime();
		this.dinoBookListDialog = dinoBookListDialog;
			
		UIEventListener dinoInfoBtnEventListener;
		dinoInfoBtnEventListener = this.dinoInfoBtn.GetComponent<UIEventListener>();
		dinoInfoBtnEventListener.OnTapDelegateList += new VoidDelegate(this.infoButtonPressed);
		dinoInfoBtnEventListener.OnPressEndDelegateList += new VoidDelegate(this.infoButtonPressed);
		
		hide();
	}
	public void updateInfo()
	{
		// The skin ID is padded to five digits, so a defaultSkinId of 12 loads
		// "Dino/Icons/DinoPick_No00012"; both icons share this sprite and only their visibility
		// differs.
		Sprite defaultIcon = Resources.Load<Sprite>("Dino/Icons/DinoPick_No" + dbManager.dinoSettings[targetID].defaultSkinId.ToString("00000"));
		dinoIcon.spriteRenderer.sprite = defaultIcon;
		dinoGreyIcon.spriteRenderer.sprite = defaultIcon;
		
		if (dbManager.dinoBookList[targetID])
		{
			dinoIcon.show();
			dinoGreyIcon.hide();
		}
		else
		{
			dinoIcon.hide();
			dinoGreyIcon.show();
		}
		
		// Three-digit padding: a targetID of 7 is shown as "NO.007".
		propertyLabel.text = "NO." + targetID.ToString("000");
	}
	public void setDino(int staticID)
	{
		targetID = staticID;
		updateInfo();
	}
	public override void show()
	{
		updateInfo();
		base.show();
	}
	public override void hide()
	{
		dinoIcon.hide();
		dinoGreyIcon.hide();
		base.hide();
	}
	public override void setCutoff(bool _cutoff, Vector4 _cutoffArea)
	{
		dinoIcon.setCutoff(_cutoff, _cutoffArea);
		dinoGreyIcon.setCutoff(_cutoff, _cutoffArea);
		base.setCutoff(_cutoff, _cutoffArea);
	}
	
	//=====================================================
	public void infoButtonPressed(GameObject go)
	{
		dinoBookListDialog.showDinoInfo(targetID);
	}
}
