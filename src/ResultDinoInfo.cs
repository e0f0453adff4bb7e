using UnityEngine;

/// <summary>
/// Result screen panel with the fighting dino: its picture, level and the HP it ended with.
/// </summary>
public class ResultDinoInfo : UIIcon
{
	public SpriteRenderer dinoPic;
	public UILabel levelLabel;
	public HealthBar dinoHpBar;

	public void initialize()
	{
		if (dinoPic == null && transform.Find("DinoPic") != null)
			dinoPic = transform.Find("DinoPic").GetComponent<SpriteRenderer>();
		if (levelLabel == null && transform.Find("Level") != null)
			levelLabel = transform.Find("Level").GetComponent<UILabel>();
		if (dinoHpBar == null && transform.Find("HPBar") != null)
			dinoHpBar = transform.Find("HPBar").GetComponent<HealthBar>();
	}

	/// <summary>
	/// dinoHP is the share of HP left, 0 to 1.
	/// </summary>
	public void setResultInfo(GameResultInfo resultInfo)
	{
		if (dinoPic != null)
			dinoPic.sprite = Resources.Load<Sprite>("Dino/Icons/DinoPick_No" + resultInfo.dinoSpriteID.ToString("00000"));
		if (levelLabel != null)
			levelLabel.text = "LV:" + resultInfo.dinoLevel;
		if (dinoHpBar != null)
			dinoHpBar.initialize(resultInfo.dinoHP);
	}
}
