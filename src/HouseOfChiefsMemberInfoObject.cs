using System;
using LitJson;

/// <summary>
/// The tribe's House of Chiefs membership: when it ends, today's assists given and received, and
/// whether the member gift was collected.
/// </summary>
[Serializable]
public class HouseOfChiefsMemberInfoObject
{
	public long endTime;
	public int assistanceNum;
	public int assistedNum;
	public bool isReceived;

	public HouseOfChiefsMemberInfoObject()
	{
		endTime = 0;
		assistanceNum = 0;
		assistedNum = 0;
		isReceived = false;
	}

	public HouseOfChiefsMemberInfoObject(JsonData json)
	{
		endTime = json.Long("endTime", 0);
		assistanceNum = json.Int("assistanceNum", 0);
		assistedNum = json.Int("assistedNum", 0);
		isReceived = json.Bool("isReceived", false);
	}
}
