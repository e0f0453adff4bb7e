/*
 * Draws a bar for a house with one middle segment per capacity slot and a dot on the first
 * segments for each occupant. A dot is green when its occupant has stamina and red at zero. Update
 * counts the visible dots each frame; if they differ from the occupant count it calls updateInfo,
 * and otherwise it only recolors the dots. updateInfo rebuilds the segments when capacity changes
 * and toggles the dots when the occupant count changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class PeopleNumberBar : MonoBehaviour
{
	private const int DOT_GREEN = 0;
	private const int DOT_RED = 1;
	/// <summary>
	/// Local-space widths of each end cap and each slot segment.
	/// </summary>
	private const float sideLength = 0.06f;
	private const float midLength = 0.18f;

	public Sprite[] pnbarDots;
	public Transform pnbar;
	public Transform pnbarLeft;
	public Transform pnbarMidPrefab;
	public Transform pnbarRight;
	private List<Transform> pnbarMid = new List<Transform>();
	private House house;

	/// <summary>
	/// Starts at -1 so the first updateInfo always rebuilds and re-toggles.
	/// </summary>
	private int prvMaxCapacity = -1;
	private int prvPeopleCount = -1;
	private bool isHiding;

	public void initialize(House house)
	{
		this.house = house;

		// default array has 1 object
		pnbarMid.Add(pnbarMidPrefab);

		// not show
		hide();

		// Houses of the space type keep the bar hidden.
		if(house != null && house.type != (int)HouseType.space)
			show();
	}

	private void Update()
	{
		if(isHiding)
			return;

		int dotsShowAmount = 0;
		for(int i = 0; i < pnbarMid.Count; i++)
		{
			SpriteRenderer dotRenderer = pnbarMid[i].Find("PeopleNumberDot").GetComponent<SpriteRenderer>();
			if(dotRenderer.enabled)
				dotsShowAmount++;
		}
		if(house != null && dotsShowAmount != house.peopleInHouse.Count)
			updateInfo();
		else
			updateDotSprite();
	}

	public void updateInfo()
	{
		if(isHiding)
			return;

		int i;
		// Without a house both counts are -1.
		int maxCapacity = house != null? house.maxCapacity: -1;
		int peopleCount = house != null? house.peopleInHouse.Count: -1;
		float length = sideLength + midLength * pnbarMid.Count + sideLength;

		if(maxCapacity != prvMaxCapacity)
		{
			prvMaxCapacity = maxCapacity;
			// Forces the dots to be re-toggled over the new set of segments.
			prvPeopleCount = -1;
			int count = prvMaxCapacity;
			// Shrinking destroys segments from the end down to the capacity; growing clones the
			// prefab under pnbar.
			if(pnbarMid.Count > count)
			{
				for(i = pnbarMid.Count - 1; i >= count; i--)
				{
					Transform pnbarMidTrf = pnbarMid[i];
					pnbarMid.Remove(pnbarMidTrf);
					Destroy(pnbarMidTrf.gameObject);
				}
			}
			else
			{
				i = pnbarMid.Count;
				for(; i < count; i++)
				{
					Transform midBar = Transform.Instantiate(pnbarMidPrefab);
					midBar.parent = pnbar;
					pnbarMid.Add(midBar);
				}
			}

			// For a capacity of 3 the length is 0.06 + 0.54 + 0.06 = 0.66, so the left cap sits at
			// -0.27, the right cap at 0.27 and the segments at -0.27, -0.09 and 0.09.
			length = sideLength + midLength * pnbarMid.Count + sideLength;
			float left = length * -0.5f + sideLength;
			pnbarLeft.localPosition = Vector3.right * left;
			pnbarRight.localPosition = Vector3.right * (length * 0.5f - sideLength);
			for(i = 0; i < pnbarMid.Count; i++)
				pnbarMid[i].localPosition = Vector3.right * (left + midLength * i);
		}

		if(peopleCount != prvPeopleCount)
		{
			prvPeopleCount = peopleCount;

			for(i = 0; i < pnbarMid.Count; i++)
			{
				SpriteRenderer dotRenderer = pnbarMid[i].Find("PeopleNumberDot").GetComponent<SpriteRenderer>();
				dotRenderer.enabled = isHiding? (false): (i < prvPeopleCount);
			}

			updateDotSprite();
		}
	}

	private void updateDotSprite()
	{
		for(int i = 0; i < pnbarMid.Count; i++)
		{
			SpriteRenderer dotRenderer = pnbarMid[i].Find("PeopleNumberDot").GetComponent<SpriteRenderer>();
			if(dotRenderer.enabled != false)
			{
				// Finds the occupant for dot i by id in the tribe's people list; an occupant who
				// is not found keeps the green dot.
				People people = DatabaseManager.getRuntime().tribeInfo.people.Find(x => i < house.peopleInHouse.Count && x.id == house.peopleInHouse[i]);
				dotRenderer.sprite = (people == null || people.stamina > 0)? pnbarDots[0]: pnbarDots[1];
			}
		}
	}

	public float getLength()
	{
		return sideLength + midLength * pnbarMid.Count + sideLength;
	}

	/// <summary>
	/// Does nothing without a house or when already visible; the people count is reset so the dots
	/// are redrawn.
	/// </summary>
	public void show()
	{
		if(house == null)
			return;

		if(!isHiding)
			return;

		isHiding = false;
		pnbar.gameObject.SetActive(true);

		prvPeopleCount = -1;
		updateInfo();
	}

	public void hide()
	{
		if(isHiding)
			return;

		isHiding = true;
		pnbar.gameObject.SetActive(false);
	}
}
