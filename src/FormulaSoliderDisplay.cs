/*
 * An item slot that opens a soldier info bubble on touch for item types 3050 through 3075, and the
 * ordinary item bubble for any other type; the soldier bubble is hidden together with the slot.
 */
using UnityEngine;

public class FormulaSoliderDisplay : ItemDisplay {

	public UIIcon soldierInfo;

	public override void setItem(ItemInfoObject item) {
		UIEventListener listener = GetComponent<UIEventListener>();
		
		// Clearing first keeps repeated setItem calls from stacking touch handlers.
		listener.OnTouchStartDelegateList.Clear();
		
		if(3050 <= item.type && item.type <= 3075)
		{
			listener.OnTouchStartDelegateList += showSoldierInfoBubble;
			
            soldierInfo.GetComponent<SoldierInfoBubble>().setItemData(item.type);
		}
		else
		{
			listener.OnTouchStartDelegateList += showInfoBubble;
		}
		
		base.setItem(item);
	}

	public void showSoldierInfoBubble(GameObject go) {
		soldierInfo.show();
		showingInfo = true;
	}
	
	public override void hideInfoBubble()
	{
		soldierInfo.hide();
		base.hideInfoBubble();
	}
	
	public override void initiallizeExtention()
	{
		soldierInfo.GetComponent<SoldierInfoBubble>().initialize();
	}

	public override void hide(){
		soldierInfo.hide();
		base.hide();
	}
}
