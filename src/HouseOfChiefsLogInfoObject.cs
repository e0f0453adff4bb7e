/*
 * Reads one assist log entry from the server's JSON. Missing names and images become empty, the
 * totems become 1 and the time becomes 0.
 */
using System;
using LitJson;

/// <summary>
/// One House of Chiefs assist: who assisted (name, fbName, img, totem...) whom (assisted...) and
/// when.
/// </summary>
[Serializable]
public class HouseOfChiefsLogInfoObject
{
	public string name;
	public string fbName;
	public bool fbFriend;
	public string bandName;
	public string img;
	public int totem;
	public string assistedName;
	public string assistedImg;
	public int assistedTotem;
	public long assistedTime;

	public HouseOfChiefsLogInfoObject(JsonData json)
	{
		name = json.String("name", string.Empty);
		fbName = json.String("fbName", string.Empty);
		fbFriend = json.Bool("fbFriend", false);
		bandName = json.String("bandName", string.Empty);
		img = json.String("img", string.Empty);
		// Both totems default to 1 rather than 0.
		totem = json.Int("totem", 1);
		assistedName = json.String("assistedName", string.Empty);
		assistedImg = json.String("assistedImg", string.Empty);
		assistedTotem = json.Int("assistedTotem", 1);
		assistedTime = json.Long("assistedTime", 0);
	}
}
