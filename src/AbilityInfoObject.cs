using UnityEngine;
using System.Collections.Generic;
using LitJson;

[System.Serializable]
public class AbilityInfoObject {

	/// <summary>
	/// Initializes a new instance of the <see cref="AbilityInfoObject"/> class.
	/// </summary>
	public AbilityInfoObject ()
	{

	}

	/// <summary>
	/// Initializes a new instance of the <see cref="AbilityInfoObject"/> class.
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="category">Category.</param>
	/// <param name="componentID">Component I.</param>
	public AbilityInfoObject ( int id, string category, string abilityIcon, int componentID, int cost, bool isBuff, string buffId, string discoverBuffId )
	{
		init( id, category, abilityIcon, componentID, cost, isBuff, buffId, discoverBuffId );
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="AbilityInfoObject"/> class.
	/// </summary>
	/// <param name="json">Json.</param>
	public AbilityInfoObject ( JsonData json )
	{
		// Missing keys fall back to -1 or empty strings, so a missing id shows up as -1 and not as
		// an exception.
		init(
			json.Int( "id", -1 ),
			json.String( "category", string.Empty ),
			json.String( "abilityIcon", string.Empty ),
			json.Int( "componentID", -1 ),
			json.Int( "cost", -1 ),
			json.Bool( "isBuff", false ),
			json.String( "buffId", string.Empty ),
			json.String( "discoverBuffId", string.Empty ) 
			);
	}

	#region object attribute

	/// <summary>
	/// Gets the identifier.
	/// </summary>
	/// <value>The identifier.</value>
	public int id { get; private set; }

	/// <summary>
	/// Gets the category.
	/// </summary>
	/// <value>The category.</value>
	public string category { get; private set; }

	public string abilityIcon { get; private set; }

	public Sprite icon { get; private set; }

	/// <summary>
	/// Gets the identifier of the component.
	/// </summary>
	/// <value>The identifier of the component.</value>
	public int componentID { get; private set; }

	public int cost { get; private set; }

	public float[] parameters { get; private set; }

	public bool isBuff { get; private set; }

	public string buffId { get; private set; }

	public string discoverBuffId { get; private set; }

	#endregion object attribute

	/// <summary>
	/// Every constructor except the parameterless one goes through here, so icon and parameters are
	/// always set for them.
	/// </summary>
	private void init( int id, string category, string abilityIcon, int componentID, int cost, bool isBuff, string buffId, string discoverBuffId )
	{
		this.id = id;
		this.category = category;
		this.abilityIcon = abilityIcon;
		// Loads from Resources on every construction. With an empty abilityIcon the path is the
		// bare folder, and a load that finds nothing leaves icon null.
		this.icon = Resources.Load<UnityEngine.Sprite>( "Ability/Icons/" + abilityIcon );
		this.componentID = componentID;
		this.cost = cost;
		this.isBuff = isBuff;
		this.buffId = buffId;
		this.discoverBuffId = discoverBuffId;
		// Always three slots, all set to -1, and nothing in this class fills them; ToJsonString
		// leaves them out.
		this.parameters = new float[3];
		this.parameters[0] = -1.0f;
		this.parameters[1] = -1.0f;
		this.parameters[2] = -1.0f;
	}//method


	/// <summary>
	/// Writes the same keys the JSON constructor reads, so a round trip keeps them; icon and
	/// parameters are not written.
	/// </summary>
	public string ToJsonString()
	{
		Dictionary<string, System.Object> obj = new Dictionary<string, System.Object>();
		obj.Add( "id", this.id );
		obj.Add( "category", this.category );
		obj.Add( "abilityIcon", this.abilityIcon );
		obj.Add( "componentID", this.componentID );
		obj.Add( "cost", this.cost );
		obj.Add( "isBuff", this.isBuff );
		obj.Add( "buffId", this.buffId );
		obj.Add( "discoverBuffId", this.discoverBuffId );
		return JsonMapper.ToJson( obj );
	}//method

}//class
