/*
 * Holds one gift record: its ids, the items it carries and two timestamps. It is built either from
 * values or from a JsonData object. In the JSON case, absent keys fall back to -1 and a missing
 * gifts array gives an empty item list.
 */
using System;
using LitJson;

[Serializable]
public class Gift
{
	public int id;
	public int messageID;
	public ItemInfoObject[] item;
	public long createTime;
	public long receiveTime;
	
	public Gift() { }
	
	public Gift(int id, int messageID, ItemInfoObject[] item, long createTime, long receiveTime)
	{
		init(id, messageID, item, createTime, receiveTime);
	}
	
	public Gift(JsonData json)
	{
		if(((System.Collections.IDictionary)json).Contains("gifts"))
		{
			// Each gifts entry becomes an item of its type and amount, each defaulting to -1, with
			// 1 as the third argument.
			item = new ItemInfoObject[json["gifts"].Count];
			for(int i = 0 ; i < json["gifts"].Count ; i++)
				item[i] = new ItemInfoObject(
						JsonToValue.Int(json["gifts"][i], "type", -1),
						JsonToValue.Int(json["gifts"][i], "amount", -1),
						1);
		}
		else
			item = new ItemInfoObject[0];
		
		init(
			JsonToValue.Int(json, "id", -1),
			JsonToValue.Int(json, "messageId", -1),
			item,
			JsonToValue.Long(json, "createTime", -1),
			JsonToValue.Long(json, "receiveTime", -1));
	}
	
	void init(int id, int messageID, ItemInfoObject[] item, long createTime, long receiveTime)
	{
		this.id = id;
		this.messageID = messageID;
		this.item = item;
		this.createTime = createTime;
		this.receiveTime = receiveTime;
	}
}
