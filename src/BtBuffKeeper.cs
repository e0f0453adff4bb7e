/*
 * Keeps the buffs applied to one actor, grouped into one list per buff key, and settles how a new
 * buff joins others with the same key: it replaces the old one, is refused, or coexists up to a
 * limit. Removal only marks a buff REMOVED. updateKeeper then advances time, runs updates, expires
 * timed buffs, calls onBuffRemoved and deletes marked buffs from their lists after the pass. Every
 * query skips REMOVED and DESTROYED buffs, so marked buffs disappear from lookups at once. Invalid
 * abilities held by stored buffs lower other buffs' effectRange, and a buff whose range reaches
 * zero is never stored or gets removed.
 */
using System.Collections.Generic;
using UnityEngine;

public class BtBuffKeeper
{
	//===========================================================================
	// member variables
	//===========================================================================
	private Dictionary<string, List<BtBuff>> buffTable;
	/// <summary>
	/// Collects buffs that reach REMOVED during updateKeeper, so they can be taken out of their
	/// lists after every list has been walked; cleared at the start and end of each update.
	/// </summary>
	private List<BtBuff> removeTemp;



	//===========================================================================
	// constructor
	//===========================================================================
	public BtBuffKeeper( IActor actor, BtEvent.ISender sender )
	{
		this.actor = actor;
		this.eventSender = sender;
		this.buffTable = new Dictionary<string, List<BtBuff>>();
		this.removeTemp = new List<BtBuff>();
	}

	public IActor actor { get; private set; }
	public BtEvent.ISender eventSender { get; private set; }



	//===========================================================================
	// 查詢 buff 列表是否有異動不透明元素
	//===========================================================================
	public string getElement()
	{
		// Of all ChangeElement abilities on active buffs, the one with the largest arg02 wins.
		// Ties go to the later one because of >=, so with arg02 values 2, 5, 5 the third ability
		// is chosen.
		BtBuff[] buffs = getBuffsByAbility( enumAbility.ChangeElement );
		BuffStaticInfoObject.Ability selectAbility = null;
		float selectAbilityArg = -1f;
		for( int i=0; i<buffs.Length; ++i )
		{
			BuffStaticInfoObject.Ability[] abis = buffs[ i ].getAbilities( enumAbility.ChangeElement );
			for( int j=0; j<abis.Length; ++j )
			{
				float arg = BtConst.ToFloat( abis[ j ].arg02, 0f );
				if( selectAbility == null || arg >= selectAbilityArg )
				{
					selectAbility = abis[ j ];
					selectAbilityArg = arg;
				}
			}
		}
		if( selectAbility != null )
		{
			// An arg01 that converts to "ElementOrigin", including one that fails to convert and
			// takes that fallback, defers to the actor's own element below.
			string element = BtConst.ToElement( selectAbility.arg01, "ElementOrigin" );
			if( element != "ElementOrigin" )
				return element;
		}
		return actor==null ? "ElementNone" : actor.getPrimaryElement();
	}



	//===========================================================================
	// 通知 buff 特定觸發行為
	//===========================================================================
	public void notifyBuffTrigger( BtTrigger.Notification notification )
	{
		// Reaches every buff still stored, including ones marked for removal that updateKeeper has
		// not deleted yet.
		if( actor==null || !actor.isBuffActivatable() )
			return;

		foreach( List<BtBuff> list in buffTable.Values )
		{
			for( int i=0; i<list.Count; ++i )
			{
				list[i].notifyTrigger( notification );
			}
		}
	}



