/*
 * Keeps a horizontal strip of dino cards for the select dialog, one for each tribe dino with a
 * positive dinoZooID that passes the dialog's filter. updateInfo reuses card objects and sizes the
 * content. snapTo turns a scroll position into an item index and centers that dino. It notifies
 * the dialog through setCenteredDino and the changeDino trigger.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class DinoSelectScrollAdder : UIScrollFieldAdder
{
	DatabaseManager dbManager;
	DinoSelectDialog dinoSelectDialog;
	
	public	Transform			dinoUIPrefab;
	/// <summary>
	/// Card width, read from each newly created card; zero until the first card exists.
	/// </summary>
	float itemWidth;
	public DinoDynamicInfoObject centeredDino;

	List<DinoDynamicInfoObject>	dinoList	= new List<DinoDynamicInfoObject>();
	List<Transform>				items		= new List<Transform>();
	
	// override methods
	public void initializingAdder(DinoSelectDialog dinoSelectDialog) {
		this.dbManager = DatabaseManager.getRuntime();
		this.dinoSelectDialog = dinoSelectDialog;
		base.initializingAdder();
	}
	
	public override void updateInfo() {
		getDinoList();
		// Cards are only added, never destroyed; those beyond the current list are hidden below.
		if (items.Count < dinoList.Count) {
			for(int i = items.Count; i < dinoList.Count; ++i)			createNewElement(i);
		}
		
		for(int i = 0; i < items.Count; ++i) {
			if( i < dinoList.Count ) {
				items[i].GetComponent<DinoUIDisplay>().setDino(dinoList[i].staticDataID, dinoList[i].curSkin);
				showAnItem(items[i]);
			} else {
				hideAnItem(items[i]);
			}
		}

		if (dinoList.Count <= 1) {
			content.width = scrollField.width;
		} else {
			// With field width 10, card width 2, margins x and z of 0.5 and three dinos: 10 - 2 +
			// 3 × 3 - 0.5 = 16.5.
			content.width = scrollField.width - itemWidth + (itemWidth + margin.x + margin.z) * dinoList.Count - margin.x;	
		}
		content.height = scrollField.height;
	}

	public void resetScroll() {
		updateInfo();
		content.transform.localPosition = Vector3.zero;
		snapTo(Vector2.zero);
	}

	public override Vector2 snapTo(Vector2 currentPos) {
			// Converts a position to item steps; setCenter negates it, since scrolling right moves
			// content left.
			float itemStep = itemWidth + margin.x + margin.z;
			// For x = -6 and a step of 3 this gives -2, which setCenter rounds and negates to
			// index 2; the snap target is then -6. With no cards the step is 0 and the field width
			// is used instead.
			float relativeX = itemStep > 0f ? currentPos.x / itemStep : currentPos.x / scrollField.width;
			int centerIndex = setCenter(relativeX);
			if (centerIndex >= 0) {
				relativeX = (itemWidth + margin.x + margin.z) * -centerIndex;
			}

			// Raised on every snap, even when the index did not change.
			dinoSelectDialog.changeDino.turnOn();

			return new Vector2(relativeX, float.NaN);
	}
	
	int setCenter(float x) {
		int centerIndex = Mathf.RoundToInt(x) * -1;
		// An empty list clears centeredDino and returns -1, so snapTo keeps the position; any
		// other index is clamped to the list bounds.
		if (dinoList.Count == 0) {
			centeredDino = null;
			return -1;
		}
		
		if (centerIndex < 0) {
			centerIndex = 0;
		} else if (centerIndex >= dinoList.Count) {
			centerIndex = dinoList.Count - 1;
		}

		centeredDino = dinoList[centerIndex];

		StartCoroutine(dinoSelectDialog.setCenteredDino(centeredDino));

		return centerIndex;
	}

	void getDinoList() {
		dinoList.Clear();
		for( int i = 0; i < dbManager.tribeInfo.dinos.Count; ++i ) {
			DinoDynamicInfoObject di = dbManager.tribeInfo.dinos[i];
			if( di.dinoZooID <= 0 )	continue;
			if( !dinoSelectDialog.filter.test(di) )	continue;
			dinoList.Add(di);
		}
	}
	
	/// <summary>
	/// Must be called with i equal to items.Count, as updateInfo does, because placement reads the
	/// previous card. The first card sits at half the field width and each later one a step further
	/// right.
	/// </summary>
	protected override void createNewElement(int i) {
		Transform dino = (Transform) Instantiate(dinoUIPrefab);
		DinoUIDisplay display = dino.GetComponent<DinoUIDisplay>();
		display.initialize();
		items.Add(dino);
		
		content.addChild(dino.GetComponent<UIIcon>());
		Vector3 itemPos = new Vector3(0f, -1 * scrollField.height + 0.18f, -0.1f);
		itemWidth = dino.GetComponent<UIComponent>().width;
		
		if(i == 0)
		{
			itemPos.x = scrollField.width / 2;
		}
		else
		{
			itemPos.x = items[i-1].localPosition.x + itemWidth + margin.x + margin.z;
		}
		
		dino.localPosition = itemPos;
	}
}
