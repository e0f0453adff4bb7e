/*
 * Lays out one GameIllustrationDisplay per title of an IllustrationList, creating rows only when
 * more are needed and hiding any surplus rows. getIllustration must run before updateInfo, because
 * updateInfo reads the title array that it stores.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameIllustrationScrollAdder : UIScrollFieldAdder {

	/// <summary>
	/// display of game illustration
	/// </summary>
	public Transform illustrationDisplayPrefab;
	
	string[] illustrationTitles;
	string illustrationType;

	List<Transform> itemsList = new List<Transform>();

	public override void initializingAdder(){
		base.initializingAdder();
	}

	public override void updateInfo() {
		// create elements
		// if not enough, create more
		
		if(itemsList.Count < illustrationTitles.Length) {
			for(int i = itemsList.Count; i < illustrationTitles.Length; i ++) {
				createNewElement(i);
			}
		}
		
		for(int i = 0; i < itemsList.Count; i ++) {
			if(i < illustrationTitles.Length) {
				itemsList[i].GetComponent<GameIllustrationDisplay>().setIllustrationInfo(illustrationType, illustrationTitles[i]);
				showAnItem(itemsList[i]);
			} else {
				hideAnItem(itemsList[i]);
			}
		}
		
		// Set container size
		content.transform.localPosition = Vector3.zero;
		content.width = scrollField.width;
		
		// Two or fewer entries fill the field without scrolling. Longer lists get the padding
		// plus, for each row, its height and both margins, taken from the first row.
		if(illustrationTitles.Length <= 2) {
			content.height = scrollField.height;
		} else {
			
			content.height = padding.y + padding.w;
			content.height += (margin.y + margin.w) * illustrationTitles.Length;
			content.height += itemsList[0].GetComponent<UIComponent>().height * illustrationTitles.Length;
		}
	}

	/// <summary>
	/// Replaces the current type and titles, then rebuilds the rows straight away.
	/// </summary>
	public void getIllustration(string type){
		IllustrationList list = getIllustrationList(type);
		
		illustrationType = list.illustrationType;
		illustrationTitles = list.illustrationTitles;

		updateInfo();
	}

	IllustrationList getIllustrationList(string type){
		return new IllustrationList(type);
	}
	
	protected override void createNewElement(int i) {
		Transform temp = Instantiate(illustrationDisplayPrefab);

		temp.GetComponent<GameIllustrationDisplay>().initizlize();
		
		itemsList.Add(temp);
		content.addChild(temp.GetComponent<UIIcon>());
		
		Vector3 pos = new Vector3(1.44f, 0.0f, -0.1f);
		float scale = temp.GetComponent<UIComponent>().height;
		
		// The first row is centred half a row below the top padding and margin; each later row
		// steps down one row height plus both margins from the previous row.
		if(i == 0) {
			pos.y = - (padding.y + margin.y + scale / 2.0f);
		} else {
			pos.y = itemsList[i - 1].localPosition.y;
			pos.y -= margin.y + margin.w + scale;
		}
		
		temp.localPosition = pos;
	}
}
