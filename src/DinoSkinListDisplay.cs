/*
 * Shows one skin's icon in the dino lab list and passes taps on its info button to the dialog,
 * with the skin id and the ids of its series.
 */
using UnityEngine;

public class DinoSkinListDisplay : UIIcon
{
	DinoLabDialog dinoLabDialog;

	public	SpriteRenderer	dinoIcon;
	public	UIButton		infoBtn;
	
	DinoSkinStaticInfoObject data;
	int[] series;
	
	public void initialize(DinoLabDialog dinoLabDialog){
		this.dinoLabDialog = dinoLabDialog;

		UIEventListener ev = infoBtn.GetComponent<UIEventListener>();
		ev.OnTapDelegateList += new VoidDelegate(infoButtonPressed);
		ev.OnPressEndDelegateList += new VoidDelegate(infoButtonPressed);
		
		hide();
	}
	
	public void updateInfo() {
		// The path pads the id to five digits, so id 42 loads "Dino/Icons/DinoPick_No00042".
		dinoIcon.sprite = Resources.Load<Sprite>("Dino/Icons/DinoPick_No" + data.id.ToString("00000"));
	}
	
	public void setSkin(DinoSkinStaticInfoObject data, int[] series) {
		this.data = data;
		this.series = series;
		updateInfo();
	}

	public	override	void	show() {
		updateInfo();
		base.show();
	}
	public void infoButtonPressed(GameObject go) {
		dinoLabDialog.onTap(data.id, series);
	}
}
