using UnityEngine;
using LitJson;

/// <summary>
/// ふくわんデータの動的に変わっていくパラメータ。
/// </summary>
[System.Serializable]
public class BlessingDynamicInfoObject
{
	//========================================
	// public
	//========================================
	/// <summary>
	/// 当該ふくわんの種類。
	/// </summary>
	public DatabaseManager.BlessingID id;
	
	/// <summary>
	/// ふくわんの終了時刻(unixTime)。
	/// </summary>
	public long endTime;

	/// <summary>
	/// コンストラクタ。
	/// </summary>
	public BlessingDynamicInfoObject ()
	{
	}//constructor

	/// <summary>
	/// コンストラクタ。
	/// </summary>
	/// <param name='id'>
	/// Id.
	/// </param>
	/// <param name='endTime'>
	/// End time.
	/// </param>
	public BlessingDynamicInfoObject( DatabaseManager.BlessingID id, long endTime )
	{
		init( id, endTime );
	}//constructor

	/// <summary>
	/// コンストラクタ。
	/// </summary>
	/// <param name="json">Json.</param>
	public BlessingDynamicInfoObject( JsonData json )
	{
		// A missing id becomes (BlessingID)-1. The cast does not check that the value is a defined
		// enum member.
		init(
			(DatabaseManager.BlessingID)(json.Int( "id", -1 )),
			json.Long( "endTime", -1 )
			);
	}//constructor

	/// <summary>
	/// コンストラクタ。
	/// </summary>
	/// <param name='other'>
	/// Other.
	/// </param>
	public BlessingDynamicInfoObject( BlessingDynamicInfoObject other )
	{
		// Copies the values; id is an enum and endTime is a long, so the copy shares nothing with
		// other.
		init( other.id, other.endTime );
	}//constructor

	//========================================
	// private
	//========================================
	/// <summary>
	/// 各パラメータの初期化を行います。
	/// </summary>
	/// <param name='id'>
	/// Id.
	/// </param>
	/// <param name='endTime'>
	/// End time.
	/// </param>
	private void init( DatabaseManager.BlessingID id, long endTime )
	{
		this.id = id;
		this.endTime = endTime;
	}//method
	
	/// <summary>
	/// 独自のデータから、json生成用データへの変換を行います。
	/// </summary>
	/// <returns>
	/// 変換後のデータ。
	/// </returns>
	public JsonData ToObject()
	{
		// Writes id back as an int, so it matches the "id" key the JSON constructor reads.
		JsonData obj = new JsonData();
		obj["id"] = (int)this.id;
		obj["endTime"] = this.endTime;
		return obj;
	}//method
	
	

}//class
