/*
 * Shows a house's remaining build time and speed-up cost, read from the Zoo on its parent object,
 * which initialize looks up, so the sign must be that object's child.
 */
using UnityEngine;
using System;

public class ZooConstructionSign : MonoBehaviour
{
	private DatabaseManager dbManager;
	private Zoo zoo;
	
	public TextMesh timeLeftLabel;
	public TextMesh speedupCostLabel;
	public SpriteRenderer soulgemIcon;
	public UIButton speedupButton;

	public void initialize(){
		dbManager = DatabaseManager.getRuntime();
		zoo = transform.parent.gameObject.GetComponent<Zoo>();
		updateTimeLeft();
	}
	
	/// <summary>
	/// Returns the remaining build ticks, or -1 with every part hidden when the house isn't
	/// building or its time has run out.
	/// </summary>
	public long updateTimeLeft(){
		if (!zoo.isBuilding){
			hide();
			return -1;
		}
		
		TimeSpan remain = new TimeSpan(Zoo.getConstructionTime(zoo.data, dbManager));
		
		if (remain.Ticks < 0){
			hide();
			return -1;
		}
		
		// Days are not shown here, so build times of a day or more count them as hours.
		timeLeftLabel.text = ((long)remain.TotalHours).ToString("0") + ":" + remain.Minutes.ToString("00") + ":" + remain.Seconds.ToString("00");
		
		// The cost is derived from the same remaining span the label shows.
		int cost      = DatabaseManager.speedUpSoulGemRate(remain);
		speedupCostLabel.text = cost.ToString ();
		
		// Centers cost and gem icon together just in front of the speed-up button.
		UILabel.centerWithIcon(soulgemIcon.GetComponent<UIIcon>(), speedupCostLabel.GetComponent<UILabel>(), speedupButton.transform.position + new Vector3(0, 0, -0.1f), 0.08f);
		
		show();
		
		return remain.Ticks;
	}
	
	public void show(){
		GetComponent<Renderer>().enabled 		= true;
		timeLeftLabel.GetComponent<Renderer>().enabled 	= true;
		speedupCostLabel.GetComponent<Renderer>().enabled = true;
		soulgemIcon.GetComponent<Renderer>().enabled 	= true;
		speedupButton.show();
	}
	
	public void hide(){
		GetComponent<Renderer>().enabled = false;
		timeLeftLabel.GetComponent<Renderer>().enabled 	= false;
		speedupCostLabel.GetComponent<Renderer>().enabled = false;
		soulgemIcon.GetComponent<Renderer>().enabled 	= false;
		speedupButton.hide();
	}
}
