/*
 * Defines per-level tribal data, read from server JSON or from given values: how many of each
 * building type may be built, and the experience needed for the next level. Each class assigns its
 * read-only properties only through init.
 */
using LitJson;

/// <summary> 建物等级与数量限制 </summary>
[System.Serializable]
public class TribalBuildLimit {
	/// <summary>
	/// Leaves every limit at zero.
	/// </summary>
	public TribalBuildLimit() { }

	public TribalBuildLimit(int level, int house, int arrowTower, int eggTower, int wall, int dinoZoo) {
		this.init(level, house, arrowTower, eggTower, wall, dinoZoo);
	}

    public TribalBuildLimit(JsonData json) {
        // The JSON key voodooTower feeds house, matching getLimit, and any missing key yields -1.
        this.init(JsonToValue.Int(json, "lv", -1), JsonToValue.Int(json, "voodooTower", -1), JsonToValue.Int(json, "arrowTower", -1),
            JsonToValue.Int(json, "eggTower", -1), JsonToValue.Int(json, "wall", -1), JsonToValue.Int(json, "dinoZoo", -1));
    }

    /// <summary>部落等级</summary>
	public int level { get; private set; }
	/// <summary>小屋 数量限制</summary>
	public int house { get; private set; }
	/// <summary>弓箭塔 数量限制</summary>
	public int arrowTower { get; private set; }
	/// <summary>守护蛋 数量限制</summary>
	public int eggTower { get; private set; }
	/// <summary>城墙 数量限制</summary>
	public int wall { get; private set; }
	/// <summary>养兽栏 数量限制</summary>
	public int dinoZoo { get; private set; }

	private void init(int level, int house, int arrowTower, int eggTower, int wall, int dinoZoo) {
		this.level = level;
		this.house = house;
		this.arrowTower = arrowTower;
		this.eggTower = eggTower;
		this.wall = wall;
		this.dinoZoo = dinoZoo;
	}

	/// <summary>
	/// The int is cast to HouseType unchecked, so a value outside the listed cases reaches the
	/// default branch.
	/// </summary>
	public int getLimit(int type) {
		return this.getLimit((HouseType)type);
	}

	public int getLimit(HouseType type) {
		switch (type) {
			// A voodoo tower is counted by house. Anything not listed below, including values no
			// enum member names, returns dinoZoo.
			case HouseType.voodooTower: return house;
			case HouseType.arrowTower: return arrowTower;
			case HouseType.eggTower: return eggTower;
			case HouseType.wall: return wall;
			default: return dinoZoo;
		}
	}
}

/// <summary> 下个等级所要求的经验值 </summary>
[System.Serializable]
public class TribalExpLimit {
	public TribalExpLimit() { }

	public TribalExpLimit(int lv, int requireExp) {
		this.init(lv, requireExp);
	}

	public TribalExpLimit(JsonData json) {
		// Missing keys become -1.
		this.init(JsonToValue.Int(json, "lv", -1), JsonToValue.Int(json, "requireExp", -1));
	}

	public int lv { get; private set; }
	public int requireExp { get; private set; }

	private void init(int lv, int requireExp) {
		this.lv = lv;
		this.requireExp = requireExp;
	}
}
