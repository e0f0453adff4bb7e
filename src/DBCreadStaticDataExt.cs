/*
 * Synchronizes the game's static tables with the server in batches. readStaticData lists every
 * table key with the manager method that parses it, then sends them in slices of segmentLength,
 * waiting for each request to complete before queuing the next. Each DBCreadStaticData loads its
 * tables' local text, from PlayerPrefs or else a bundled resource, and sends an MD5 of each.
 * Tables the reply returns under failDat are parsed and cached in PlayerPrefs; the rest are parsed
 * from the local text.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Text.RegularExpressions;

/// <summary>
/// Pairs a static-data key, which serves as the PlayerPrefs key, the resource file name and the
/// name matched in the reply, with the callback that consumes that table's raw text.
/// </summary>
public class StaticDataSetting {
    public string key;
    public DataParser parser;

    public StaticDataSetting(string key , DataParser parser) {
        this.key = key;
        this.parser = parser;
    }

    public delegate void DataParser(string rawData);
}

public static class DBCreadStaticDataExt {
    /// <summary>
    /// segmentLength sets how many tables go in each request; with the 43 settings below and the
    /// default of 8 the loop sends six requests of 8, 8, 8, 8, 8 and 3 tables.
    /// </summary>
    public static IEnumerator readStaticData(this DatabaseManager dbm , int segmentLength = 8) {
        var settings = new List<StaticDataSetting>();
        settings.Add(new StaticDataSetting("staticMisc" , dbm.parseMiscData));
        settings.Add(new StaticDataSetting("staticProfession" , dbm.parseProfessionData));
        settings.Add(new StaticDataSetting("staticHouse" , dbm.parseHouseData));
        settings.Add(new StaticDataSetting("staticHouseLiveArea" , dbm.parseLivingAreaData));
        settings.Add(new StaticDataSetting("staticDefendedArea" , dbm.parseDefenseAreaData));
        settings.Add(new StaticDataSetting("staticMaxPositionIDLimit" , dbm.parseSpaceRequirementData));
        settings.Add(new StaticDataSetting("staticTribalBuildLimit" , dbm.parseBuildLimitData));
        settings.Add(new StaticDataSetting("staticUpRequireLv" , dbm.parseExpLimitData));
        settings.Add(new StaticDataSetting("staticDinoInfo" , dbm.parseDinoData));
        settings.Add(new StaticDataSetting("staticEventExp" , dbm.parseEventExpData));
        settings.Add(new StaticDataSetting("staticBlessing" , dbm.parseBlessingData));
        settings.Add(new StaticDataSetting("staticSoldierInfo" , dbm.parseSoldierData));
        settings.Add(new StaticDataSetting("staticEvoItem" , dbm.parseEvoItemData));
        settings.Add(new StaticDataSetting("staticItemInfo" , dbm.parseItemData));
        settings.Add(new StaticDataSetting("staticPveTribal" , dbm.parsePvEData));
        settings.Add(new StaticDataSetting("staticAbility" , dbm.parseAbilityData));
        settings.Add(new StaticDataSetting("staticDinoEvo" , dbm.parseDinoEvoluteRequirementEventData));
        settings.Add(new StaticDataSetting("staticTask" , dbm.parseMissionData));
        settings.Add(new StaticDataSetting("staticExchangeRate" , dbm.parseExchangeRateData));
        settings.Add(new StaticDataSetting("staticRankGifts" , dbm.parseAllRankRewardData));
        settings.Add(new StaticDataSetting("staticCountryRankGifts" , dbm.parseCountryRankRewardData));
        settings.Add(new StaticDataSetting("staticDailyLoginGifts" , dbm.parseDailyBonusData));
        settings.Add(new StaticDataSetting("staticLevelingRune" , dbm.parseRuneCraftingCostData));
        settings.Add(new StaticDataSetting("staticDeposit_" + dbm.locale , dbm.shop.parseStoreEventData));
        settings.Add(new StaticDataSetting("staticNationWar" , dbm.parseNationWarData));
        settings.Add(new StaticDataSetting("staticBandInfo" , dbm.parseGuildData));
        settings.Add(new StaticDataSetting("staticUpBandRequireLv" , dbm.parseGuildExpLimitData));
        settings.Add(new StaticDataSetting("staticFormula" , dbm.parseFormulaData));
        settings.Add(new StaticDataSetting("staticDinoSkin" , dbm.parseDinoSkinData));
        settings.Add(new StaticDataSetting("staticAltarDevote" , dbm.parseAltarDevoteData));
        settings.Add(new StaticDataSetting("staticDiscovery" , dbm.parseDiscoverData));
        settings.Add(new StaticDataSetting("staticDiscoverBuff" , dbm.parseDiscoverBuffData));
        settings.Add(new StaticDataSetting("staticRankReward" , dbm.parseRankTierReward));
        settings.Add(new StaticDataSetting("staticDrawSetting_" + dbm.locale , dbm.parseDrawSettings));
		settings.Add(new StaticDataSetting("staticDinoSet", dbm.parseDinoSetData));
		settings.Add(new StaticDataSetting("staticProduceResource", dbm.parseProduceData));
		settings.Add(new StaticDataSetting("staticHouseDamagedGain", dbm.parseDestoryTowerRewardData));
		settings.Add(new StaticDataSetting("staticPeopleEquipmentLevel", dbm.parseILvBonusSetting));
		settings.Add(new StaticDataSetting("staticPeopleEquipment", dbm.parsePeopleEquipmentSetting));
		settings.Add(new StaticDataSetting("staticProduceEquipment", dbm.parseProduceEquipmentSetting));
		settings.Add(new StaticDataSetting("staticPeopleCreateSetting", dbm.parsePeopleCreateSetting));
		settings.Add(new StaticDataSetting("staticPeopleAvatar", dbm.parseSpecialAvatarSetting));
		settings.Add(new StaticDataSetting("staticProductionMultiples", dbm.parseProductionMultiplesData));

        for (int i = 0 ; i < settings.Count ; i += segmentLength) {
            // seg is the smaller of segmentLength and the settings left; at i = 40 it is 43 - 40 =
            // 3, so GetRange never reads past the end.
            int seg = ((settings.Count - i) < segmentLength ? (settings.Count - i) : segmentLength);
			var readStaticData = new DBCreadStaticData(dbm , settings.GetRange(i , seg).ToArray());
			dbm.commandQueue.push(readStaticData);
			// Batches run strictly one after another; the next one is not built until this one
			// reports completed.
			while (readStaticData.executing != DBCommandBase.Status.completed) {
				yield return null;
			}
			// A non-empty result message counts as failure: the error is shown and reboot is
			// called before any further batch.
			if(!string.IsNullOrEmpty(readStaticData.result.message)){
				yield return dbm.StartCoroutine(SystemDialog.confirmDialog(readStaticData.getErrorMessage()));
				DatabaseManager.reboot();
			}
            yield return null;
        }
    }
}

public class DBCreadStaticData : DBCommandBase {
    StaticDataSetting[] settings;
    string[] buffers;
    public DBCreadStaticData(DatabaseManager dbm , StaticDataSetting[] settings) : base(dbm) {
        priority = Priority.update;
        targetAPI = "StaticDataAction/readStaticData";
        apiDebugCode = "RDSD";
        this.settings = settings;
        buffers = new string[settings.Length];
        data["check"] = new JsonData();
        for (int i = 0 ; i < settings.Length ; i++) {
            // A copy cached by an earlier sync takes precedence over the bundled resource under
            // Resources/StaticData.
            if (PlayerPrefs.HasKey(settings[i].key)) {
                buffers[i] = PlayerPrefs.GetString(settings[i].key);
            }
            else {
                TextAsset asset = Resources.Load<TextAsset>("StaticData/" + settings[i].key);
                if (asset != null) {
                    buffers[i] = asset.text;
                }
            }
            // Check entries are appended in the same order as settings, so check[i] describes
            // settings[i] and buffers[i].
            data["check"].Add(new JsonData());
            data["check"][i]["name"] = settings[i].key;
            data["check"][i]["value"] = DatabaseManager.md5(buffers[i]);
        }
    }
    public override IEnumerator execute() {
        executing = Status.executing;
        yield return dbm.StartCoroutine(send());
        // Runs whether or not the request succeeded; findData returns empty when the reply has no
        // data, which sends every table to its local text.
        for (int i = 0 ; i < settings.Length ; i++) {
            string rawData = findData(settings[i].key , result.data);
            if (!string.IsNullOrEmpty(rawData)) {
                settings[i].parser(rawData);
                // Only text from the reply is written back to PlayerPrefs; the local fallback is
                // parsed but not rewritten.
                PlayerPrefs.SetString(settings[i].key , rawData);
            }
            else if (!string.IsNullOrEmpty(buffers[i])) {
                settings[i].parser(buffers[i]);
            }
        }

        executing = Status.completed;
    }
    /// <summary>
    /// Returns the unescaped value of the first failDat entry whose name equals entry, or an empty
    /// string if data is null, has no failDat or holds no such name.
    /// </summary>
    string findData(string entry , JsonData data) {
        string result = string.Empty;
        if (data != null && data.Contains("failDat")) {
            for (int i = 0 ; i < data["failDat"].Count ; i++) {
                if (data["failDat"][i]["name"].ToString() == entry) {
                    // Regex.Unescape turns escape sequences such as \n back into the characters
                    // they stand for before the text is parsed or cached.
                    result = Regex.Unescape(data["failDat"][i]["value"].ToString());
                    break;
                }
            }
        }
        return result;
    }
}