	//===========================================================================
	// 新增 buff
	//===========================================================================
	public bool quickTestIsBuffCanBeAdded( string buffKey )
	{
		BuffStaticInfoObject data = BtConst.GetBuffData( buffKey );
		bool canAdd = true;
		// Only the Coexist limit is checked here; the actor state, the Invalid range and the other
		// duplicate modes are not, so a true result does not promise that addBuff succeeds.
		if( data.duplicate==enumDuplicate.Coexist  &&  getBuffCount( buffKey ) >= data.maxCoexist )
			canAdd = false;
		return canAdd;
	}
	public bool addBuff( string buffKey, int level=0 )
	{
		if( actor==null || !actor.isBuffActivatable() )
			return false;

		if( !DatabaseManager.getRuntime().buffDataTable.ContainsKey( buffKey ) )
		{
			Debug.Log( "DatabaseManager has not define buff [" + buffKey + "]" );
			return false;
		}
		return addBuff( new BtBuff( buffKey, level ) );
	}
	public bool addBuff( BtBuff buff )
	{
		if( buff==null || actor==null || !actor.isBuffActivatable() )
			return false;

		if( !DatabaseManager.getRuntime().buffDataTable.ContainsKey( buff.key ) )
		{
			Debug.Log( "DatabaseManager has not define buff [" + buff.key + "]" );
			return false;
		}

		// init data
		buff.setBuffKeeper( this );
		if( buff.origin==null )
			buff.origin = this;
		if( buff.originBuff==null )
			buff.originBuff = buff;
		buff.reset();

		// find old buff
		BtBuff old = null;
		if( buffTable.ContainsKey( buff.key ) )
		{
			// Only the first active buff of the same key counts as the old one.
			old = buffTable[buff.key].Find( x=>(x.buffExecuteState!=BtBuff.BUFF_REMOVED && x.buffExecuteState!=BtBuff.BUFF_DESTROYED) );
		}

		bool added = false;
		if( old!=null )
		{
			List<BtBuff> list = buffTable[ buff.key ];
			switch( buff.data.duplicate )
			{
				// The new buff inherits from the old one and overwrites its list slot. This skips
				// addBuffToList, so neither the Invalid range check nor onBuffAdded runs, and the
				// old object gets no removal callback.
				case enumDuplicate.Replace:
					buff.replaceExtend( old );
					for( int i=0; i<list.Count; ++i )
					{
						if( list[i]==old )
						{
							list[i] = buff;
							added = true;
							break;
						}
					}
					break;
				case enumDuplicate.NotReplace:
					// do nothing
					break;
				case enumDuplicate.Coexist:
					// Counts only active copies. With maxCoexist 3, a third copy is accepted while
					// two are active, and a fourth is refused. Extra copies are stored without
					// onBuffAdded.
					if( getBuffCount( buff.key ) < buff.data.maxCoexist  &&  buff!=old )
					{
						this.addBuffToList( buff, false );
						added = true;
					}
					break;
			}
		}
		else
		{
			// The first buff of a key is the only path that notifies onBuffAdded.
			this.addBuffToList( buff, true );
			added = true;
		}

		return added;
	}
	private void addBuffToList( BtBuff buff, bool isNotify )
	{
		// add buff into list
		float range = this.getInvalid( buff );
		if( range > 0f )
		{
			List<BtBuff> list;
			if( buffTable.ContainsKey( buff.key ) )
				list = buffTable[ buff.key ];
			else
			{
				list = new List<BtBuff>();
				// Lists are created on demand and are never removed from the table, even after
				// they become empty.
				buffTable.Add( buff.key, list );
			}
			list.Add( buff );

			if( isNotify )
				buff.onBuffAdded();

			// The state is set after onBuffAdded, so the callback still sees the state left by
			// reset().
			buff.buffExecuteState = BtBuff.BUFF_UPDATE;
		}
	}



	//===========================================================================
	// 移除 buff
	//===========================================================================
	public void removeBuff( string buffKey )
	{
		if( buffTable.ContainsKey( buffKey ) )
		{
			// mark 'remove', call notification and delay delete
			for( int i=0; i<buffTable[buffKey].Count; ++i )
			{
				BtBuff buff = buffTable[ buffKey ][ i ];
				if( buff.buffExecuteState!=BtBuff.BUFF_REMOVED  && buff.buffExecuteState!=BtBuff.BUFF_DESTROYED )
				{
					buff.buffExecuteState = BtBuff.BUFF_REMOVED;
					break;
				}
			}
		}
	}
	public void removeBuff( BtBuff buffObj )
	{
		if( buffTable.ContainsKey( buffObj.key ) )
		{
			// Matches by reference and sets REMOVED whatever the buff's current state.
			BtBuff buff = buffTable[ buffObj.key ].Find( x=>(x==buffObj) );
			if( buff!=null )
				buff.buffExecuteState = BtBuff.BUFF_REMOVED;
		}
	}
	public void removeBuffsByAbility( enumAbility ability )
	{
		if( ability==enumAbility.None )
			return;

		// Safe to do inside the loop because removeBuff only changes a state and never edits a
		// list.
		foreach( List<BtBuff> list in buffTable.Values )
		{
			for( int i=0; i<list.Count; ++i )
			{
				if( list[i].hasAbility( ability ) )
					removeBuff( list[i] );
			}
		}
	}
	public void removeBuffsByCategory( string category )
	{
		// "None" acts as a no-category value here and in the other category lookups.
		if( category=="None" )
			return;

		foreach( List<BtBuff> list in buffTable.Values )
		{
			for( int i=0; i<list.Count; ++i )
			{
				if( list[i].hasAdaptCategory( category ) )
					removeBuff( list[i] );
			}
		}
	}
	public void removeAllBuffs()
	{
		foreach( List<BtBuff> list in buffTable.Values )
		{
			for( int i=0; i<list.Count; ++i )
			{
				if( list[i].buffExecuteState!=BtBuff.BUFF_REMOVED && list[i].buffExecuteState!=BtBuff.BUFF_DESTROYED )
					list[i].buffExecuteState = BtBuff.BUFF_REMOVED;
			}
		}
	}
	public void removeAllBuffsImmediately()
	{
		// Running an update with zero frames sends every marked buff through updateBuff, so the
		// removal callbacks fire and the lists are purged now instead of on the next tick.
		removeAllBuffs();
		this.updateKeeper( 0 );
	}



