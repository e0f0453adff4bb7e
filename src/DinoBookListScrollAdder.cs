/*
 * Lays out a paged grid of dino book slots inside a scroll field. initializingAdder collects every
 * dino ID from the settings table and sorts them in ascending order. updateInfo takes the slice
 * for the dialog's current page and creates slot objects only when the pool is too small. It then
 * fills or hides each pooled slot and resizes the content area to the number of rows. Slots past
 * the page's count are hidden and kept for later pages.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using TMPro;

/// <summary>
/// Dino book list scroll adder.
/// </summary>
public class DinoBookListScrollAdder : UIScrollFieldAdder
{
	private DatabaseManager dbManager;
	private DinoBookListDialog dinoBookListDialog;
	
	public Transform dinoBookListDisplayPrefab;
	
	public int itemInRow = 6;
	public int elementPerPage = 30;
	
	public List<int> staticIDs = new List<int>();
	public List<int> data = new List<int>();
	
	public List<Transform> items = new List<Transform>();
	
	//===========================================================
	public void initializingAdder(DinoBookListDialog dinoBookListDialog)
	{
		this.dbManager = DatabaseManager.getRuntime();
		this.dinoBookListDialog = dinoBookListDialog;
		
		foreach(KeyValuePair<int, DinoStaticInfoObject> _values in dbManager.dinoSettings)
			staticIDs.Add(_values.Key);
		// Dictionary enumeration order is not defined, so sorting makes page slices and slot order
		// follow ascending ID.
		staticIDs.Sort((x, y) => x.CompareTo(y));
		
		base.initializingAdder();
		
		updateScrollFieldElements();
	}
	
	//---------------------------------------------------
	public override void updateScrollFieldElements()
	{
	}
	public override void updateInfo()
	{
		getData();
		
		if (items.Count < data.Count)
		{
			for (int i = items.Count; i < data.Count; ++i)
				createNewElement(i);
		}
		
		for (int i = 0; i < items.Count; ++i)
		{
			if (i < data.Count)
			{
				items[i].GetComponent<DinoBookListDisplay>().setDino(data[i]);
				showAnItem(items[i]);
			}
			else
				hideAnItem(items[i]);
		}

		// With 6 per row, 14 IDs give ceil(14/6) = 3 rows. Two rows or fewer keep the content at
		// the scroll field's height. Row height is read from items[0], so a slot must exist when
		// this branch runs.
		int rowAmount = Mathf.CeilToInt((float)(data.Count)/(float)(itemInRow));
		if (rowAmount > 2)
		{
			content.height = padding.y + padding.w;
			content.height += items[0].GetComponent<UIComponent>().height * rowAmount;
			content.height += (margin.y + margin.w) * rowAmount;
		}
		else
			content.height = scrollField.height;
		content.width = scrollField.width;
	}
	
	private void getData()
	{
		data.Clear();
		
		int targetPage = dinoBookListDialog.currentPage;
		int countOnPage = elementPerPage;
		
		// Last-page example: with 70 IDs, page 2 gives 60 + 30 > 70, so the count becomes 70 % 30
		// = 10 and the slice is IDs 60 to 69.
		if (targetPage*elementPerPage + countOnPage > staticIDs.Count)
			countOnPage = staticIDs.Count%elementPerPage;
		data.AddRange(staticIDs.GetRange(dinoBookListDialog.currentPage*elementPerPage, countOnPage));
	}
	
	//-------------------------------------------------------------
	protected override void createNewElement(int i)
	{
		Transform newDisplay = (Transform)Instantiate(dinoBookListDisplayPrefab);
		newDisplay.GetComponent<DinoBookListDisplay>().initialize(dinoBookListDialog);
		
		items.Add(newDisplay);
		content.addChild(newDisplay.GetComponent<UIIcon>());
		
		Vector3 newDisplayPosition = new Vector3(0,0,-0.1f);
		
		float width = newDisplay.GetComponent<UIComponent>().width;
		float height = newDisplay.GetComponent<UIComponent>().height;
		
		// Each slot is placed from its left neighbour (i-1) and from the slot one row above
		// (i-itemInRow), so slots must be created in index order. For i = 7 with 6 per row, x
		// follows slot 6 and y follows slot 1.
		int xPos = i%itemInRow;
		int yPos = i/itemInRow;
		
		if (xPos == 0)
			newDisplayPosition.x = padding.x + margin.x + width/2;
		else
		{
			newDisplayPosition.x = items[i-1].localPosition.x;
			newDisplayPosition.x += width + margin.z + margin.x;
		}
		
		if (yPos == 0)
			newDisplayPosition.y = -(padding.y + margin.y + height/2);
		else
		{
			newDisplayPosition.y = items[i-itemInRow].localPosition.y;
			newDisplayPosition.y -= height + margin.w + margin.y;
		}
		
		newDisplay.localPosition = newDisplayPosition;
	}
}
