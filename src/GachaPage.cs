/*
 * Hosts the gacha list and records which draw and how many pulls were picked, then turns on the
 * purchase dialog's trigger.
 */
using UnityEngine;

public class GachaPage : UIIcon {

	HouseDialogs houseDialogs;

	public GachaScrollAdder gachaScrollAdder;
	
	public int drawID;
	public int drawCount;

	public void initialize(){
		houseDialogs = transform.parent.parent.GetComponent<HouseDialogs>();
		
		gachaScrollAdder.initializingAdder(this);

		hide();
	}
	
	void updateInfo(){
		gachaScrollAdder.updateInfo();
	}
	
	public override void show(){
		updateInfo();
		base.show();
	}

	public void purchase(GameObject go){
		DrawData drawData = go.transform.parent.GetComponent<GachaDisplay>().data;
		
		drawID = drawData.id;
		
		// The batch button carries id 1; any other button buys a single draw.
		if(go.GetComponent<UIComponent>().id == 1) {
			drawCount = drawData.batchAmount;
		} else {
			drawCount = 1;
		}
		
		houseDialogs.purchaseGacha.turnOn();
	}
}