	//===========================================================================
	// 查詢 buff 資訊
	//===========================================================================
#region -- buff info --
	// 檢查 buff 是否存在
	public BtBuff getBuff( string buffKey )
	{
		if( buffTable.ContainsKey( buffKey ) )
			return buffTable[ buffKey ].Find( x=>(x.buffExecuteState!=BtBuff.BUFF_REMOVED && x.buffExecuteState!=BtBuff.BUFF_DESTROYED) );
		return null;
	}
	public BtBuff[] getBuffs( string buffKey )
	{
		if( buffTable.ContainsKey( buffKey ) )
			return getActiveBuffs( buffTable[ buffKey ] );
		return new BtBuff[0];
	}
	/// <summary>
	/// Returns a new array each call, so callers may hold it while the keeper changes.
	/// </summary>
	private BtBuff[] getActiveBuffs( List<BtBuff> list )
	{
		List<BtBuff> temp = new List<BtBuff>();
		for( int i=0; i<list.Count; ++i )
		{
			if( list[i].buffExecuteState!=BtBuff.BUFF_REMOVED && list[i].buffExecuteState!=BtBuff.BUFF_DESTROYED )
				temp.Add( list[ i ] );
		}
		return temp.ToArray();
	}


	// 統計 buff 數量
	public int getBuffCount( string buffKey )
	{
		if( !buffTable.ContainsKey( buffKey ) )
			return 0;
		int count = 0;
		for( int i=0; i<buffTable[buffKey].Count; ++i )
		{
			if( buffTable[buffKey][i].buffExecuteState!=BtBuff.BUFF_REMOVED && buffTable[buffKey][i].buffExecuteState!=BtBuff.BUFF_DESTROYED )
				count++;
		}
		return count;
	}


	// 取得所有 buff 列表
	public BtBuff[] getAllBuffs()
	{
		List<BtBuff> list = new List<BtBuff>();
		foreach( List<BtBuff> list2 in buffTable.Values )
		{
			list.AddRange( this.getActiveBuffs( list2 ) );
		}
		return list.ToArray();
	}
	public BtBuff[][] getAllBuffsWithKey()
	{
		List<BtBuff[]> list = new List<BtBuff[]>();
		// One array per key that still has active buffs, in the dictionary's enumeration order.
		foreach( List<BtBuff> list1 in buffTable.Values )
		{
			BtBuff[] list2 = this.getActiveBuffs( list1 );
			if( list2.Length > 0 )
				list.Add( list2 );
		}
		return list.ToArray();
	}



	// 取得帶有 ability 的 buff 列表
	public BtBuff[] getBuffsByAbility( enumAbility ability )
	{
		if( ability==enumAbility.None )
			return new BtBuff[0];

		List<BtBuff> temp = new List<BtBuff>();
		foreach( List<BtBuff> list in buffTable.Values )
		{
			BtBuff[] activeBuffs = getActiveBuffs( list );
			for( int i=0; i<activeBuffs.Length; ++i )
			{
				if( activeBuffs[i].hasAbility( ability ) )
					temp.Add( activeBuffs[ i ] );
			}
		}
		return temp.ToArray();
	}
	public BtBuff[] getBuffsByCategory( string category )
	{
		if( category=="None" )
			return new BtBuff[0];

		List<BtBuff> temp = new List<BtBuff>();
		foreach( List<BtBuff> list in buffTable.Values )
		{
			BtBuff[] activeBuffs = getActiveBuffs( list );
			for( int i=0; i<activeBuffs.Length; ++i )
			{
				if( activeBuffs[i].hasAdaptCategory( category ) )
					temp.Add( activeBuffs[ i ] );
			}
		}
		return temp.ToArray();
	}


