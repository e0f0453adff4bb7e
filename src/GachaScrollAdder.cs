using UnityEngine;
using System.Collections.Generic;

public class GachaScrollAdder : UIScrollFieldAdder {

	/// <summary>
	/// Database management which deals with loading and saving of databse
	/// </summary>
	DatabaseManager dbManager;

	/// <summary>
	/// used to communicate with parent page
	/// </summary>
	GachaPage gachaPage;
	
	/// <summary>
	/// display of every shop item
	/// </summary>
	public Transform gachaDisplayPrefab;
	
	List<DrawData> gachaList = new List<DrawData>();
	
	List<Transform> items = new List<Transform>();

	public void initializingAdder(GachaPage gachaPage){
		dbManager = DatabaseManager.getRuntime();
		this.gachaPage = gachaPage;
		
		initializingAdder();
	}
	
	public override void updateScrollFieldElements() {
		
	}
	
	/// <summary>
	/// Updates the info of Shop Display
	/// </summary>
	public override void updateInfo()
	{
		getGachaList();
		
		// create elements
		// if not enough, create more
		
		if(items.Count < gachaList.Count){
			for(int i = items.Count; i < gachaList.Count; i ++){
				createNewElement(i);
			}
		}
		
		for(int i = 0; i < items.Count; i ++){
			if(i < gachaList.Count) {
				items[i].GetComponent<GachaDisplay>().setData(gachaList[i]);
				showAnItem(items[i]);
			} else {
				hideAnItem(items[i]);
			}
		}
		
		// Set container size
		content.width = scrollField.width;
		
		if(gachaList.Count <= 2) {
			content.height = scrollField.height;
		} else {
			content.height = padding.y + padding.w;
			// Each offer row is taken as 2 units tall, matching the spacing used in
			// createNewElement.
			content.height += 2f * gachaList.Count;
			content.height += (margin.y + margin.w) * gachaList.Count;
		}
	}
	
	void getGachaList(){
		gachaList.Clear();

		foreach(KeyValuePair<int, DrawData> item in dbManager.drawSettings) {
			DrawData gachaItem = item.Value;
			
			// Only offers strictly between their start and end time are listed; both bounds are
			// excluded. Order follows the dictionary.
			if(gachaItem.startTime < DatabaseManager.now && DatabaseManager.now < gachaItem.endTime) {
				gachaList.Add(gachaItem);
			}
		}
	}
	
	protected override void createNewElement(int i) {
		Transform temp = Instantiate(gachaDisplayPrefab);
		
		temp.GetComponent<GachaDisplay>().initialize(gachaPage);
		
		items.Add(temp);
		content.addChild(temp.GetComponent<UIComponent>());
		
		Vector3 pos = new Vector3(3.34f, -0.76f, -0.1f);
		
		float scale = 2.0f;
		
		if(i == 0) {
			// The first row sits at -0.76 below the padding and margin; later rows step down 2
			// plus margins from the previous one.
			pos.y = -0.76f - (padding.y + margin.y);
		} else {
			pos.y = items[i - 1].localPosition.y;
			pos.y -= scale + margin.w + margin.y;
		}
		
		temp.localPosition = pos;
	}
}
