/*
 * Presents the tribe's totem as a Tower whose identity, attack and profit values are all fixed,
 * with its level, photo and HP taken from the tribe's info. initialize caches the tribe and the
 * three pivot transforms that updateAvatar rebuilds, so it must run before updateAvatar. The
 * avatar is assembled from a bottom prefab chosen by tribal level, with a country marker, a fixed
 * middle piece and, when a photo is set, a top piece. Each list-valued property builds a new list
 * on every read.
 */
using UnityEngine;
using System.Collections.Generic;

public class Totem : Tower
{
	public const int totemType = 8;

	TribalInfoObject tribalInfo;
	Transform totemBottomPivot;
	Transform totemMiddlePivot;
	Transform totemTopPivot;

	// Status
	public override int id					{get{return 0;}}
	public override string name				{get{return dbManager.localeString(new object[]{"houseNames", "totem", 1});}}
	public override int type				{get{return totemType;}}
	public override int positionID			{get{return 0;}}
	public override int maxCapacity			{get{return 0;}}
	public override int level				{get{return tribalInfo.tribalLevel;}}

	// Battle
	public override float baseHP			{get{return maxHP;}}
	public override float hpMultiplier		{get{return 1;}}
	public override float baseAtk			{get{return 0;}}
	public override float atkSpeed			{get{return 0;}}
	/// <summary>
	/// HP grows with the tribe's tower count raised to the power 1.5. Example: 4 towers give 4^1.5
	/// = 8, so the HP is 500 + 880 = 1380.
	/// </summary>
	public override float maxHP				{get{return 500 + 110 * Mathf.Pow(TribalInfoObject.towerCount(tribalInfo), 1.5f);}}
	public override float atk				{get{return 0;}}
	public override float dps				{get{return 0;}}
	public override Element element			{get{return Element.none;}}

	// Profit
	public override float profitBasis		{get{return 0;}}
	public override int profitLimit			{get{return 0;}}
	public override int profitType			{get{return 0;}}
	public override long profitStartTime	{get{return 0;}}
	public override int profit				{get{return 0;}}

	// Construction
	public override float statusDown		{get{return 1;}}
	public override float damagedLevel		{get{return 0;}}

	// Photo
	public override int photoID
	{
		get{
			return tribalInfo.photoID_Totem;
		}
		set{
			// The setter writes through to the tribe's info; the displayed top piece changes only
			// when updateAvatar runs again.
			tribalInfo.photoID_Totem = value;
		}
	}

	// Dino
	public override List<int> peopleInHouse
	{
		get{
			return new List<int>();
		}
	}
	public override List<int> defendedAreaPeopleSequence
	{
		get
		{
			List<int> people = new List<int>();
			// Five −1 entries contain no positive value, so a people count over this list comes
			// out as zero.
			people.AddRange(new int[]{-1, -1, -1, -1, -1});
			return people;
		}
	}

	// Capacity
	public override List<int> equipDinoIds
	{
		get
		{
			List<int> dinos = new List<int>();
			// Three −1 entries count as three open slots with no dino in SoulNumberBar's rules,
			// which treat −2 as a missing slot and 0 or above as filled.
			dinos.AddRange(new int[]{-1, -1, -1});
			return dinos;
		}
	}

	public override void initialize (TribalManager tribalManager, HouseDynamicInfoObject data)
	{
		dbManager = DatabaseManager.getRuntime();

		this.tribalManager = tribalManager;
		tribalInfo = tribalManager.tribe;

		avatar = transform.Find("Avatar");
		sAnim = avatar.GetComponent<SkeletonAnimation>();
		totemBottomPivot = avatar.Find("TotemBottom").Find("Pivot");
		totemMiddlePivot = avatar.Find("TotemMiddle").Find("Pivot");
		totemTopPivot = avatar.Find("TotemTop").Find("Pivot");

		updateAvatar();
	}

	public void updateAvatar ()
	{
		// Children of each pivot are removed before new pieces are added, so repeated calls
		// replace the pieces rather than stacking them.
		foreach (Transform t in totemBottomPivot)
		{
			Destroy(t.gameObject);
		}
		foreach(Transform t in totemMiddlePivot)
		{
			Destroy(t.gameObject);
		}
		foreach(Transform t in totemTopPivot)
		{
			Destroy(t.gameObject);
		}

		// Every ten tribal levels selects the next bottom model: level 25 gives 25 / 10 = 2.5,
		// which floors to 2, plus 1 is 3, loading "TotemBottom_03".
		int totemBottomID = Mathf.FloorToInt((float)tribalInfo.tribalLevel / 10) + 1;
		Transform totemBottom = Resources.Load<Transform>("Totem/TotemBottom_" + totemBottomID.ToString("00"));
		Transform totemBottomTrans = (Transform)Instantiate(totemBottom);
		totemBottomTrans.parent = totemBottomPivot;
		totemBottomTrans.localPosition = Vector3.zero;
		totemBottomTrans.localRotation = Quaternion.identity;
		totemBottomTrans.localScale = Vector3.one;

		int countryID = tribalInfo.country;
		totemBottomTrans.Find("CountryMarker").GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Totem/Textures/CountryMark_" + countryID);

		Transform totemMiddle = Resources.Load<Transform>("Totem/TotemMiddle");
		Transform totemMiddleTrans = (Transform)Instantiate(totemMiddle);
		totemMiddleTrans.parent = totemMiddlePivot;
		totemMiddleTrans.localPosition = Vector3.zero;
		totemMiddleTrans.localRotation = Quaternion.identity;
		totemMiddleTrans.localScale = Vector3.one;

		int photoID = tribalInfo.photoID_Totem;
		// A negative photo ID leaves the top pivot empty; otherwise the ID is zero-padded to three
		// digits in the sprite path, so 7 loads "TotemTop_007".
		if(photoID >= 0){
			Transform totemTop = Resources.Load<Transform>("Totem/TotemTop");
			Transform totemTopTrans = (Transform)Instantiate(totemTop);
			totemTopTrans.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Totem/Textures/TotemTop_" + photoID.ToString("000"));
			totemTopTrans.parent = totemTopPivot;
			totemTopTrans.localPosition = Vector3.zero;
			totemTopTrans.localRotation = Quaternion.identity;
			totemTopTrans.localScale = Vector3.one;
		}

		sAnim.Update(Time.deltaTime);
	}
}