	// 取得 ability
	public BuffStaticInfoObject.Ability[] getAbilities( enumAbility ability )
	{
		if( ability==enumAbility.None )
			return new BuffStaticInfoObject.Ability[0];

		List<BuffStaticInfoObject.Ability> temp = new List<BuffStaticInfoObject.Ability>();
		foreach( List<BtBuff> list in buffTable.Values )
		{
			BtBuff[] activeBuffs = getActiveBuffs( list );
			for( int i=0; i<activeBuffs.Length; ++i )
			{
				temp.AddRange( activeBuffs[ i ].getAbilities( ability ) );
			}
		}
		return temp.ToArray();
	}


	// 檢查 buff 列表是否含有 key
	public bool hasBuff( string buffKey )
	{
		return buffTable.ContainsKey( buffKey )  &&  getActiveBuffs(buffTable[buffKey]).Length>0;
	}


	// 檢查 buff 列表是否有特定 obj
	public bool hasBuffObj( BtBuff buffObj )
	{
		if( !buffTable.ContainsKey(buffObj.key) )
			return false;
		for( int i=0; i<buffTable[buffObj.key].Count; ++i )
		{
			BtBuff buff = buffTable[buffObj.key][ i ];
			if( buff==buffObj && buff.buffExecuteState!=BtBuff.BUFF_REMOVED && buff.buffExecuteState!=BtBuff.BUFF_DESTROYED )
				return true;
		}
		return false;
	}


	// 檢查 buff 列表是否有 ability
	public bool hasAbility( enumAbility ability )
	{
		if( ability==enumAbility.None )
			return false;

		return getBuffsByAbility( ability ).Length>0;
	}
	public bool hasCategory( string category )
	{
		if( category=="None" )
			return false;

		return getBuffsByCategory( category ).Length>0;
	}


	// 查詢指定 buff 所有屬性改變量
	public float getChangeAbilityValue( enumAbility ability )
	{
		// Only these three abilities have a value; any other ability gives 0.
		if( ability!=enumAbility.ChangeMoveSpeed &&  ability!=enumAbility.ChangeAtkSpeed && ability!=enumAbility.ChangeAtkPower )
			return 0f;

		// Both factors start at 1. Buffs in the "Negative" category add to nValue and all others
		// to pValue; each factor is clamped at 0, and then the two are multiplied. Example: +0.3
		// and +0.2 give pValue 1.5, and a Negative -0.4 gives nValue 0.6, so the result is 0.9.
		float pValue = 1f;
		float nValue = 1f;

		BtBuff[] buffs = getBuffsByAbility( ability );
		for( int i=0; i<buffs.Length; ++i )
		{
			BuffStaticInfoObject.Ability[] abis = buffs[ i ].getAbilities( ability );
			for( int j=0; j<abis.Length; ++j )
			{
				float value = BtConst.ToFloat( abis[j].arg01, 0f );
				// The buff's level bonus is added to every ability value it holds.
				value += buffs[ i ].getAddition( enumBuffLevel.ability_arg_01 );
				if( buffs[ i ].hasAdaptCategory( "Negative" ) )
					nValue += value;
				else
					pValue += value;
			}
		}

		// The product is worked out in decimal and converted back to float.
		return (float)( (decimal)Mathf.Max(pValue, 0f) * (decimal)Mathf.Max(nValue, 0f) );
	}



