using System;
using LitJson;

/// <summary>
/// What destroying a building of houseType in a raid gives: amount of rewardType (wood or stone).
/// </summary>
[Serializable]
public class PVPDestoryTowerReward
{
	public HouseType houseType;
	public DatabaseManager.ItemType rewardType;
	public int amount;

	public PVPDestoryTowerReward(JsonData json)
	{
		houseType = (HouseType)json.Int("houseType", Database.INVALID);
		rewardType = (DatabaseManager.ItemType)json.Int("rewardType", Database.INVALID);
		amount = json.Int("amount", 0);
	}

	public PVPDestoryTowerReward(PVPDestoryTowerReward other)
	{
		houseType = other.houseType;
		rewardType = other.rewardType;
		amount = other.amount;
	}
}
