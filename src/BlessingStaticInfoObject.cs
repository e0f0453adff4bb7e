using UnityEngine;
using LitJson;

/// <summary>
/// ふくわんデータの静的に決まっているパラメータ群。
/// </summary>
[System.Serializable]
public class BlessingStaticInfoObject
{
	//========================================
	// public
	//========================================
	/// <summary>
	/// コンストラクタ。
	/// </summary>
	public BlessingStaticInfoObject ()
	{
	}//constructor

	/// <summary>
	/// コンストラクタ。
	/// </summary>
	/// <param name='id'>
	/// Id.
	/// </param>
	/// <param name='type'>
	/// Type.
	/// </param>
	/// <param name='parameter'>
	/// Parameter.
	/// </param>
	/// <param name='time'>
	/// Time.
	/// </param>
	/// <param name='component'>
	/// Component.
	/// </param>
	/// <param name='cost'>
	/// Cost.
	/// </param>
	public BlessingStaticInfoObject( int id, int type, float[] parameter, long time, string component, int cost )
	{
		init( id, type, parameter, time, component, cost );
	}//constructor
	
	/// <summary>
	/// コンストラクタ。
	/// </summary>
	/// <param name="json">Json.</param>
	public BlessingStaticInfoObject( JsonData json )
	{
		// The JSON keys differ from the property names: "componentId" fills component and
		// "soulGem" fills cost.
		init(
			json.Int( "id", -1 ),
			json.Int( "type", -1 ),
			json.FloatArray( "parameter", new float[] { -1.0f, -1.0f } ),
			json.Long( "time", -1 ),
			json.String( "componentId", string.Empty ),
			json.Int( "soulGem", -1 )
			);
	}//constructor

	/// <summary>
	/// ふくわんID。
	/// </summary>
	/// <value>
	/// The identifier.
	/// </value>
	public DatabaseManager.BlessingID id { get; private set; }
	
	/// <summary>
	/// ふくわんの効果の種類。
	/// </summary>
	/// <value>
	/// The type.
	/// </value>
	public DatabaseManager.BlessingEffect type { get; private set; }
	
	/// <summary>
	/// ふくわんの効果が適用されるときのパラメータ。
	/// </summary>
	/// <value>
	/// The parameter.
	/// </value>
	public float[] parameter { get; private set; }
	
	/// <summary>
	/// ふくわんの持続時間。
	/// </summary>
	/// <value>
	/// The time.
	/// </value>
	public long time { get; private set; }
	
	/// <summary>
	/// ふくわんを示すXMLファイルのID。
	/// </summary>
	/// <value>
	/// The component.
	/// </value>
	public string component { get; private set; }

	/// <summary>
	/// ふくわんのコスト。
	/// </summary>
	/// <value>
	/// The cost.
	/// </value>
	public int cost { get; private set; }

	/// <summary>
	/// 各プロパティを初期化します。
	/// </summary>
	/// <param name='id'>
	/// Id.
	/// </param>
	/// <param name='type'>
	/// Type.
	/// </param>
	/// <param name='parameter'>
	/// Parameter.
	/// </param>
	/// <param name='time'>
	/// Time.
	/// </param>
	/// <param name='component'>
	/// Component.
	/// </param>
	/// <param name='cost'>
	/// Cost.
	/// </param>
	private void init( int id, int type, float[] parameter, long time, string component, int cost )
	{
		// Out-of-range ints are cast to the enum without any check.
		this.id = (DatabaseManager.BlessingID)id;
		this.type = (DatabaseManager.BlessingEffect)type;
		// Stores the reference given, not a copy, so a caller that changes the array also changes
		// this object.
		this.parameter = parameter;
		this.time = time;
		this.component = component;
		this.cost = cost;
	}//method
}//class
