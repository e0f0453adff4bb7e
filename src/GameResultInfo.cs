/*
 * Holds one match's result and converts it to and from LitJson data. The JsonData constructor
 * reads the scalar values and three reward lists, and ToObject writes them back under the same
 * keys. Missing numeric keys fall back to -1 and the name to an empty string, so -1 marks a value
 * the source did not carry. Each list starts as an empty instance and is only replaced when its
 * key is present, so both constructors leave every list non-null.
 */
using System;
using System.Collections.Generic;
using LitJson;
public class GameResultInfo
{
	public string playerName;
	public int playerLevel;
	public int coin;
	public int rank;
	public float dinoHP;
	public int dinoLevel;
	public int dinoSpriteID;
	public bool gameResult;
	public int summonPoint;
	public int exp;

	public int pveStartType;
	/// <summary>
	/// Starts at -1 so an object made with the empty constructor reads as having no star count.
	/// </summary>
	public int pveStarNumber = -1;

	public bool isPlus;

	public List<PvPHouseCoinInfoObject> houseCoin = new List<PvPHouseCoinInfoObject>();
	public List<ItemInfoObject> firstTimeGifts = new List<ItemInfoObject>();
	public List<ItemInfoObject> passGifts = new List<ItemInfoObject>();
	public List<ItemInfoObject> plasGifts = new List<ItemInfoObject>();
	public GameResultInfo()
	{
	}
	public GameResultInfo(JsonData data)
	{
		playerName = JsonToValue.String(data, "playerName", string.Empty);
		playerLevel = JsonToValue.Int(data, "playerLevel", -1);
		coin = JsonToValue.Int(data, "coin", -1);
		rank = JsonToValue.Int(data, "rank", -1);
		dinoHP = JsonToValue.Float(data, "dinoHP", -1);
		dinoLevel = JsonToValue.Int(data, "dinoLevel", -1);
		dinoSpriteID = JsonToValue.Int(data, "dinoSpriteID", -1);
		gameResult = JsonToValue.Bool(data, "gameResult", false);
		summonPoint = JsonToValue.Int(data, "summonPoint", -1);
		exp = JsonToValue.Int(data, "exp", -1);
		pveStarNumber = JsonToValue.Int(data, "pveStarNumber", -1);
		pveStartType = JsonToValue.Int(data, "pveStartType", -1);

		// Testing the key first keeps a result without this list at its empty default instead of
		// indexing a missing entry; each element is parsed by its own JsonData constructor.
		if (((System.Collections.IDictionary)data).Contains("houseCoin"))
		{
			houseCoin = new List<PvPHouseCoinInfoObject>();
			for (int i = 0; i < data["houseCoin"].Count; i++)
			{
				houseCoin.Add(new PvPHouseCoinInfoObject(data["houseCoin"][i]));
			}
		}
		if (((System.Collections.IDictionary)data).Contains("passGifts"))
		{
			passGifts = new List<ItemInfoObject>();
			for (int i = 0; i < data["passGifts"].Count; i++)
			{
				passGifts.Add(new ItemInfoObject(data["passGifts"][i]));
			}
		}
		if (((System.Collections.IDictionary)data).Contains("firstTimeGifts"))
		{
			firstTimeGifts = new List<ItemInfoObject>();
			for (int i = 0; i < data["firstTimeGifts"].Count; i++)
			{
				firstTimeGifts.Add(new ItemInfoObject(data["firstTimeGifts"][i]));
			}
		}
	}
	public JsonData ToObject()
	{
		JsonData jsonIns = new JsonData();
		jsonIns["playerName"] = playerName;
		jsonIns["playerLevel"] = playerLevel;
		jsonIns["coin"] = coin;
		jsonIns["rank"] = rank;
		jsonIns["dinoHP"] = dinoHP;
		jsonIns["dinoLevel"] = dinoLevel;
		jsonIns["dinoSpriteID"] = dinoSpriteID;
		jsonIns["gameResult"] = gameResult;
		jsonIns["summonPoint"] = summonPoint;
		jsonIns["exp"] = exp;
		jsonIns["pveStarNumber"] = pveStarNumber;
		jsonIns["pveStartType"] = pveStartType;

		List<int> list = new List<int>();
		// Serialising an empty list gives the text "[]", and parsing that back yields a JsonData
		// that is a real empty array. A bare new JsonData() has no type until something is added,
		// so this keeps empty lists written as arrays.
		string jsonString = JsonMapper.ToJson(list);

		if (houseCoin.Count == 0)
		{
			jsonIns["houseCoin"] = JsonMapper.ToObject(new JsonReader(jsonString));
		}
		else
		{
			// An untyped JsonData turns into an array on its first Add, so the loop builds the
			// array in list order.
			jsonIns["houseCoin"] = new JsonData();
			foreach (var item in houseCoin)
			{
				jsonIns["houseCoin"].Add(item.ToObject());
			}
		}

		if (firstTimeGifts.Count == 0)
		{
			jsonIns["firstTimeGifts"] = JsonMapper.ToObject(new JsonReader(jsonString));
		}
		else
		{
			jsonIns["firstTimeGifts"] = new JsonData();
			foreach (var item in firstTimeGifts)
			{
				jsonIns["firstTimeGifts"].Add(item.ToObject());
			}
		}

		if (passGifts.Count == 0)
		{
			jsonIns["passGifts"] = JsonMapper.ToObject(new JsonReader(jsonString));
		}
		else
		{
			jsonIns["passGifts"] = new JsonData();
			foreach (var item in passGifts)
			{
				jsonIns["passGifts"].Add(item.ToObject());
			}
		}
		return jsonIns;
	}
}