	// 查詢指定 buff 類型資訊
	public BtBuff.PickUpData[][] getPickUpAbilityInfo() // return: PickUpData[2][] {item,gold}
	{
		Dictionary<enumTarget, BtBuff.PickUpData> p = new Dictionary<enumTarget, BtBuff.PickUpData>();
		Dictionary<enumTarget, BtBuff.PickUpData> g = new Dictionary<enumTarget, BtBuff.PickUpData>();

		BtBuff[] buffs = getBuffsByAbility( enumAbility.PickUp );
		for( int i=0; i<buffs.Length; ++i )
		{
			BuffStaticInfoObject.Ability[] abilities = buffs[ i ].getAbilities( enumAbility.PickUp );
			for( int k=0; k<abilities.Length; ++k )
			{
				// arg01 fills the item table and arg02 the gold table, so result[0] holds item
				// targets and result[1] gold targets, each with weights summed over all PickUp
				// buffs.
				addPickUpInfo( BtConst.ToString( abilities[k].arg01, string.Empty ), buffs[i], enumBuffLevel.ability_arg_01, p );
				addPickUpInfo( BtConst.ToString( abilities[k].arg02, string.Empty ), buffs[i], enumBuffLevel.ability_arg_02, g );
			}
		}

		BtBuff.PickUpData[][] result = new BtBuff.PickUpData[2][];
		result[0] = new BtBuff.PickUpData[p.Count];
		p.Values.CopyTo( result[0], 0 );
		result[1] = new BtBuff.PickUpData[g.Count];
		g.Values.CopyTo( result[1], 0 );
		return result;
	}
	private void addPickUpInfo( string originData, BtBuff buff, enumBuffLevel levelTarget, Dictionary<enumTarget, BtBuff.PickUpData> table )
	{
		// Expects entries like Name/0.5 separated by commas. Entries without a '/' or with an
		// unknown target name are skipped. The buff's level bonus is added once for every parsed
		// entry.
		string[] args = originData.Split( ',' );
		for( int i=0; i<args.Length; ++i )
		{
			string[] keyValue = args[i].Split( '/' );
			if( keyValue.Length < 2 )
				continue;

			enumTarget enumT = (enumTarget) BtConst.StringToEnum( typeof(enumTarget), enumTarget.None, BtConst.ToString(keyValue[0], string.Empty) );
			if( enumT==enumTarget.None )
				continue;

			BtBuff.PickUpData target;
			if( table.ContainsKey(enumT) )
				target = table[ enumT ];
			else
			{
				target = new BtBuff.PickUpData();
				table.Add( enumT, target );
			}
			target.target = enumT;
			target.weight += BtConst.ToFloat( keyValue[1], 0f );
			target.weight += buff.getAddition( levelTarget );
		}
	}
#endregion



	//===========================================================================
	// update keeper
	//===========================================================================
	public void updateKeeper( int deltaFrame )
	{
		if( actor==null )
			return ;

		this.removeTemp.Clear();
		foreach( List<BtBuff> list in buffTable.Values )
		{
			for( int i=0; i<list.Count; ++i )
			{
				// Buffs that carry Invalid themselves are never removed by Invalid effects, their
				// own included.
				if( list[i].hasAbility( enumAbility.Invalid ) )
					continue;
				float range = this.getInvalid( list[i] );
				if( range <= 0f )
					this.removeBuff( list[i] );
			}
		}
		// An actor that cannot hold buffs loses all of them during this same update.
		if( !actor.isBuffActivatable() )
		{
			removeAllBuffs();
		}

		// Walking a copied array of lists, instead of enumerating the dictionary, keeps the loop
		// valid if a callback adds a new key to buffTable.
		List<BtBuff>[] buffGroup = new List<BtBuff>[buffTable.Count];
		buffTable.Values.CopyTo( buffGroup, 0 );
		for( int i=0; i<buffGroup.Length; ++i )
		{
			List<BtBuff> list = buffGroup[ i ];
			for( int j=0; j<list.Count; ++j )
			{
				list[j].timeElapsed( deltaFrame );

				// 執行
				this.updateBuff( list, list[j], deltaFrame );

				// 處理被動時間
				if( list[j].buffExecuteState==BtBuff.BUFF_UPDATE  &&  list[j].data.duration>=0  &&  list[j].remainFrames<=0 )
				{
					list[j].buffExecuteState = BtBuff.BUFF_REMOVED;
					this.updateBuff( list, list[j], deltaFrame );
				}
			}
		}
		// Deletion waits until every list has been walked, so the index loops above never see a
		// list shrink.
		for( int i=0; i<removeTemp.Count; ++i )
		{
			BtBuff target = removeTemp[i];
			if( buffTable.ContainsKey( target.key ) )
				buffTable[ target.key ].Remove( target );
		}
		removeTemp.Clear();
	}



