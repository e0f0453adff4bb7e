/*
 * Carries one effect through the buff system: the sender, the order and its categories, the
 * current and accepting targets, and fields for damage, heal, knock and robbery results. A list of
 * ability effect records gathers per-ability details while the event is processed. The event's
 * element comes from the order's categories. An Origin element is replaced by originElement or by
 * the element of the sender's keeper, looked up through BtConst. ISender is the callback surface
 * through which results are delivered to the objects involved.
 */
using System.Collections.Generic;
using System;


/// <summary>
/// Event
/// </summary>
public class BtEvent
{
	public BuffStaticInfoObject.Order order;
	public BtEvent.ISender[] currentTargets;
	public BtEvent.ISender acceptor;
	public BtEvent.ISender[] acceptTargets;
	public float passingValue;
	public string originElement;
	public BtTrigger.Notification passingNotification;
	/// <summary>
	/// Starts at 1 in the constructor.
	/// </summary>
	public int addBuffLevel;
	public BtBuff fromBuff;

	public float damageResult;
	public string damageAtkElement;
	public string damageHitElement;
	public enumElementRelation damageElementRelation;
	public float damageElementRateResult;


	public float healResult;

	public float knockDistanceResult;
	public float knockTimeResult;

	public float robbersResult;

	private List<AbilityEffectInfo> effectInfoList;

	public BtEvent (ISender sender)
	{
		this.sender = sender;
		addBuffLevel = 1;
		effectInfoList = new List<AbilityEffectInfo> ();
	}

	public ISender sender {
		get;
		private set;
	}

	/// <summary>
	/// Returns the first record for the ability, or null when none was added.
	/// </summary>
	public AbilityEffectInfo getAbilityEffectInfo (enumAbility ability)
	{
		for (int i = 0; i < effectInfoList.Count; ++i) {
			if (effectInfoList [i].abilityType == ability) {
				return effectInfoList [i];
			}
		}

		return null;
	}

	/// <summary>
	/// Returns a new array, so later adds and removes do not change an array already returned.
	/// </summary>
	public AbilityEffectInfo[] getAllAbilityEffectInfos ()
	{
		return effectInfoList.ToArray ();
	}

	public void addAbilityEffectInfo (AbilityEffectInfo info)
	{
		effectInfoList.Add (info);
	}

	public void removeAbilityEffectInfo (AbilityEffectInfo info)
	{
		effectInfoList.Remove (info);
	}

	public void clearAbilityEffectInfos ()
	{
		effectInfoList.Clear ();
	}

	/// <summary>
	/// The element names other than Origin are compared with the resolved element of this event.
	/// For example, ElementFire matches only when getElement gives Fire. Any other category is
	/// looked up in the order.
	/// </summary>
	public bool hasAdaptCategory (string category)
	{
		if (category == BtConst.ElementNone || category == BtConst.ElementFire || category == BtConst.ElementWater || category == BtConst.ElementWood || category == BtConst.ElementIgnore) 
		{
			return category == getElement ();
		} 
		else 
		{
			return order.hasCategory (category);
		}
	}

	// Check order keyword
	public string getElementFromOrder ()
	{
		string element = string.Empty;

		if (order == null) {	// null
			element = BtConst.ElementOrigin;
		} else if (order.hasCategory (BtConst.ElementNone)) {
			element = BtConst.ElementNone;
		} else if (order.hasCategory (BtConst.ElementFire)) {
			element = BtConst.ElementFire;
		} else if (order.hasCategory (BtConst.ElementWater)) {
			element = BtConst.ElementWater;
		} else if (order.hasCategory (BtConst.ElementWood)) {
			element = BtConst.ElementWood;
		} else if (order.hasCategory (BtConst.ElementIgnore)) {
			element = BtConst.ElementIgnore;
		} else if (order.hasCategory (BtConst.ElementOrigin)) {
			element = BtConst.ElementOrigin;
		} else {
			element = BtConst.ElementOrigin;	// no keyword
		}

		return element;
	}

	/// <summary>
	/// Origin is never returned as is. A non-empty originElement takes its place; otherwise the
	/// sender's keeper supplies the element, so an agent must be set by then.
	/// </summary>
	public string getElement ()
	{
		string element = getElementFromOrder ();

		if (element == BtConst.ElementOrigin) {
			if (string.IsNullOrEmpty (originElement)) {
				element = BtConst.GetSenderKeeper (sender).getElement ();
			} else {
				element = originElement;
			}
		}
		return element;
	}

	[Serializable]
	public class AbilityEffectInfo
	{
		public enumAbility abilityType;
		public BtBuffKeeper keeper;
		public BtBuff[] buffs;
		public BuffStaticInfoObject.Ability[] abilities;

		public float resistDiceValue;
		public float resistProbability;
		public float resistResultRate;

		public BuffStaticInfoObject increaseBuffData;
		public int increaseBuffLevel;

		/// <summary>
		/// Each entry records how a base value is split between a main target and a group of
		/// sharing targets, with a rate for each side.
		/// </summary>
		public BtEvent.ShareInfo[] shareInfos;

		public float beforeIgnore;
		public float beforeShieldAbsorb;
		public float afterShieldAbsorb;

	}

	[Serializable]
	public class ShareInfo
	{
		public float baseValue;
		public BtEvent.ISender mainTartget;
		public float mainRate;
		public BtEvent.ISender[] shartTartgets;
		public float shareRate;
	}

	[Serializable]
	public class Creation
	{
		public enumCreation type;
		public int count;
	}

	public interface ISender
	{
		void onDamaged (BtEvent eventCache, float damage);

		void onHealed (BtEvent eventCache, float heal);

		void onKnocked (BtEvent eventCache, float distance, float time);

		void onBuffAdded (BtEvent eventCache);

		void onBuffRemoved (BtEvent eventCache);

		void onRobbered (BtEvent eventCache, float gold);

		void createObjects (BtEvent eventCache, BtEvent.Creation[] creations);

	}
}
