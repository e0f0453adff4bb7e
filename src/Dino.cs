/*
 * Wraps one dino in the scene. It pairs a per-instance record (dynamicData) with that species'
 * settings entry (staticData, looked up by staticDataID). Most properties forward to one of these
 * two records. Derived stats such as maxHP, atk and maxExp are static methods that take the
 * records as arguments, so they also work without a scene object. initialize must run before any
 * property is read. gainExp returns an updated copy of a record, and the other static helpers walk
 * evolution links forward through evoID or back through evoFromID.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class Dino : MonoBehaviour {

    /// <summary>
    /// These are kept only to feed guild and tribal bonuses into getMaxHP and getAtk.
    /// </summary>
    private DatabaseManager dbManager;
    private TribalInfoObject tribalInfo;
    private GuildSummaryInfoObject guildSummary;
	
    // MonoBehavior
    public HPController hpCtrl;
    public HealthBar hpBar;
    public SkeletonAnimation sAnim;
	
    /// <summary>
    /// Looked up only in initialize; updateDynamicData replaces dynamicData alone.
    /// </summary>
    public DinoStaticInfoObject staticData { get; private set; }
    public DinoDynamicInfoObject dynamicData { get; private set; }

   

    // shortcuts
    public int id
    {
        get { return dynamicData.id; }
    }
    /// <summary>
    /// The nickname "default" means no custom name, and then the localized species name is shown.
    /// </summary>
    public string nickname
    {
        get 
        {
            if (dynamicData.nickname == "default")
                return dbManager.localeString("dinos", dynamicData.staticDataID, "name");
            else
                return dynamicData.nickname;
        }
        set { dynamicData.nickname = value; }
    }
    public int staticDataID
    {
        get { return dynamicData.staticDataID; }
    }
    public int curSkin
    {
        get { return dynamicData.curSkin; }
    }
    public int dinoZooID
    {
        get { return dynamicData.dinoZooID; }
        set { dynamicData.dinoZooID = value; }
    }
    public int dinoZooType
    {
        get { return staticData.dinoZooType; }
    }
    public bool isLock
    {
        get { return dynamicData.isLocked; }
        set { dynamicData.isLocked = value; }
    }
    public int discoverId
    {
        get { return dynamicData.discoverId; }
        set { dynamicData.discoverId = value; }
    }
    public long startDiscoverTime
    {
        get { return dynamicData.startDiscoverTime; }
        set { dynamicData.startDiscoverTime = value; }
    }

    public int starLevel
    {
        get { return staticData.starLevel; }
    }
    
    public int level {
        get { return dynamicData.level; }
        set { dynamicData.level = value; }
    }
    public int curLevelCap
    {
        get { return dynamicData.curLevelCap; }
        set { dynamicData.curLevelCap = value; }
    }
    public int maxLevel
    {
        get { return staticData.maxLevel; }
    }
    public int exp
    {
        get { return dynamicData.exp; }
        set { dynamicData.exp = value; }
    }
    /// <summary>
    /// The experience needed to leave the current level; see getMaxExp.
    /// </summary>
    public int maxExp
    {
        get { return getMaxExp(dynamicData,staticData); }
    }

    public int soulLevel {
        get { return dynamicData.soulLevel; }
        set { dynamicData.soulLevel = value; }
    }
    public int soulExp {
        get { return dynamicData.soulExp; }
        set { dynamicData.soulExp = value; }
    }
    public int evoID
    {
        get { return staticData.evoID; }
    }
    public int nextSoulExpLimit
    {
        get { return dynamicData.getSoulExpLimit(); }
    }
    public long startHealingTime
    {
        get { return dynamicData.startHealingTime; }
        set { dynamicData.startHealingTime = value; }
    }
    /// <summary>
    /// Indexed by soulLevel, so soulLevel must stay within 0 to maxSoulLevel (6), one entry per
    /// level.
    /// </summary>
    public static readonly float[] size = {0.032f, 0.033f, 0.034f, 0.035f, 0.036f, 0.037f, 0.039f};
    public const int maxSoulLevel = 6;

    public float stamina
    {
        get { 
			return Dino.getStamina(dynamicData,dbManager);
		}
        // The value is truncated when stored, so 12.9 becomes 12.
        set { dynamicData.staminaBase = (int)value; }
    }
    public float maxStamina
    {
        get { return dbManager.dinoMaxStamina; }
    }
    public float dps
    {
        // Gives 0 instead of dividing when atkSpeed is zero or negative.
        get { return atkSpeed > 0 ? (atk / atkSpeed) : 0; }
    }
    public float atkSpeed
    {
        get { return staticData.atkSpeed; }
    }
    public List<int> runeID
    {
        get { return dynamicData.runeID; }
    }
    public List<int> battleItems
    {
        get { return dynamicData.battleItems; }
    }

	// 雖然最終數值只是一個 float , 但是運作時應該以 int 四捨五入
	public int maxHP
    {
        get
		{
			return Dino.getMaxHP(dynamicData,staticData,dbManager,tribalInfo,guildSummary);
		}
    }
	public int atk
    {
        get
		{
			return Dino.getAtk(dynamicData,staticData,dbManager,tribalInfo,guildSummary);
		}
    }


	/// <summary>
	/// For star level 3 and level 10: 9 + floor(10^1.6 ≈ 39.81) = 48.
	/// </summary>
	public static int getMaxExp(DinoDynamicInfoObject dynamicData, DinoStaticInfoObject staticData)
	{
		return 3 * staticData.starLevel + (Mathf.FloorToInt(Mathf.Pow(dynamicData.level, 1.6f)));
	}

	public static int getRequiredStamina(DinoDynamicInfoObject dynamicData, DatabaseManager dbManager)
	{
		// For a constant of 5, a base of 0.5 and level 7: floor(5 + 3.5) = 8.
		return Mathf.FloorToInt(dbManager.staminaCostConst + dynamicData.level * dbManager.staminaCostBase);
	}

	public static float getStamina(DinoDynamicInfoObject dynamicData, DatabaseManager dbManager)
	{
		return dynamicData.staminaBase;
	}

	public static int getMaxHP(DinoDynamicInfoObject dynamicData,
	                           DinoStaticInfoObject staticData,
	                           DatabaseManager dbManager, 
	                           TribalInfoObject tribalInfo,
	                           GuildSummaryInfoObject guildSummaryInfoObject)
	{
		{
			// Level 1 gives baseHP and maxLevel gives maxHP, scaled by the ivHp multiplier. With
			// 100 to 1000 over ten levels, level 4 gives 400 before ivHp.
			float hpValue = Mathf.Lerp((float)staticData.baseHP, 
			                           (float)staticData.maxHP, 
			                           (dynamicData.level - 1f) / (staticData.maxLevel - 1f)) * dynamicData.ivHp;

			// Adds 5% per soul level, so soul level 6 multiplies by 1.3.
			hpValue *= 1f + 0.05f * dynamicData.soulLevel;

			// Negative rune entries are skipped. Only HPRune items add their parameter, as a flat
			// amount.
			for (int j = 0; j < dynamicData.runeID.Count; j++)
			{
				if (dynamicData.runeID[j] < 0)
					continue;
				
				int runeType = dbManager.itemSettings[dynamicData.runeID[j]].type;
				if (runeType == (int)ItemStaticInfoObject.ItemType.HPRune )
				{
					hpValue += dbManager.itemSettings[dynamicData.runeID[j]].parameter;
				}
			}


			hpValue += DinoSkinStaticInfoObject.getSkillsEffect(dynamicData,dbManager,0,DinoSkinSkillType.HP);
			float factor = 1f;


			// The guild skill effect scales the whole sum, including the rune and skin amounts
			// added above.
			factor += GuildStaticSkillInfoObject.getGuildStaticSkillInfo(GuildSkillList.DinoHp, dbManager, guildSummaryInfoObject).effect;
			
			hpValue *= factor;
			// Rounds down, so 1234.9 becomes 1234.
			return Mathf.FloorToInt(hpValue);
		}
	}

	public static int getAtk(DinoDynamicInfoObject dynamicData,
	                         DinoStaticInfoObject staticData,
	                         DatabaseManager dbManager, 
	                         TribalInfoObject tribalInfo,
	                         GuildSummaryInfoObject guildSummaryInfoObject)
	{
		// Same steps as getMaxHP but with the attack fields and ivDps, plus a tribal blessing in
		// the factor.
		float attack = Mathf.Lerp((float)staticData.baseATK, (float)staticData.maxATK, (dynamicData.level - 1f) / (staticData.maxLevel - 1f)) * dynamicData.ivDps; 

		attack *= 1f + 0.05f * dynamicData.soulLevel;
		for (int j = 0; j < dynamicData.runeID.Count; j++)
		{
			if (dynamicData.runeID[j] < 0)
				continue;
			
			int runeType = dbManager.itemSettings[dynamicData.runeID[j]].type;
			if (runeType == (int)ItemStaticInfoObject.ItemType.AttackRune)
			{
				attack += dbManager.itemSettings[dynamicData.runeID[j]].parameter;
			}
		}
		
		attack += DinoSkinStaticInfoObject.getSkillsEffect(dynamicData,dbManager,0,DinoSkinSkillType.ATK);
		float factor = 1f;
		
		
		
		// Both bonuses are added into one factor, so 0.10 and 0.05 give ×1.15, not 1.10 × 1.05.
		factor += TribalInfoObject.getBlessingParameter(tribalInfo, dbManager, DatabaseManager.BlessingEffect.dinoAtk);
		
		
		factor += GuildStaticSkillInfoObject.getGuildStaticSkillInfo(GuildSkillList.DinoAtk, dbManager, guildSummaryInfoObject).effect;
		attack *= factor;
		
		return Mathf.FloorToInt(attack);
	}


    public int abilityID
    {
        get { return staticData.abilityID; }
    }
    public int passiveAbilityID
    {
        get { return staticData.passiveAbilityID; }
    }

    public int soldier1ID
    {
        get { return dynamicData.soldier1ID; }
    }
    public int soldier2ID
    {
        get { return dynamicData.soldier2ID; }
    }

    public bool isEquipped
    {
        get { return dynamicData.isEquipped; }
        set { dynamicData.isEquipped = value; }
    }
    public long startEquipCDTime
    {
        get { return dynamicData.startEquipCDTime; }
        set { dynamicData.startEquipCDTime = value; }
    }
    public List<int> equipDinoIds
    {
        get { return dynamicData.equipDinoIds; }
        set { dynamicData.equipDinoIds = value; }
    }

    /// <summary>
    /// The order matters: dbManager is needed for the staticData lookup, and both must be set
    /// before maxHP is computed for the HP controller.
    /// </summary>
    public void initialize(TribalInfoObject tribalInfo, DinoDynamicInfoObject data, GuildSummaryInfoObject guildSummaryInfoObject)
    {
        dbManager = DatabaseManager.getRuntime();
        hpCtrl = GetComponent<HPController>();
        hpBar = transform.Find("HPBar").GetComponent<HealthBar>();
        sAnim = GetComponent<SkeletonAnimation>();
        this.tribalInfo = tribalInfo;
        this.guildSummary = guildSummaryInfoObject;
        this.dynamicData = data;
        staticData = dbManager.dinoSettings[dynamicData.staticDataID];


        float dinoSize = Dino.size[data.soulLevel];

        transform.localScale = new Vector3(dinoSize, dinoSize, 1f);

        // Dividing by the dino's scale and multiplying by 0.035 keeps the bar at its size for a
        // 0.035-scale parent. With dinoSize 0.037, a bar scale of 1 becomes about 0.946.
        hpBar.transform.localScale = new Vector3(hpBar.transform.localScale.x / dinoSize * 0.035f, hpBar.transform.localScale.y / dinoSize * 0.035f, 1f);
        hpBar.initialize(1f);

        hpCtrl.setMaxHP(maxHP);
        hpCtrl.setCurrentHP(1f);
    }
    public void updateDynamicData(DinoDynamicInfoObject data)
    {
        this.dynamicData = data;

        // Unlike initialize, which passes 1f, this passes maxHP as the current HP.
        hpCtrl.setMaxHP(maxHP);
        hpCtrl.setCurrentHP(maxHP);
    }

    /// <summary>
    /// Three specific species IDs return fixed amounts from dbManager. Any other dino gives
    /// floor((10 + level) × starLevel^1.5), so level 5 at four stars gives 15 × 8 = 120.
    /// </summary>
    public static int getProvidedExp(DinoDynamicInfoObject dynamicData, DatabaseManager dbManager)
    {
        if (dynamicData.staticDataID == 996)
            return dbManager.smallExpDinoProvides;
        if (dynamicData.staticDataID == 997)
            return dbManager.mediumExpDinoProvides;
        if (dynamicData.staticDataID == 998)
            return dbManager.largeExpDinoProvides;

        return Mathf.FloorToInt((10 + dynamicData.level) * Mathf.Pow(dbManager.dinoSettings[dynamicData.staticDataID].starLevel, 1.5F));
    }
    public static DinoDynamicInfoObject gainExp(DinoDynamicInfoObject dynamicData, DinoStaticInfoObject staticData, DatabaseManager dbManager, int gain, int soulExpGain)
    {
        // The input record is left untouched, and callers use the returned copy.
        DinoDynamicInfoObject ret = new DinoDynamicInfoObject(dynamicData);

        // The level cap is the lower of the tribe level and the dino's own curLevelCap.
        int dinoLvCap = dbManager.tribeInfo.tribalLevel;
        if (dynamicData.curLevelCap < dinoLvCap)
        {
            dinoLvCap = dynamicData.curLevelCap;
        }

        // With no positive gain, or a dino already at the cap, the whole gain is recorded as
        // waste.
        if (gain > 0 && ret.level < dinoLvCap)
        {
            ret.exp += gain;
            // Example: level 1, one star, cap 2, gain 10. Level 1 needs 3 + 1 = 4, so exp drops to
            // 6 and the level becomes 2. At the cap, the 6 moves to wasteExp and exp resets to 0.
            while (true)
            {
                int requiredExp = getMaxExp(ret, staticData);
                if (ret.level == dinoLvCap)
                {
                    ret.wasteExp = ret.exp;
                    ret.exp = 0;
                    break;
                }
                else if (ret.exp >= requiredExp)
                {
                    ret.exp -= requiredExp;
                    ret.level++;

                    ret.wasteExp = 0;
                }
                else
                    break;
            }
        }
        else
            ret.wasteExp = gain;

        
        // The soul cap is the lower of the record's soul level limit and the species star level.
        int gainSoulLvCap = ret.getSoulLevelLimit() >= staticData.starLevel ? staticData.starLevel : ret.getSoulLevelLimit();

        // Soul exp is taken only while soulLevel is within the cap and below the star level;
        // otherwise all of it is waste.
        if (ret.soulLevel <= gainSoulLvCap && ret.soulLevel < staticData.starLevel)
        {
            ret.soulExp += soulExpGain;
            while (true)
            {
                if (ret.soulLevel >= gainSoulLvCap)
                {
                    // Below the star level, only the part above getSoulExpLimit is waste, floored
                    // at 0. At the star level, all soulExp counts as waste. In both cases soulExp
                    // is then clamped to the limit.
                    ret.wasteSoulExp = ret.soulLevel < staticData.starLevel ? ret.soulExp - ret.getSoulExpLimit() : ret.soulExp;
                    ret.wasteSoulExp = ret.wasteSoulExp < 0 ? 0 : ret.wasteSoulExp;
                    ret.soulExp = ret.soulExp >= ret.getSoulExpLimit() ? ret.getSoulExpLimit() : ret.soulExp;  //升到頂
                    break;
                }
                else if (ret.soulExp >= ret.getSoulExpLimit())
                {
                    // getSoulExpLimit is called again on each pass, after soulLevel may have
                    // increased.
                    ret.soulExp -= ret.getSoulExpLimit();
                    ret.soulLevel++;

                    ret.wasteSoulExp = 0;
                }
                else
                    break;
            }
        }
        else
            ret.wasteSoulExp = soulExpGain;

        return ret;
    }
    /// <summary>
    /// Follows evoID links while they are positive and returns the star level of the last form in
    /// the chain.
    /// </summary>
    public static int getMaxStarLevel(int dinoStaticID, DatabaseManager dbManager)
    {
        DinoStaticInfoObject curDino = dbManager.dinoSettings[dinoStaticID];
        while(curDino.evoID > 0)
            curDino = dbManager.dinoSettings[curDino.evoID];

        return curDino.starLevel;
    }
    public static bool isSoulExpCouldObtain(DinoDynamicInfoObject dino)
    {
        // All three must hold: soul exp below its limit, soul level below the species star level,
        // and soul level within the record's limit.
        return 
            dino.soulExp < dino.getSoulExpLimit() && 
            dino.soulLevel < DatabaseManager.getRuntime().dinoSettings[dino.staticDataID].starLevel &&
            dino.soulLevel <= dino.getSoulLevelLimit();
    }
    /// <summary>
    /// Walks forward from the lower-star ID looking for the other ID. If ID 10 (one star) evolves
    /// to 20 and then to 30 (three stars), the walk from 10 reaches 30 and returns true, whichever
    /// argument order is used. With equal star levels, only a forward path from b to a is found.
    /// </summary>
    public static bool isSameEvoGroup(int staticIDa, int staticIDb, DatabaseManager dbManager)
    {
        if (staticIDa == staticIDb)
            return true;
        
        int rareA = dbManager.dinoSettings[staticIDa].starLevel;
        int rareB = dbManager.dinoSettings[staticIDb].starLevel;
        DinoStaticInfoObject cursor;
        if (rareA >= rareB)
        {
            cursor = dbManager.dinoSettings[staticIDb];
        }
        else
        {
            cursor = dbManager.dinoSettings[staticIDa];
            // staticIDa now holds the higher-star ID, which is the target of the walk.
            staticIDa = staticIDb;
        }

        bool isSameGroup = false;
        while (cursor.evoID > 0)
        {
            cursor = dbManager.dinoSettings[cursor.evoID];

            if (staticIDa == cursor.id)
            {
                isSameGroup = true;
                break;
            }
        }

        return isSameGroup;
    }
    /// <summary>
    /// Follows evoFromID back until it reaches an ID missing from dinoSettings, and returns the
    /// last ID that was present. An unknown starting ID logs a warning and is returned unchanged.
    /// </summary>
    public static int getOriginDino(int staticID, DatabaseManager dbManager)
    {
        if(dbManager.dinoSettings.ContainsKey(staticID) == false)
        {
            Debug.LogWarning("getOriginDino: dino#" + staticID + " not found");
            return staticID;
        }

        int curID = staticID;

        while (true)
        {
            int evoFrom = dbManager.dinoSettings[curID].evoFromID;
            if(dbManager.dinoSettings.ContainsKey(evoFrom) == false)
                break;
            else
                curID = evoFrom;
        }

        return curID;
    }

    /// <summary>
    /// Gives one entry per equip slot: null for -1, or the matching person from the tribe
    /// (List.Find gives null when no one matches). The list is padded with nulls to at least two
    /// entries.
    /// </summary>
    public static List<People> getAttachedWarrior(DinoDynamicInfoObject dynamicData, TribalInfoObject dinoTribalInfo)
    {
        List<People> warriors = new List<People>();

        for (int i = 0; i < dynamicData.equipPeopleIds.Count; i++)
        {
            if (dynamicData.equipPeopleIds[i] == -1)
                warriors.Add(null);
            else
            {
                People war = dinoTribalInfo.people.Find(x => x.id == dynamicData.equipPeopleIds[i]);
                warriors.Add(war);
            }
        }

        if (dynamicData.equipPeopleIds.Count < 2)
        { 
            for (int i = 0; i < (2 - dynamicData.equipPeopleIds.Count); i++)
                warriors.Add(null);
        }

        return warriors;
    }
}
