/*
 * Draws a segmented bar under a tower, with one middle segment for each slot in the tower's
 * three-entry equipDinoIds that is not −2 and a lit dot for each entry that is 0 or above.
 * updateInfo recounts both values, adds or destroys segment instances to match the capacity, and
 * lays them out around the bar's centre. getLength reports the width from the last count so
 * SLGTower can place this bar beside its neighbour.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoulNumberBar : MonoBehaviour
{
	const float sideLength = 0.06f;
	const float midLength = 0.18f;

	Tower tower;

	public Transform dnbar;
	public Transform dnbarLeft;
	public Transform dnbarMidPrefab;

	List<Transform>	 dnbarMid = new List<Transform>();

	public Transform dnbarRight;

	int maxCapacity = 0;

	// 0 ~ 3
	int dinoCount = 0;
	/// <summary>
	/// Previous counts start at −1 so the first refresh always updates the dots.
	/// </summary>
	int prvMaxCapacity = -1;
	int prvDinoCount = -1;

	bool isHiding = false;

	public void initialize(Tower tower)
	{
		this.tower = tower;

		// The prefab itself becomes the first segment and is reused, so only extra segments are
		// instantiated.
		dnbarMid.Add(dnbarMidPrefab);

		// hide then show forces the hidden flag on, because show does nothing unless the bar is
		// hidden.
		hide ();
		if (tower != null)
		{
			show ();
		}
	}

	public void updateInfo()
	{
		if (isHiding) {
			return;
		}

		maxCapacity = 0;
		dinoCount = 0;

		if (tower != null)
		{
			for (int i = 0; i < 3; i++)
			{
				if (tower.equipDinoIds[i] != -2)
				{
					maxCapacity++;
				}

				if (tower.equipDinoIds[i] >= 0)
				{
					dinoCount++;
				}
			}
		}

		if (maxCapacity == 0)
		{
			dnbar.gameObject.SetActive(false);
			return;
		}

		int max = maxCapacity;
		if (dnbarMid.Count > max)
		{
			for (int i = dnbarMid.Count - 1; i >= max; i--)
			{
				Transform mid = dnbarMid[i];
				dnbarMid.Remove(mid);
				Destroy(mid.gameObject);
			}
		}
		else
		{
			for (int i = dnbarMid.Count; i < max; i++)
			{
				Transform newMid = (Transform)Instantiate(dnbarMidPrefab);
				newMid.parent = dnbar;
				dnbarMid.Add(newMid);
			}
		}

		float dnbar_length = sideLength + midLength * dnbarMid.Count + sideLength;




		// Example: with capacity 2 the bar is 0.06 + 0.36 + 0.06 = 0.48 long, so x = −0.18, the
		// segments sit at −0.18 and 0, and the right cap sits at 0.18.
		float x = dnbar_length * -0.5f + sideLength;
		dnbarLeft.localPosition = Vector3.right * x;

		dnbarRight.localPosition = Vector3.right * (dnbar_length * 0.5f - sideLength);

		for (int i = 0; i < dnbarMid.Count; i++)
		{
			dnbarMid[i].localPosition = Vector3.right * (x + midLength * i);
		}

		if (maxCapacity != prvMaxCapacity || dinoCount != prvDinoCount)
		{
			prvMaxCapacity = maxCapacity;
			prvDinoCount = dinoCount;

			for (int i = 0; i < dnbarMid.Count; i++)
			{
				dnbarMid[i].Find("DinoNumberDot").GetComponent<SpriteRenderer>().enabled = isHiding ? false : i < dinoCount;
			}
		}
	}

	public float getLength ()
	{
		if (maxCapacity > 0) {
			return sideLength + midLength * maxCapacity + sideLength;
		} else {
			return 0;
		}
	}

	public void show()
	{
		if (tower == null || !isHiding) { return; }

		isHiding = false;

		if ((tower.type == (int)HouseType.voodooTower) || (tower.type == (int)HouseType.arrowTower) || (tower.type == (int)HouseType.eggTower) || (tower.type == (int)HouseType.wall)) {
			dnbar.gameObject.SetActive(true);
		}

		// Resetting the previous count forces the dots to be redrawn after the bar is shown again.
		prvDinoCount = -1;
		updateInfo();
	}

	public void hide()
	{
		if(isHiding){ return; }

		isHiding = true;
		dnbar.gameObject.SetActive(false);
	}
}
