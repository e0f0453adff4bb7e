/*
 * Merges skin skill entries so each target-and-type pair appears once with a summed value, sorts
 * them, and fills a column of rows cloned from the first row. Unused rows are hidden by pushing
 * them back in depth. Callers read height afterwards to place the surrounding UI.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SkinAbilityList : UIIcon{
	public List<SkinAbilityDisplay> items = new List<SkinAbilityDisplay>();
	private List<DinoSkinSkillInfo> data = new List<DinoSkinSkillInfo>();

	public SkinAbilityList(){}

	public void setData(List<DinoSkinSkillInfo> skillList){
		data.Clear();
		foreach(DinoSkinSkillInfo i in skillList){
			// Entries that share target and type collapse into one holding the sum, e.g. two +5
			// entries become one +10.
			DinoSkinSkillInfo dR = data.Find(x => x.target==i.target && x.type==i.type);
			if(dR!=null){
				dR.value += i.value;
			}else{
				data.Add(new DinoSkinSkillInfo(i));
			}
		}

		data.Sort(sorting);

		if(items.Count<data.Count){
			for(int i=items.Count;i<data.Count;i++){
				Transform moved = UnityEngine.Object.Instantiate(items[0].transform) as Transform;
				addChild(moved.GetComponent<UIComponent>());
				items.Add(moved.GetComponent<SkinAbilityDisplay>());
				moved.localPosition = items[i-1].transform.localPosition + Vector3.down*0.3f;
			}
		}
		for(int i=0;i<items.Count;i++){
			if(i<data.Count){
				items[i].GetComponent<SkinAbilityDisplay>().setData(data[i]);
				showAnItem(items[i].transform);
			}else{
				hideAnItem(items[i].transform);
			}
		}

		// The first row is 0.32 high and each further row adds 0.3, so 3 entries give 0.92.
		height = 0.32f+0.3f*(data.Count-1);
	}

	private void hideAnItem(Transform i){
		Vector3 temp = i.localPosition;
		temp.z = 50;
		i.localPosition = temp;
	}

	private void showAnItem(Transform i){
		Vector3 temp = i.localPosition;
		temp.z = 0;
		i.localPosition = temp;
	}

	private static int sorting(DinoSkinSkillInfo a, DinoSkinSkillInfo b){
		float aV = a.target+(int)a.type*0.1f;
		float bV = b.target+(int)b.type*0.1f;
		return aV.CompareTo(bV);
	}
}
