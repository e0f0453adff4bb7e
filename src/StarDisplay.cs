/*
 * Lays out a row of maxStars slots with two layers: solid stars for the level, followed by
 * potential stars. show clamps the level, chooses star 0's x by arrangeMode, places both layers at
 * the same positions starWidth apart, and then shows each slot as solid, potential or empty.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Star display.
/// </summary>
public class StarDisplay : UIIcon 
{
	public const int maxStars = 6;
	public const float starWidth = 0.3f;

	// 0: Stars align the center
	// 1: Stars stay at (Vector3.zero)
	// 2: Stars start from center
	public int arrangeMode = 0;

	public List<UIIcon> stars = new List<UIIcon>();
	public List<UIIcon> potentialStars = new List<UIIcon>();

	private void Start()
	{
		if (stars.Count != maxStars || potentialStars.Count != maxStars) {
			Debug.LogError("StarDisplay: Not enough stars");
		}
	}

	public void show(int level, int potentialLevels)
	{
		// 合理化等級
		if (level < 1) {
			// The level is clamped to 1..6, but potentialLevels is not clamped. A total above 6
			// just fills every slot.
			level = 1;
		} else if (level > maxStars) {
			level = maxStars;
		}

		// 取得第 0 個 star 的 localPosition
		Vector3 starPos;
		switch (arrangeMode) {
			case 1:
				starPos = Vector3.zero;
				break;
			case 2:
				// For level 3 with potential 1, this gives x = -(4 - 0.5) * 0.3 = -1.05.
				starPos = Vector3.left * (level + potentialLevels - 0.5f) * starWidth ;
				break;
			default: // 0 or else
				// For level 3 with potential 1, this gives x = -(4 * 0.5 - 0.5) * 0.3 = -0.45, so
				// the four shown stars sit at -0.45, -0.15, 0.15 and 0.45 around zero.
				starPos = Vector3.left * ((level + potentialLevels) * 0.5f - 0.5f) * starWidth;
				break;
		}

		// 設定 level 的大小
		Vector3 localPos; 
		// All six slots are repositioned, including the ones that end up hidden.
		for (int i = 0; i < maxStars; i++) {
			localPos = starPos + Vector3.right * i * starWidth;
			stars[i].transform.localPosition = localPos;
			potentialStars[i].transform.localPosition = localPos;

			if (i < level) {		// 確定星星的等級
				stars[i].show();
				potentialStars[i].hide();
			} else if (i < level + potentialLevels) {
				stars[i].hide();
				potentialStars[i].show();
			} else {	// 超過星星等級
				stars[i].hide();
				potentialStars[i].hide();
			}
		}
	}

	public override void hide()
	{
		foreach (UIIcon t in stars) {
			t.hide();
		}
		foreach (UIIcon t in potentialStars) {
			t.hide();
		}
	}

	public override void setCutoff(bool _cutoff, Vector4 _cutoffArea)
	{
		foreach (UIIcon star in stars) {
			star.setCutoff(_cutoff, _cutoffArea);
		}
		foreach (UIIcon star in potentialStars) {
			star.setCutoff(_cutoff, _cutoffArea);
		}

		base.setCutoff(_cutoff, _cutoffArea);
	}
}
