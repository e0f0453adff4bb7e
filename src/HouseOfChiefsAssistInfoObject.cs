using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// A tribe whose dino in the House of Chiefs this tribe may assist: who they are (guild mate,
/// friend or neither), the dino placed there and the souls equipped on it.
/// </summary>
[Serializable]
public class HouseOfChiefsAssistInfoObject
{
	public int memberId;
	public string name;
	public string fbName;
	public bool fbFriend;
	public string bandName;
	public string img;
	public int totem;
	public bool clansMan;
	public bool friend;
	public DinoDynamicInfoObject dino;
	public List<DinoDynamicInfoObject> equipDinos = new List<DinoDynamicInfoObject>();

	public HouseOfChiefsAssistInfoObject(JsonData json)
	{
		memberId = json.Int("memberId", Database.INVALID);
		name = json.String("name", string.Empty);
		fbName = json.String("fbName", string.Empty);
		fbFriend = json.Bool("fbFriend", false);
		bandName = json.String("bandName", string.Empty);
		img = json.String("img", string.Empty);
		totem = json.Int("totem", 1);
		clansMan = json.Bool("clansMan", false);
		friend = json.Bool("friend", false);
		if (json.Contains("dino"))
			dino = new DinoDynamicInfoObject(json["dino"]);
		if (json.Contains("equipDinos"))
		{
			for (int i = 0; i < json["equipDinos"].Count; i++)
				equipDinos.Add(new DinoDynamicInfoObject(json["equipDinos"][i]));
		}
	}
}
