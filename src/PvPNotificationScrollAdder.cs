/*
 * Builds and lays out the scrolling list of PvPNotificationDisplay rows for PvPNotificationDialog.
 * It takes the dialog's data list by reference. updateInfo creates rows as needed, fills them, and
 * hides any surplus. createNewElement stacks each new row below the previous one.
 * setContentDimension then sizes the scroll content to fit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PvPNotificationScrollAdder : UIScrollFieldAdder {
	private PvPNotificationDialog pvpNotificationDialog;

	//--- property Inspector ------------------------------------------------------------
	public Transform pvpNotificationPrefab;
	//-----------------------------------------------------------------------------------
	private List<PvPlogSummaryInfoObject> data = new List<PvPlogSummaryInfoObject> ();
	private List<Transform> items = new List<Transform> ();
		
	//-----------------------------------------------------------------------------------
	public override void initializingAdder () {
		pvpNotificationDialog = transform.parent.GetComponent<PvPNotificationDialog> ();
		base.initializingAdder ();
	}
	//-----------------------------------------------------------------------------------
	public override void updateScrollFieldElements () {

	}
		
	//-----------------------------------------------------------------------------------
	public IEnumerator updateAnim () {
		data = pvpNotificationDialog.data;
		//---- update content size -----------------------------------------
		content.width = scrollField.width;
		content.height = scrollField.height;

		yield return null;

		for (int i=0; i<data.Count; i++) {
			createNewElement (i);
			PvPNotificationDisplay display = items [i].GetComponent<PvPNotificationDisplay> ();
			display.setItem (data [i]);
			display.updateInfo ();
			display.endRollAnim ();
		}

		setContentDimension ();
	}
		
	//-----------------------------------------------------------------------------------
	public override void updateInfo () {
		data = pvpNotificationDialog.data;
		if (items.Count < data.Count) {
			for (int i=items.Count; i<data.Count; i++) {
				createNewElement (i);
			}
		}

		for (int i=0; i<items.Count; i++) {
			if (i < data.Count) {
				PvPNotificationDisplay display = items [i].GetComponent<PvPNotificationDisplay> ();
				display.setItem (data [i]);
				display.updateInfo ();
				display.endRollAnim ();
				showAnItem (items [i]);
			} else {
				hideAnItem (items [i]);
			}
		}

		setContentDimension ();
	}
	//-----------------------------------------------------------------------------------
	protected override void createNewElement (int i) {
		Transform newElement = Instantiate (pvpNotificationPrefab) as Transform;

		//---- set initialize info -----------------------------------
		newElement.GetComponent<PvPNotificationDisplay> ().initialize (pvpNotificationDialog);

		//---- add to scrollField  -----------------------------------
		items.Add (newElement);
		content.addChild (newElement.GetComponent<UIIcon> ());

		//---- set location  -----------------------------------
		Vector3 pos = new Vector3 (3.5f, 0f, -0.1f);
		float height = newElement.GetComponent<UIComponent> ().height;

		if (i == 0) {
			pos.y = -(padding.y + margin.y + height / 2);
		} else {
			pos.y = items [i - 1].localPosition.y;
			pos.y -= height + margin.w + margin.y;
		}
		newElement.localPosition = pos;
	}
	//-----------------------------------------------------------------------------------
	private void setContentDimension () {
		content.width = scrollField.width;
		if (data.Count < 3) {
			content.height = scrollField.height;
		} else {
			content.height = padding.y + padding.w;
			content.height += items [0].GetComponent<UIComponent> ().height * data.Count;
			content.height += (margin.y + margin.w) * data.Count;
		}
	}
    //-----------------------------------------------------------------------------------
    public void clearAllElement () {
		data.Clear ();
		items.Clear ();
		content.removeAllChildern ();
	}
}
