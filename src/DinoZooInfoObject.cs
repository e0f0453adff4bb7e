using System;
using LitJson;

/// <summary>
/// One dino zoo of the tribe: where it stands, whether it is still being built and which dino
/// lives in it (-1 for none).
/// </summary>
[Serializable]
public class DinoZooInfoObject
{
	public int id;
	public int positionID;
	public long profitStartTime;
	public bool isBuilding;
	public int dinoInZoo;

	/// <summary>
	/// A zoo about to be built; the server gives it its id.
	/// </summary>
	public DinoZooInfoObject()
	{
		id = Database.INVALID;
		positionID = Database.INVALID;
		profitStartTime = Database.INVALID;
		isBuilding = true;
		dinoInZoo = Database.INVALID;
	}

	public DinoZooInfoObject(JsonData json)
	{
		id = json.Int("id", Database.INVALID);
		positionID = json.Int("positionID", Database.INVALID);
		profitStartTime = json.Long("profitStartTime", Database.INVALID);
		isBuilding = json.Bool("isBuilding", false);
		dinoInZoo = json.Int("dinoInZoo", Database.INVALID);
	}

	/// <summary>
	/// Writes the keys the JSON constructor reads.
	/// </summary>
	public JsonData ToObject()
	{
		JsonData json = new JsonData();
		json["id"] = id;
		json["positionID"] = positionID;
		json["profitStartTime"] = profitStartTime;
		json["isBuilding"] = isBuilding;
		json["dinoInZoo"] = dinoInZoo;
		return json;
	}
}
