/*
 * Builds the skin browser's horizontal pages and decides which page is centered. updateInfo copies
 * the dialog's series and owner IDs, creates missing pages, hides extra ones and sizes the content
 * to fit. snapTo turns a scroll position into a page index, reports it to the dialog and the page
 * hint, and returns the snapped position.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SkinBrowserScrollAdder : UIScrollFieldAdder {
	private SkinBrowseDialog skinBrowser;
	public Transform skinBrowserDisplayPrefab;
	private float itemWidth;
	private List<int> skinList = new List<int>();
	private List<int> staticIDs = new List<int>();
	private List<Transform> items = new List<Transform>();
	public int centeredSkin = -1;

	public SkinBrowserScrollAdder(){}

	public void initializingAdder(SkinBrowseDialog skinBrowser){
		this.skinBrowser = skinBrowser;
		base.initializingAdder();
	}

	public override void updateInfo(){
		skinList.Clear();
		skinList.AddRange(skinBrowser.currentSeries);
		staticIDs.Clear();
		staticIDs.AddRange(skinBrowser.staticIDs);

		if(items.Count<skinList.Count){
			for(int i=items.Count;i<skinList.Count;i++){
				createNewElement(i);
			}
		}
		for(int i=0;i<items.Count;i++){
			if(i<skinList.Count){
				items[i].GetComponent<SkinBrowserDisplay>().setDino(staticIDs[i],skinList[i]);
				showAnItem(items[i]);
			}else{
				hideAnItem(items[i]);
			}
		}

		if(skinList.Count<=1){
			content.width = scrollField.width;
		}else{
			// One field width plus one pitch per extra page, minus margin.x. With field 5, item 3,
			// margins 0.1 and three skins: 5-3+3.2*3-0.1 = 11.5.
			content.width = scrollField.width-itemWidth + (itemWidth+margin.x+margin.z)*(skinList.Count)-margin.x;
		}
		content.height = scrollField.height;

		skinBrowser.pageHint.updateInfo(skinList.Count);
	}

	public void resetScroll(){
		updateInfo();
		content.transform.localPosition = Vector3.zero;
		snapTo(Vector2.zero);
	}

	public override Vector2 snapTo(Vector2 currentPos){
		// The position is measured in item pitches, so each page is one item pitch; with no item
		// made yet, in field widths.
		float itemStep = itemWidth+margin.x+margin.z;
		float x = itemStep>0f ? currentPos.x/itemStep : currentPos.x/scrollField.width;
		int index = setCenter(x);
		if(index>=0){
			// The snapped position is minus the index times one pitch.
			x = (itemWidth+margin.x+margin.z)*(-index);
		}
		return new Vector2(x,float.NaN);
	}

	private int setCenter(float x){
		// Scrolling left makes x negative, so it is negated: x -1.6 rounds to -2, giving page 2,
		// which is then clamped to the list.
		int index = Mathf.RoundToInt(x)*-1;
		if(skinList.Count==0){
			centeredSkin = -1;
			return -1;
		}else if(index < 0){
			index = 0;
		}else if(index>= skinList.Count){
			index = skinList.Count-1;
		}
		centeredSkin = skinList[index];
		skinBrowser.setCenteredSkin(centeredSkin,staticIDs[index]);
		skinBrowser.pageHint.changePage(index);
		return index;
	}

	protected override void createNewElement(int i){
		Transform item = UnityEngine.Object.Instantiate(skinBrowserDisplayPrefab) as Transform;
		item.GetComponent<SkinBrowserDisplay>().initialize();
		items.Add(item);

		content.addChild(item.GetComponent<UIComponent>());
		Vector3 pos = new Vector3(0,scrollField.height*-1+0.48f,-0.1f);
		itemWidth = item.GetComponent<UIComponent>().width;
		int index = i;
		if(index==0){
			// The first page is centered in the field, and each later page sits one pitch to the
			// right of the one before.
			pos.x = scrollField.width/2f;
		}else{
			pos.x = items[i-1].localPosition.x + itemWidth + margin.x + margin.z;
		}
		item.localPosition = pos;
		return;
	}
}
