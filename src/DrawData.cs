/*
 * Holds one draw entry read from JSON: its time window, the resource type, the costs for a single
 * draw and for a batch, and the icon and texts to show. Both value constructors pass through init,
 * the only place the private setters are written. The parameterless constructor leaves every
 * property at its default, zero or null.
 */
using System;
using LitJson;

[Serializable]
public class DrawData
{
	//資料欄位----------
	public int id { get; private set; }
	public long startTime { get; private set; }
	public long endTime { get; private set; }
	public int resourceType { get; private set; }
	public int cost { get; private set; }
	public int batchAmount { get; private set; }
	public int batchCost { get; private set; }
	public int iconID { get; private set; }
	public string title { get; private set; }
	public string subtitle { get; private set; }
	public string desc { get; private set; }
	//資料欄位end----------

	public DrawData()
	{
	}

	public DrawData(int id, long startTime, long endTime, int resourceType, int cost, int batchAmount, int batchCost,
		int iconID, string title, string subtitle, string desc)
	{
		init(id, startTime, endTime, resourceType, cost, batchAmount, batchCost, iconID, title, subtitle, desc);
	}

	public DrawData(JsonData json)
	{
		// Several JSON keys differ from the property names: id comes from drawId, cost from
		// resourceAmount, batchAmount from maxDrawCount and batchCost from maxResourceAmount, so
		// renaming either side breaks the mapping.
		init(JsonToValue.Int(json, "drawId"), 
		     JsonToValue.Long(json, "startTime"), 
		     JsonToValue.Long(json, "endTime"), 
		     JsonToValue.Int(json, "resourceType"), 
		     JsonToValue.Int(json, "resourceAmount"), 
		     JsonToValue.Int(json, "maxDrawCount"), 
		     JsonToValue.Int(json, "maxResourceAmount"),
		     JsonToValue.Int(json, "iconId"),
			 JsonToValue.String(json, "title"),
			 JsonToValue.String(json, "subtitle"),
			 JsonToValue.String(json, "desc"));
	}

	void init(int id, long startTime, long endTime, int resourceType, int cost, int batchAmount, int batchCost, int iconID, string title, string subtitle, string desc)
	{
		this.id = id;
		this.startTime = startTime;
		this.endTime = endTime;
		this.resourceType = resourceType;
		this.cost = cost;
		this.batchAmount = batchAmount;
		this.batchCost = batchCost;
		this.iconID = iconID;
		this.title = title;
		this.subtitle = subtitle;
		this.desc = desc;
	}
}
