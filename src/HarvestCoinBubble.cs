/*
 * Shows a tower's accumulated profit, time to its cap, damage, element and whether any resident
 * has run out of stamina, and forwards taps to the tower's harvest. It reads everything from the
 * SLGTower on its parent, so it must sit under one; space towers keep it hidden.
 */
using UnityEngine;

public class HarvestCoinBubble : MonoBehaviour {
	private DatabaseManager dbManager;

	public UIIcon normalBG;
	public UIIcon damagedBG;
	public SpriteRenderer elementIcon;
	public UIIcon deadIcon;
	public TextMesh timeLeftLabel;
	public HealthBar progressBar;
	public UILabel profitLabel;
	public UIIcon coinIcon;
	public UIIcon damagedState;

	public Sprite[] elementSprites;
	private SLGTower slgTower;

	private bool isHiding;

	public void initialize(float currentProfit)
	{
		dbManager = DatabaseManager.getRuntime();
		slgTower = transform.parent.GetComponent<SLGTower>();
		
		if (slgTower.tower.type != (int)HouseType.space)
		{
			progressBar.initialize(currentProfit / slgTower.tower.profitLimit);
			updateProfit(currentProfit);
			
			GetComponent<UIEventListener>().OnTapDelegateList += slgTower.harvest;
			GetComponent<UIEventListener>().OnPressEndDelegateList += slgTower.harvest;
			show();
		}
		else
		{
			hide();
		}
	}

	public void updateProfit (float currectProfit) {
		if (isHiding)
		{
			return;
		}

		// Time left treats profitBasis as the gain per minute, multiplied by residents plus one: a
		// limit of 100, profit of 40, basis of 2 and 2 residents give (60 / 2) / 3 = 10 minutes,
		// or 600000 ms.
		float peopleNum = slgTower.tower.peopleInHouse.Count;
		float profitLimit = slgTower.tower.profitLimit;
		float profitBasis = slgTower.tower.profitBasis;

		float timeRatio = ((profitLimit - currectProfit) / profitBasis) / (peopleNum + 1);
		long timeLeft = Mathf.FloorToInt(timeRatio * 1000 * 60);

		string timeString = UILabel.getTimeLeftString(timeLeft);
		
		progressBar.HP = currectProfit / profitLimit;
		timeLeftLabel.text = timeString;
		profitLabel.text = Mathf.FloorToInt(currectProfit).ToString() + "/" + profitLimit;
		UILabel.centerWithIcon(coinIcon, profitLabel, new Vector3(timeLeftLabel.transform.position.x, profitLabel.transform.position.y, profitLabel.transform.position.z), 0.08f);
	}

	public void updateInfo()
	{
		updateVilliagerHealthStatus();
		updateElement();
		updateDamageInfo();
	}

	private void updateVilliagerHealthStatus()
	{
		for (int i = 0; i < slgTower.tower.peopleInHouse.Count; i++)
		{
			// One resident with stamina at or below zero is enough to show the dead icon.
			if (dbManager.tribeInfo.people.Find(x => x.id == slgTower.tower.peopleInHouse[i] && x.stamina <= 0) != null)
			{
				deadIcon.show();
				return;
			}
		}
		deadIcon.hide();
	}

	private void updateElement()
	{
		// The element's numeric value indexes elementSprites, so the array needs an entry for
		// every element value.
		elementIcon.sprite = elementSprites[(int)slgTower.tower.element];
	}

	private void updateDamageInfo()
	{
		// Damage levels above 1 switch to the damaged background and marker.
		if (slgTower.tower.damagedLevel > 1)
		{
			normalBG.hide();
			damagedBG.show();
			damagedState.show();
		}
		else
		{
			normalBG.show();
			damagedBG.hide();
			damagedState.hide();
		}
	}

	private void OnMouseUp()
	{
		gameObject.AddComponent<BouncyEffect>().begin(0.6f);
		SFXspeaker.play(gameObject, "coin_collect", 1.0f);
	}

	public void show()
	{
		GetComponent<UIIcon>().show();
		progressBar.show();
		// show refreshes the icons, but the profit text keeps its last value, because updateProfit
		// does nothing while hidden.
		updateInfo();
		isHiding = false;
	}

	public void hide()
	{
		GetComponent<UIIcon>().hide();
		progressBar.hide();
		isHiding = true;
	}
}
