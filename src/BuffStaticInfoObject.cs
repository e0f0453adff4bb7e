/*
 * Turns a run of consecutive JSON rows, json[start] through json[end], into one buff definition,
 * and can write it back out in a column-per-key shape. The first row supplies every single-valued
 * setting. The level-up, ability, trigger and order lists each take the first row plus any later
 * row whose column for that list is filled in. toJsonData reverses this: each setting becomes a
 * one-element array, and each list becomes parallel arrays in which index i across the list's keys
 * describes entry i. getAddition and getLevelTotalAmount combine the stored base values with the
 * level-up rows for a given level.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// バフ情報レコード(static)。
/// </summary>
[System.Serializable]
public class BuffStaticInfoObject
{
	/// <summary>
	/// コンストラクタ。
	/// </summary>
	public BuffStaticInfoObject( JsonData json, int start, int end )
	{
		// Scalar settings are read from the first row only; values on later rows in the range are
		// ignored for these fields.
		this.key = json[start].String( "serial", string.Empty );
		this.duplicate = (enumDuplicate)BtConst.StringToEnum( typeof(enumDuplicate), enumDuplicate.Replace, json[start].String( "duplicate", string.Empty ) );
		// Because a missing column reads as -1, the clamp makes an absent entry mean 1, while any
		// positive value such as 3 passes through unchanged.
		this.maxCoexist = Mathf.Max( 1, json[start].Int( "max_coexist", -1 ) ); // 排他数が 0 または -1 は、1 をセットする。
		this.categories = new List<string>();
		// Splitting on commas keeps empty pieces, so an empty or missing category column gives a
		// single empty-string entry rather than an empty list; "a,b" gives two entries.
		string[] categories = json[start].String( "category", string.Empty ).Split( new char[] { ',' } );
		this.categories.AddRange( categories );
		this.duration = json[start].Float( "duration", -1.0f );
		this.animation = (enumAnimation)BtConst.StringToEnum( typeof(enumAnimation), enumAnimation.None, json[start].String( "animation", string.Empty ) );
		this.soulCastTiming = (enumCastTiming)BtConst.StringToEnum( typeof(enumCastTiming), enumCastTiming.None, json[start].String( "cast_moment", string.Empty ) );
		this.soulCastEffect = (enumCastEffect)BtConst.StringToEnum( typeof(enumCastEffect), enumCastEffect.None, json[start].String( "cast_effect", string.Empty ) );
		this.soulCastEffectTarget = (enumTarget)BtConst.StringToEnum( typeof(enumTarget), enumTarget.None, json[start].String( "cast_target", string.Empty ) );
		
		// The first row always yields an entry even when level_target is blank, so levelUps has at
		// least one element whenever start <= end; later rows count only when they name a target.
		// Example: for rows 4 to 6 with level_target set only on row 6, the entries come from rows
		// 4 and 6.
		List<LevelUp> levelUps = new List<LevelUp>();
		for ( int index = start; index <= end; index++ )
		{
			if ( !string.IsNullOrEmpty(json[index].String( "level_target", string.Empty ) ) || index == start )
			{
				LevelUp levelUp = new LevelUp();
				levelUp.levelTarget = (enumBuffLevel)BtConst.StringToEnum( typeof(enumBuffLevel), enumBuffLevel.None, json[index].String( "level_target", string.Empty ) );
				levelUp.levelAmount = json[index].Float( "level_amount", -1.0f );
				levelUps.Add( levelUp );
			}
		}
		this.levelUps = levelUps.ToArray();
		
		// Only the exact text of enumTarget.BuffOrigin selects it; a missing column, any other
		// text or a different letter case all end up as BuffMaster.
		string strSendEventTarget = json[start].String( "send_event_target", enumTarget.BuffMaster.ToString() );
		if ( strSendEventTarget == enumTarget.BuffOrigin.ToString() )
		{
			this.sendEventTarget = enumTarget.BuffOrigin;
		}
		else
		{
			this.sendEventTarget = enumTarget.BuffMaster;
		}
		
		// Same rule as the level-up loop: row start always contributes an Ability and later rows
		// only when their ability column is non-empty, so abilities[0] comes from the first row
		// whenever start <= end.
		List<Ability> abilities = new List<Ability>();
		for ( int index = start; index <= end; index++ )
		{
			if ( !string.IsNullOrEmpty(json[index].String( "ability", string.Empty ) ) || index == start )
			{
				abilities.Add( new Ability( json[index] ) );
			}
		}
		this.abilities = abilities.ToArray();
		
		// Trigger rows are chosen by the trigger column, independently of the ability loop, so a
		// row can add an ability without adding a trigger.
		List<Trigger> triggers = new List<Trigger>();
		for ( int index = start; index <= end; index++ )
		{
			if ( !string.IsNullOrEmpty(json[index].String( "trigger", string.Empty ) ) || index == start )
			{
				triggers.Add( new Trigger( json[index] ) );
			}
		}
		this.triggers = triggers.ToArray();
		
		// Orders are selected by order_type, so for the same row range the order count can differ
		// from the ability and trigger counts.
		List<Order> orders = new List<Order>();
		for ( int index = start; index <= end; index++ )
		{
			if ( !string.IsNullOrEmpty(json[index].String( "order_type", string.Empty ) ) || index == start )
			{
				orders.Add( new Order( json[index] ) );
			}
		}
		this.orders = orders.ToArray();
		
		return;
	}//constructor
	
	/// <summary>
	/// バフ効果レベルアップの内容レコードクラス。
	/// </summary>
	private class LevelUp
	{
		/// <summary>
		/// Which value a level-up row raises and by how much per level; getAddition and
		/// getLevelTotalAmount multiply levelAmount by the level.
		/// </summary>
		public enumBuffLevel		levelTarget;
		public float				levelAmount;
		
		public LevelUp()
		{
			return;
		}
	}
	

	//========================================
	// public
	//========================================
	
	public string		key					{ get; private set; }
	public enumDuplicate	duplicate			{ get; private set; }
	public int			maxCoexist			{get; private set;}
	/// <summary>
	/// Private, so outside code reaches it only through hasCategory and getCategories, and the
	/// latter returns a new array.
	/// </summary>
	private List<string> categories;
	public float		duration			{ get; private set; }
	public enumAnimation animation			{ get; private set; }
	public enumCastTiming	soulCastTiming		{ get; private set; }
	public enumCastEffect	soulCastEffect		{ get; private set; }
	public enumTarget		soulCastEffectTarget{ get; private set; }
	public enumTarget sendEventTarget		{ get; private set; }
	/// <summary>
	/// Private; its contents leave the object only through toJsonData and the two level
	/// calculations.
	/// </summary>
	private LevelUp[]	levelUps			= null;
	public Ability[]	abilities			{ get; private set; }
	public Trigger[]	triggers			{ get; private set; }
	public Order[]		orders				{ get; private set; }


	/// <summary>
	/// バフ情報 json data化
	/// </summary>
	/// <returns></returns>
	public JsonData toJsonData ()
	{
		// Produces one object whose keys are the row column names and whose values are arrays.
		// Single settings become one-element arrays, and list entries line up by index across
		// their keys.
		JsonData obj = new JsonData();
		
		// Values are stored as their ToString text, so numbers and enums come out as strings; for
		// example, maxCoexist 3 is written as ["3"].
		addArrayJson( obj, "serial", key.ToString() );
		addArrayJson( obj, "duplicate", duplicate.ToString() );
		addArrayJson( obj, "max_coexist", maxCoexist.ToString() );
        // Rejoins the categories with commas, the reverse of the constructor's split: ["a","b"]
        // becomes "a,b", and a single empty entry becomes an empty string.
        string tmpCategory = string.Empty;
        for(int i = 0; i < categories.Count; i ++)
        {
            tmpCategory += categories[i];
            if(i < (categories.Count - 1))
            {
                tmpCategory += ",";
            }
        }
		addArrayJson( obj, "category", tmpCategory );
		addArrayJson( obj, "duration", duration.ToString() );
		addArrayJson( obj, "animation", animation.ToString() );
		addArrayJson( obj, "cast_moment", soulCastTiming.ToString() );
		addArrayJson( obj, "cast_effect", soulCastEffect.ToString() );
		addArrayJson( obj, "cast_target", soulCastEffectTarget.ToString() );
		// level_target and level_amount are filled in step, so index i in both arrays describes
		// levelUps[i].
		obj["level_target"] = new JsonData();
		obj["level_amount"] = new JsonData();
		for ( int i = 0; i < levelUps.Length; i++ )
		{
			obj["level_target"].Add( levelUps[i].levelTarget.ToString() );
			obj["level_amount"].Add( levelUps[i].levelAmount.ToString() );
		}
		// sendEventTarget is written as its enum name, which the constructor then matches exactly.
		addArrayJson( obj, "send_event_target", sendEventTarget.ToString() );
		// Each helper replaces its keys in obj with fresh arrays that hold one element per entry,
		// in entry order.
		Ability.AddJsonData( obj, abilities );
		Trigger.AddJsonData( obj, triggers );
		Order.AddJsonData( obj, orders );
		
		return obj;
	}
	
	/// <summary>
	/// 配列から作るJsonDataに対して、追加する。
	/// </summary>
	/// <param name="json">Json.</param>
	/// <param name="key">Key.</param>
	/// <param name="value">Value.</param>
	private void addArrayJson( JsonData json, string key, System.Object value )
	{
		// Wraps one value in a new array and assigns it, replacing anything already stored under
		// key.
		JsonData jsonChild = new JsonData();
		jsonChild.Add( value );
		json[key] = jsonChild;
	}
	
	/// <summary>
	/// カテゴリを持っているか判定する。
	/// </summary>
	/// <returns>true:持っている, false:持っていない</returns>
	/// <param name="category">判定対象カテゴリ名。</param>
	public bool hasCategory( string category )
	{
		// "None" is treated as no category and never matches, even if the list holds that text.
		if ( category == "None" )
		{
			return false;
		}
		return categories.Contains( category );
	}
	
	/// <summary>
	/// カテゴリを配列化して返す。
	/// </summary>
	/// <returns>The categories.</returns>
	public string[] getCategories()
	{
		// ToArray builds a new array, so changes to it leave the stored list untouched.
		return this.categories.ToArray();
	}
	
	/// <summary>
	/// 現在の効果上昇量を計算し、取得する。
	/// </summary>
	/// <returns>
	/// 上昇量。
	/// </returns>
	/// <param name='levelTarget'>
	/// Level target.
	/// </param>
	/// <param name='level'>
	/// Level.
	/// </param>
	public float getAddition( enumBuffLevel levelTarget, int level )
	{
		// The result is the base value for levelTarget plus the level-up bonus. Example: duration
		// 10 with one duration level-up of 0.5 at level 3 gives 10 + 1.5 = 11.5.
		float amount = 0.0f;

		switch ( levelTarget )
		{
		case enumBuffLevel.duration:
			amount += this.duration;
			break;
		case enumBuffLevel.ability_probability:
			// Only the first entry of each list supplies a base value; an empty list contributes
			// 0.
			if ( this.abilities.Length > 0 )
			{
				amount += this.abilities[0].probability;
			}
			break;
		case enumBuffLevel.ability_cooldown:
			if ( this.abilities.Length > 0 )
			{
				amount += this.abilities[0].cooldown;
			}
			break;
		case enumBuffLevel.ability_arg_01:
			if ( this.abilities.Length > 0 )
			{
				// Argument columns are held as raw objects and converted here, with 0 passed to
				// BtConst.ToFloat as the fallback.
				amount += BtConst.ToFloat( this.abilities[0].arg01, 0 );
			}
			break;
		case enumBuffLevel.ability_arg_02:
			if ( this.abilities.Length > 0 )
			{
				amount += BtConst.ToFloat( this.abilities[0].arg02, 0 );
			}
			break;
		case enumBuffLevel.ability_arg_03:
			if ( this.abilities.Length > 0 )
			{
				amount += BtConst.ToFloat( this.abilities[0].arg03, 0 );
			}
			break;
		case enumBuffLevel.ability_arg_04:
			if ( this.abilities.Length > 0 )
			{
				amount += BtConst.ToFloat( this.abilities[0].arg04, 0 );
			}
			break;
		case enumBuffLevel.trigger_cooldown:
			if ( this.triggers.Length > 0 )
			{
				amount += this.triggers[0].cooldown;
			}
			break;
		case enumBuffLevel.trigger_arg_01:
			if ( this.triggers.Length > 0 )
			{
				amount += BtConst.ToFloat( this.triggers[0].arg01, 0 );
			}
			break;
		case enumBuffLevel.trigger_arg_02:
			if ( this.triggers.Length > 0 )
			{
				amount += BtConst.ToFloat( this.triggers[0].arg02, 0 );
			}
			break;
		case enumBuffLevel.trigger_arg_03:
			if ( this.triggers.Length > 0 )
			{
				amount += BtConst.ToFloat( this.triggers[0].arg03, 0 );
			}
			break;
		case enumBuffLevel.trigger_arg_04:
			if ( this.triggers.Length > 0 )
			{
				amount += BtConst.ToFloat( this.triggers[0].arg04, 0 );
			}
			break;
		case enumBuffLevel.order_ref_rate:
			if ( this.orders.Length > 0 )
			{
				amount += this.orders[0].refRate;
			}
			break;
		case enumBuffLevel.order_ref_const:
			if ( this.orders.Length > 0 )
			{
				amount += this.orders[0].refConst;
			}
			break;
		case enumBuffLevel.order_arg_01:
			if ( this.orders.Length > 0 )
			{
				amount += BtConst.ToFloat( this.orders[0].arg01, 0 );
			}
			break;
		case enumBuffLevel.order_arg_02:
			if ( this.orders.Length > 0 )
			{
				amount += BtConst.ToFloat( this.orders[0].arg02, 0 );
			}
			break;
		// Targets without a case, such as None, get no base value, so the result is only the
		// level-up part.
		default:
			break;
		}
		
		// Every level-up row with a matching target adds to the total, so two rows of 0.5 at level
		// 2 add 2.0.
		for ( int i = 0; i < this.levelUps.Length; i++ )
		{
			if ( this.levelUps[i].levelTarget == levelTarget )
			{
				// The product is taken in decimal, and the conversion from float keeps about seven
				// significant digits, so 0.1 × 3 comes out as 0.3 before the cast back to float.
				amount += (float)((decimal)this.levelUps[i].levelAmount * (decimal)level);
			}
		}
		
		return amount;
	}
	
	/// <summary>
	/// レベルアップによる上昇量を計算して返す。
	/// </summary>
	/// <returns>
	/// 上昇量。
	/// </returns>
	/// <param name='levelTarget'>
	/// Level target.
	/// </param>
	/// <param name='level'>
	/// Level.
	/// </param>
	public float getLevelTotalAmount( enumBuffLevel levelTarget, int level )
	{
		// Same level-up sum as getAddition without any base value, so level 0 gives 0.
		float amount = 0.0f;
		
		for ( int i = 0; i < this.levelUps.Length; i++ )
		{
			if ( this.levelUps[i].levelTarget == levelTarget )
			{
				amount += (float)((decimal)this.levelUps[i].levelAmount * (decimal)level);
			}
		}
		
		return amount;
	}
	
	/// <summary>
	/// アビリティ情報。
	/// </summary>
	[System.Serializable]
	public class Ability
	{
		////////// Attribute //////////
		public enumAbility			ability;
		public float				probability;
		public float				cooldown;
		public System.Object		arg01;
		public System.Object		arg02;
		public System.Object		arg03;
		public System.Object		arg04;
		
		// Constructor
		////////////////////////////////
		
		/// <summary>
		/// コンストラクタ。
		/// </summary>
		public Ability()
		{
			return;
		}
	
		/// <summary>
		/// コンストラクタ。
		/// </summary>
		/// <param name="json">JSON データ。</param>
		public Ability( JsonData json )
		{
			this.ability		= ( enumAbility )BtConst.StringToEnum( typeof( enumAbility ), enumAbility.None, json.String( "ability", string.Empty ) );
			// When these columns are missing, probability is 1.0 and cooldown is 0.
			this.probability	= json.Float( "ability_probability", 1.0f );
			this.cooldown		= json.Float( "ability_cooldown", 0.0f );
			// The four argument columns keep the raw JsonData node, not a parsed number.
			// getAddition converts them only when needed, and AddJsonData writes their ToString
			// text.
			this.arg01 			= json["ability_arg_01"];
			this.arg02 			= json["ability_arg_02"];
			this.arg03 			= json["ability_arg_03"];
			this.arg04 			= json["ability_arg_04"];
		}

		
		/// <summary>
		/// アビリティ情報 配列の json data化
		/// </summary>
		/// <returns></returns>
		public static void AddJsonData( JsonData root, Ability[] abilities )
		{
			JsonData json;

			// Each key gets its own array in the same entry order, so reading index i across
			// ability, ability_probability and the argument keys rebuilds abilities[i].
			json = CreateArrayJson( root, "ability" );
			for ( int i = 0; i < abilities.Length; i++ )
			{
				json.Add( abilities[i].ability.ToString() );
			}
			json = CreateArrayJson( root, "ability_probability" );
			for ( int i = 0; i < abilities.Length; i++ )
			{
				json.Add( abilities[i].probability.ToString() );
			}
			json = CreateArrayJson( root, "ability_cooldown" );
			for ( int i = 0; i < abilities.Length; i++ )
			{
				json.Add( abilities[i].cooldown.ToString() );
			}
			json = CreateArrayJson( root, "ability_arg_01" );
			for ( int i = 0; i < abilities.Length; i++ )
			{
				json.Add( abilities[i].arg01.ToString() );
			}
			json = CreateArrayJson( root, "ability_arg_02" );
			for ( int i = 0; i < abilities.Length; i++ )
			{
				json.Add( abilities[i].arg02.ToString() );
			}
			json = CreateArrayJson( root, "ability_arg_03" );
			for ( int i = 0; i < abilities.Length; i++ )
			{
				json.Add( abilities[i].arg03.ToString() );
			}
			json = CreateArrayJson( root, "ability_arg_04" );
			for ( int i = 0; i < abilities.Length; i++ )
			{
				json.Add( abilities[i].arg04.ToString() );
			}
		}
		/// <summary>
		/// Assigns a fresh array under key, discarding any previous value, and returns it so
		/// entries can be appended.
		/// </summary>
		private static JsonData CreateArrayJson( JsonData root, string key )
		{
			return root[key] = new JsonData();
		}
	}
	
	/// <summary>
	/// トリガ情報。
	/// </summary>
	[System.Serializable]
	public class Trigger
	{
		////////// Attribute //////////
		public string			group;
		public enumTriggerTiming		timing;
		public float			cooldown;
		public System.Object	arg01;
		public System.Object	arg02;
		public System.Object	arg03;
		public System.Object	arg04;
		public System.Object	arg05;
		public enumLogic			nextLogic;
		
		/// <summary>
		/// コンストラクタ（public）。
		/// </summary>
		public Trigger()
		{
			return;
		}
		
		/// <summary>
		/// コンストラクタ（public）。
		/// </summary>
		/// <param name="json">master data 読み込んだ時に使う。</param>
		public Trigger( JsonData json )
		{
			// A missing trigger_group gives an empty group and a missing cooldown gives 0.
			this.group 				= json.String( "trigger_group", string.Empty );
			this.timing				= (enumTriggerTiming)BtConst.StringToEnum( typeof(enumTriggerTiming), enumTriggerTiming.None, json.String( "trigger", string.Empty ) );
			this.cooldown			= json.Float( "trigger_cooldown", 0.0f );
			this.arg01 				= json["trigger_arg_01"];
			this.arg02 				= json["trigger_arg_02"];
			this.arg03 				= json["trigger_arg_03"];
			this.arg04 				= json["trigger_arg_04"];
			// Unlike the other arguments, arg05 is read as a string with an empty default.
			this.arg05 				= json.String( "trigger_arg_05", string.Empty );
			// A missing or unmatched trigger_logic passes And as the fallback.
			this.nextLogic			= (enumLogic)BtConst.StringToEnum( typeof(enumLogic), enumLogic.And, json.String( "trigger_logic", string.Empty ) );
		}
		
		/// <summary>
		/// トリガ情報 配列の json data化
		/// </summary>
		/// <returns></returns>
		public static void AddJsonData( JsonData root, Trigger[] triggers )
		{
			JsonData json;

			json = CreateArrayJson( root, "trigger_group" );
			for ( int i = 0; i < triggers.Length; i++ )
			{
				json.Add( triggers[i].group );
			}
			json = CreateArrayJson( root, "trigger" );
			for ( int i = 0; i < triggers.Length; i++ )
			{
				json.Add( triggers[i].timing.ToString() );
			}
			json = CreateArrayJson( root, "trigger_cooldown" );
			for ( int i = 0; i < triggers.Length; i++ )
			{
				json.Add( triggers[i].cooldown.ToString() );
			}
			json = CreateArrayJson( root, "trigger_arg_01" );
			for ( int i = 0; i < triggers.Length; i++ )
			{
				json.Add( triggers[i].arg01.ToString() );
			}
			json = CreateArrayJson( root, "trigger_arg_02" );
			for ( int i = 0; i < triggers.Length; i++ )
			{
				json.Add( triggers[i].arg02.ToString() );
			}
			json = CreateArrayJson( root, "trigger_arg_03" );
			for ( int i = 0; i < triggers.Length; i++ )
			{
				json.Add( triggers[i].arg03.ToString() );
			}
			json = CreateArrayJson( root, "trigger_arg_04" );
			for ( int i = 0; i < triggers.Length; i++ )
			{
				json.Add( triggers[i].arg04.ToString() );
			}
			json = CreateArrayJson( root, "trigger_arg_05" );
			for ( int i = 0; i < triggers.Length; i++ )
			{
				json.Add( triggers[i].arg05.ToString() );
			}
			json = CreateArrayJson( root, "trigger_logic" );
			for ( int i = 0; i < triggers.Length; i++ )
			{
				json.Add( triggers[i].nextLogic.ToString() );
			}
		}
		private static JsonData CreateArrayJson( JsonData root, string key )
		{
			return root[key] = new JsonData();
		}
		
	}
	
	/// <summary>
	/// オーダ情報。
	/// </summary>
	[System.Serializable]
	public class Order
	{
		////////// Attribute //////////
		public string			group;
		public enumOrder			type;
		public enumTarget		orderTarget;
		public enumRefTarget	refTarget;
		public enumRefArg		refArg;
		public float			refRate;
		public float			refConst;
		public System.Object	arg01;
		public System.Object	arg02;
		/// <summary>
		/// The categories this order belongs to, kept free of duplicates; the list is created by
		/// the parameterless constructor.
		/// </summary>
		private List<string> orderCategories;
		
		/// <summary>
		/// コンストラクタ（public）。
		/// </summary>
		public Order()
		{
            // Both other constructors chain here first, so the list exists before the JSON loop or
            // copyFrom uses it.
            orderCategories = new List<string>();
        }
		
		/// <summary>
		/// コンストラクタ（public）。
		/// </summary>
		/// <param name="json">master data 読み込んだ時に使う。</param>
		public Order( JsonData json ) : this()
		{
			this.group				= json.String( "order_group", string.Empty );
			this.type				= (enumOrder)BtConst.StringToEnum( typeof(enumOrder), enumOrder.None, json.String( "order_type", string.Empty ) );
			// Duplicates are dropped while splitting, so "a,b,a" stores a and b; an empty column
			// stores a single empty-string entry.
			foreach( string str in json.String("order_category", string.Empty).Split(new char[]{ ',' }) )
            {
                if(orderCategories.Contains(str) == false)
                {
                    orderCategories.Add(str);
                }
            }
			this.orderTarget		= (enumTarget)BtConst.StringToEnum( typeof(enumTarget), enumTarget.None, json.String( "order_target", string.Empty ) );
			this.refTarget			= (enumRefTarget)BtConst.StringToEnum( typeof(enumRefTarget), enumRefTarget.None, json.String( "order_ref_target", string.Empty ) );
			this.refArg				= (enumRefArg)BtConst.StringToEnum( typeof(enumRefArg), enumRefArg.None, json.String( "order_ref_arg", string.Empty ) );
			this.refRate			= json.Float( "order_ref_rate", 0.0f );
			this.refConst			= json.Float( "order_ref_const", 0.0f );
			// Unlike Ability and Trigger, these two arguments test for the key first and store
			// null when it is absent.
			this.arg01				= json.Keys.Contains( "order_arg_01" ) == true ? json["order_arg_01"] : null;
			this.arg02				= json.Keys.Contains( "order_arg_02" ) == true ? json["order_arg_02"] : null;
		}
	
		/// <summary>
		/// コピーコンストラクタ。
		/// </summary>
		public Order( Order other ) : this()
		{
			// The chained this() creates the list, and copyFrom then refills it from other.
			copyFrom( other );
		}
		
		/// <summary>
		/// オーダ情報 配列の json data化
		/// </summary>
		/// <returns></returns>
		public static void AddJsonData( JsonData root, Order[] orders )
		{
			JsonData json;

			json = CreateArrayJson( root, "order_group" );
			for ( int i = 0; i < orders.Length; i++ )
			{
				json.Add( orders[i].group );
			}
			json = CreateArrayJson( root, "order_type" );
			for ( int i = 0; i < orders.Length; i++ )
			{
				json.Add( orders[i].type.ToString() );
			}
			json = CreateArrayJson( root, "order_category" );
			for ( int i = 0; i < orders.Length; i++ )
			{
                // Each order's categories are rejoined with commas into one string, so each order
                // adds exactly one element and the arrays stay aligned.
                string categoriesText = string.Empty;
                for(int j = 0; j < orders[i].orderCategories.Count; j++)
                {
                    categoriesText += orders[i].orderCategories[j];
                    if(j < (orders[i].orderCategories.Count - 1))
                    {
                        categoriesText += ",";
                    }
                }
                json.Add( categoriesText );
			}
			json = CreateArrayJson( root, "order_target" );
			for ( int i = 0; i < orders.Length; i++ )
			{
				json.Add( orders[i].orderTarget.ToString() );
			}
			json = CreateArrayJson( root, "order_ref_target" );
			for ( int i = 0; i < orders.Length; i++ )
			{
				json.Add( orders[i].refTarget.ToString() );
			}
			json = CreateArrayJson( root, "order_ref_arg" );
			for ( int i = 0; i < orders.Length; i++ )
			{
				json.Add( orders[i].refArg.ToString() );
			}
			json = CreateArrayJson( root, "order_ref_rate" );
			for ( int i = 0; i < orders.Length; i++ )
			{
				json.Add( orders[i].refRate.ToString() );
			}
			json = CreateArrayJson( root, "order_ref_const" );
			for ( int i = 0; i < orders.Length; i++ )
			{
				json.Add( orders[i].refConst.ToString() );
			}
			json = CreateArrayJson( root, "order_arg_01" );
			for ( int i = 0; i < orders.Length; i++ )
			{
				// The JSON constructor leaves arg01 and arg02 null when their keys are missing;
				// those are written as empty strings.
				json.Add( orders[i].arg01 != null ? orders[i].arg01.ToString() : string.Empty );
			}
			json = CreateArrayJson( root, "order_arg_02" );
			for ( int i = 0; i < orders.Length; i++ )
			{
				json.Add( orders[i].arg02 != null ? orders[i].arg02.ToString() : string.Empty );
			}
		}
		private static JsonData CreateArrayJson( JsonData root, string key )
		{
			return root[key] = new JsonData();
		}
        /// <summary>
        /// カテゴリ情報を追加。
        /// </summary>
        /// <param name="category">Category.</param>
        public void addCategory(string category)
        {
            // A category that is already present is ignored, which keeps the list free of
            // duplicates in the same way as the JSON constructor.
            if(orderCategories.Contains(category) == false)
            {
                orderCategories.Add(category);
            }
        }
        /// <summary>
        /// カテゴリ情報をチェック。
        /// </summary>
        /// <returns><c>true</c>, if category was hased, <c>false</c> otherwise.</returns>
        /// <param name="category">Category.</param>
        public bool hasCategory(string category)
        {
            // As in the buff-level check, "None" never matches.
            if(category == "None")
            {
                return false;
            }
            return orderCategories.Contains(category);
        }

        /// <summary>
        /// カテゴリ情報の返却。
        /// </summary>
        /// <returns>The categories.</returns>
        public string[] getCategories()
        {
            // Returns a new array, so the stored list is not exposed.
            return orderCategories.ToArray();
        }

        /// <summary>
        /// 他のからコピー。
        /// </summary>
        /// <param name="other">Other.</param>
        public void copyFrom(Order other)
		{
			this.group = other.group;
			this.type = other.type;
			this.orderTarget = other.orderTarget;
			this.refTarget = other.refTarget;
			this.refArg = other.refArg;
			this.refRate = other.refRate;
			this.refConst = other.refConst;
			// arg01 and arg02 are object references, so after the copy both orders share the same
			// argument objects.
			this.arg01 = other.arg01;
			this.arg02 = other.arg02;

            // Clearing first makes this a replacement rather than a merge. The list itself stays
            // this order's own, so a later addCategory on either order does not affect the other.
            this.orderCategories.Clear();
            this.orderCategories.AddRange(other.orderCategories);
		}
	
	}
	
}//class