	//===========================================================================
	// groupTable remove collect
	//===========================================================================
	private void updateBuff( List<BtBuff> currentList, BtBuff buff, int deltaFrame )
	{
		// Only UPDATE and REMOVED act; DESTROYED buffs that are still stored are ignored.
		switch( buff.buffExecuteState )
		{
			case BtBuff.BUFF_UPDATE:
				buff.onBuffUpdate( deltaFrame );
				break;
			case BtBuff.BUFF_REMOVED:
				this.removeTemp.Add( buff );

				// count "not deleted" buff
				int notDeletedAmount = 0;
				// Counts buffs of this key not yet destroyed, this one included. onBuffRemoved
				// fires only for the last of them. When three copies are removed in one frame the
				// counts are 3, 2 and 1, so only the third fires, matching onBuffAdded firing only
				// for the first copy.
				for( int i=0; i<currentList.Count; ++i )
				{
					if( currentList[ i ].buffExecuteState != BtBuff.BUFF_DESTROYED )
						notDeletedAmount++;
				}

				// remove and delete
				// Caution: Duplicated buff object is not support
				if( notDeletedAmount <= 1 )
					buff.onBuffRemoved();
				buff.buffExecuteState = BtBuff.BUFF_DESTROYED;
				break;
		}
	}



	//===========================================================================
	// 取得目前 buff 群組中, 有效時間的最小值
	//===========================================================================
	private float getInvalid( BtBuff buff )
	{
		// Scans the Invalid abilities of every stored buff, including ones marked for removal.
		// arg01 lists entries like Serial:key, Category:name or Ability:name.
		float sum = 0f;
		foreach( List<BtBuff> list in buffTable.Values )
		{
			for( int j=0; j<list.Count; ++j )
			{
				BuffStaticInfoObject.Ability[] abis = list[j].getAbilities( enumAbility.Invalid );
				for( int k=0; k<abis.Length; ++k )
				{
					string[] args = BtConst.ToString( abis[k].arg01, string.Empty ).Split( ',' );
					for( int l=0; l<args.Length; ++l )
					{
						string[] keyValue = args[l].Split( ':' );
						if( keyValue.Length < 2 )
							continue;
						
						enumBuffAccording enumB = (enumBuffAccording) BtConst.StringToEnum( typeof(enumBuffAccording), enumBuffAccording.None, keyValue[0] );
						switch( enumB )
						{
							case enumBuffAccording.Serial:
								if( buff.key==keyValue[1] )
								{
									// Each match adds arg02, which defaults to 1 when it can't be
									// read, plus the blocking buff's level bonus.
									sum += BtConst.ToFloat( abis[k].arg02, 1f );
									sum += list[j].getAddition( enumBuffLevel.ability_arg_02 );
								}
								break;
							case enumBuffAccording.Category:
								if( keyValue[1]!="None"  &&  buff.hasAdaptCategory( keyValue[1] ) )
								{
									sum += BtConst.ToFloat( abis[k].arg02, 1f );
									sum += list[j].getAddition( enumBuffLevel.ability_arg_02 );
								}
								break;
							case enumBuffAccording.Ability:
								// Adds once for each of the target's abilities that matches, so a
								// buff with that ability listed twice is blocked twice.
								for( int i=0; i<buff.data.abilities.Length; i++ )
								{
									if( keyValue[1]==buff.data.abilities[i].ability.ToString() )
									{
										sum += BtConst.ToFloat( abis[k].arg02, 1f );
										sum += list[j].getAddition( enumBuffLevel.ability_arg_02 );
									}
								}
								break;
						}
					}
				}
			}
		}

		// return 
		buff.effectRange = 1f - Mathf.Min( sum, 1f );
		return buff.effectRange;
	}



	//===========================================================================
	// interface
	//===========================================================================
	public interface IActor
	{
		void onBuffAdded( BtBuff buff );
		void onBuffUpdate( BtBuff buff );
		void onBuffRemoved( BtBuff buff );
		/// <summary>
		/// A false value stops adds and trigger notifications, and makes updateKeeper remove every
		/// buff.
		/// </summary>
		bool isBuffActivatable();
		void onBuffCast( BtBuff rootBuff, enumCastType castType, BtBuff castBuff, BtBuffKeeper castKeeper, enumCastEffect castEffect, enumTarget castTarget, BtEvent.ISender[] currentTargets );
		string getPrimaryElement();
	}
}
