using UnityEngine;
using System;

/// <summary>
/// Countdown sign shown over a tower while it is being built, with the speed-up cost in soul
/// gems; the tower's counterpart of ZooConstructionSign.
/// </summary>
public class ConstructionSign : MonoBehaviour
{
	private DatabaseManager dbManager;
	private SLGTower slgTower;

	public TextMesh timeLeftLabel;
	public TextMesh speedupCostLabel;
	public SpriteRenderer soulgemIcon;
	public UIButton speedupButton;

	public void initialize(){
		dbManager = DatabaseManager.getRuntime();
		slgTower = GetComponentInParent<SLGTower>();
		updateTimeLeft();
	}

	/// <summary>
	/// Returns the remaining ticks, or -1 after hiding the sign when the tower is not being built
	/// or its time has run out.
	/// </summary>
	public long updateTimeLeft(){
		Tower tower = slgTower.tower;
		if (tower.profitType != (int)DatabaseManager.ProfitType.constructing){
			hide();
			return -1;
		}

		TimeSpan remain = new TimeSpan(Tower.getConstructionTime(tower.dynamicData, dbManager));

		if (remain.Ticks < 0){
			hide();
			return -1;
		}

		timeLeftLabel.text = ((int)remain.TotalHours).ToString("0") + ":" + remain.Minutes.ToString("00") + ":" + remain.Seconds.ToString("00");

		int cost = DatabaseManager.speedUpSoulGemRate(remain);
		speedupCostLabel.text = cost.ToString();

		UILabel.centerWithIcon(soulgemIcon.GetComponent<UIIcon>(), speedupCostLabel.GetComponent<UILabel>(), speedupButton.transform.position + new Vector3(0, 0, -0.1f), 0.08f);

		show();

		return remain.Ticks;
	}

	public void show(){
		GetComponent<Renderer>().enabled = true;
		timeLeftLabel.GetComponent<Renderer>().enabled = true;
		speedupCostLabel.GetComponent<Renderer>().enabled = true;
		soulgemIcon.GetComponent<Renderer>().enabled = true;
		speedupButton.show();
	}

	public void hide(){
		GetComponent<Renderer>().enabled = false;
		timeLeftLabel.GetComponent<Renderer>().enabled = false;
		speedupCostLabel.GetComponent<Renderer>().enabled = false;
		soulgemIcon.GetComponent<Renderer>().enabled = false;
		speedupButton.hide();
	}
}
