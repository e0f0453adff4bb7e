/*
 * Holds one mail entry as serializable fields and converts it to and from LitJson data. Both
 * constructors that take values funnel through init. The JSON constructor passes -1 or an empty
 * string as the default for each key. ToObject writes back the same keys the JSON constructor
 * reads, so fields survive a round trip through the mail archive.
 */
using UnityEngine;
using LitJson;
[System.Serializable]
public class Mail {
	public int id;
	public int type;
	public int senderID;
	public int senderShowID;
	public string senderName;
	public string senderIconURL;
	public int senderTotem;
	public string title;
	public string message;
	public long createTime;
	
	/// <summary>
	/// Leaves ints at 0 and strings null, unlike the -1 and empty-string defaults the JSON
	/// constructor passes.
	/// </summary>
	public Mail(){}
	public Mail(int id, int type, int senderID, int senderShowID, string senderName, string senderIconURL, int senderTotem, string title, string message, long createTime){
		init(id, type, senderID, senderShowID, senderName, senderIconURL, senderTotem, title, message, createTime);
	}
	public Mail(JsonData json){
		init(
			JsonToValue.Int(json, "id", -1),
			JsonToValue.Int(json, "type", -1),
			JsonToValue.Int(json, "senderId", -1),
			JsonToValue.Int(json, "senderShowId", -1),
			JsonToValue.String(json, "senderName", string.Empty),
			JsonToValue.String(json, "senderImg", string.Empty),
			JsonToValue.Int(json, "senderTotem", -1),
			JsonToValue.String(json, "title", string.Empty),
			JsonToValue.String(json, "message", string.Empty),
			JsonToValue.Long(json, "createTime", -1));

	}
	private void init(int id, int type, int senderID, int senderShowID, string senderName, string senderIconURL, int senderTotem, string title, string message, long createTime){
		this.id = id;
		this.type = type;
		this.senderID = senderID;
		this.senderShowID = senderShowID;
		this.senderName = senderName;
		this.senderIconURL = senderIconURL;
		this.senderTotem = senderTotem;
		this.title = title;
		this.message = message;
		this.createTime = createTime;
	}

	/// <summary>
	/// Key names here must stay identical to those in the JSON constructor, note senderImg for
	/// senderIconURL, or archived mail reloads with defaults.
	/// </summary>
	public JsonData ToObject(){
		JsonData obj = new JsonData();
		obj["id"] = id;
		obj["type"] = type;
		obj["senderId"] = senderID;
		obj["senderShowId"] = senderShowID;
		obj["senderName"] = senderName;
		obj["senderImg"] = senderIconURL;
		obj["senderTotem"] = senderTotem;
		obj["title"] = title;
		obj["message"] = message;
		obj["createTime"] = createTime;
		return obj;
	}
}
