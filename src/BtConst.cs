/*
 * Holds the element names used by the buff system and a lazily created singleton that passes
 * actor, sender, keeper, target, reference-value and random lookups to an injected IAgent. Element
 * relations between attacker and defender are turned into a damage multiplier from database
 * adjustments plus matching buff abilities on both sides. The target searches fill one list per
 * kind that lives on the singleton and is cleared and refilled on each call, so a caller must copy
 * a result before the next search. Until setAgent is called, the agent-backed lookups return null,
 * 0 or empty lists.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BtConst
{
	#region 	ElementType
	public const string None = "None";
	public const string Positive = "Positive";
	public const string Negative = "Negative";

	public const string ElementNone = "ElementNone";
	public const string ElementFire = "ElementFire";
	public const string ElementWater = "ElementWater";
	public const string ElementWood = "ElementWood";
	public const string ElementIgnore = "ElementIgnore";
	public const string ElementOrigin = "ElementOrigin";
	#endregion

	/// <summary>
	/// Created on first use by getRuntime; every static member reaches the agent and the shared
	/// lists through this one instance.
	/// </summary>
	private static BtConst _instance;

	/// <summary>
	/// Set by setAgent; each lookup checks it for null before use, except the IActor overload of
	/// FindSenderTargets.
	/// </summary>
	private IAgent agent;
	public BtConst ()
	{

	}

	public static BtConst getRuntime ()
	{
		if (_instance == null) {
			_instance = new BtConst ();
		}

		return _instance;
	}

	public void setAgent (IAgent agent)
	{
		this.agent = agent;
	}


	#region Element

	/// <summary>
	/// Origin and Ignore are checked first, so they give None even against ElementNone. A named
	/// element against ElementNone is StrongNone, and the reverse is WeakNone. The three named
	/// elements form a cycle: Fire beats Wood, Wood beats Water and Water beats Fire, so Fire
	/// against Wood is Strong and Wood against Fire is Weak. Two equal elements, including
	/// ElementNone against ElementNone, or an unknown name reach the last return as None.
	/// </summary>
	public static enumElementRelation CheckElementRelation (string elementA, string elementB){

		if (elementA == ElementOrigin || elementB == ElementOrigin ||
		    elementA == ElementIgnore || elementB == ElementIgnore) {
			return enumElementRelation.None;
		}

		// A is not None , B is None
		if (elementA != ElementNone && elementB == ElementNone) {
			return enumElementRelation.StrongNone;
		}

		// A is None , B is not None
		if (elementA == ElementNone && elementB != ElementNone) {
			return enumElementRelation.WeakNone;
		}

		// A is Fire , B is Wood
		if (elementA == ElementFire && elementB == ElementWood) {
			return enumElementRelation.Strong;
		}
		// A is Wood , B is Water
		if (elementA == ElementWood && elementB == ElementWater) {
			return enumElementRelation.Strong;
		}
		// A is Water , B is Fire
		if (elementA == ElementWater && elementB == ElementFire) {
			return enumElementRelation.Strong;
		}


		// A is Fire , B is Water
		if (elementA == ElementFire && elementB == ElementWater) {
			return enumElementRelation.Weak;
		}
		// A is Wood , B is Fire
		if (elementA == ElementWood && elementB == ElementFire) {
			return enumElementRelation.Weak;
		}
		// A is Water , B is Wood
		if (elementA == ElementWater && elementB == ElementWood) {
			return enumElementRelation.Weak;
		}


		return enumElementRelation.None;
	}
	#endregion

	#region ElementRate

	/// <summary>
	/// Starts at 1 and adds the database adjustment for the relation, then buff bonuses from the
	/// attacker's Attack side and the defender's Hit side. With a Strong adjustment of 0.5 and
	/// attacker buffs adding 0.1, the rate is 1.6. The result is clamped at 0, so it is never
	/// negative.
	/// </summary>
	public static float CalculateElementRate (BtBuffKeeper keeperA, BtBuffKeeper keeperB, string elementA, string elementB)
	{
		enumElementRelation relation = CheckElementRelation (elementA, elementB);
		if (relation == enumElementRelation.None) {
			return 1;
		}

		// Strong and StrongNone count as Increase, Weak and WeakNone as Decrease; this chooses
		// which buff abilities apply and their sign.
		enumElementAdvantage elementAdvantage = enumElementAdvantage.Increase;

		float elementRate = 1f;
		switch (relation) {
		case enumElementRelation.Strong:
			elementRate += DatabaseManager.getRuntime ().strongElementDamageAdjustment;
			elementAdvantage = enumElementAdvantage.Increase;
			break;
		case enumElementRelation.StrongNone:
			elementRate += DatabaseManager.getRuntime ().attackNoneElementDamageAdjustment;
			elementAdvantage = enumElementAdvantage.Increase;
			break;
		case enumElementRelation.Weak:
			elementRate += DatabaseManager.getRuntime ().weakElementDamageAdjustment;
			elementAdvantage = enumElementAdvantage.Decrease;
			break;
		case enumElementRelation.WeakNone:
			elementRate += DatabaseManager.getRuntime ().noneElementDamageAdjustment;
			elementAdvantage = enumElementAdvantage.Decrease;
			break;
		}

		elementRate += GetTargetElementRate (keeperA, enumElementTarget.Attack, elementAdvantage);
		elementRate += GetTargetElementRate (keeperB, enumElementTarget.Hit, elementAdvantage);

		return Mathf.Max (elementRate, 0);
	}

	/// <summary>
	/// An ability counts only when arg02 is the target's enum name and arg03 is the advantage's
	/// enum name. Its value is arg01 plus the buff's level addition for that argument. The value is
	/// added for Increase and subtracted for Decrease, so a Decrease ability worth 0.2 lowers the
	/// rate by 0.2.
	/// </summary>
	static float GetTargetElementRate (BtBuffKeeper keeper, enumElementTarget target, enumElementAdvantage advantage)
	{
		BtBuff[] buffs = keeper.getBuffsByAbility (enumAbility.ChangeElementRate);
		float rate = 0f;

		for (int i = 0; i < buffs.Length; ++i) {
			var abilities = buffs [i].getAbilities (enumAbility.ChangeElementRate);
			for (int j = 0; j < abilities.Length; ++j) {
				if (
					ToString (abilities [j].arg02, string.Empty) != target.ToString () ||
					ToString (abilities [j].arg03, string.Empty) != advantage.ToString ()) {
					continue;
				}

				float arg01 = ToFloat (abilities [j].arg01, 0);
				arg01 += buffs [i].getAddition (enumBuffLevel.ability_arg_01);

				if (advantage == enumElementAdvantage.Increase) {
					rate += arg01;
				} else if (advantage == enumElementAdvantage.Decrease) {
					rate -= arg01;
				}
			}
		}

		return rate;
	}

	#endregion

	#region Convert


	/// <summary>
	/// Returns null while no agent is set.
	/// </summary>
	public static BtEvent.ISender ActorToSender (BtBuffKeeper.IActor actor)
	{
		if (getRuntime ().agent != null) {
			return getRuntime ().agent.actorToSender (actor);
		}

		return null;
	}

	public static BtBuffKeeper.IActor SenderToActor (BtEvent.ISender sender)
	{
		if (getRuntime ().agent != null) {
			return getRuntime ().agent.senderToActor (sender);
		}

		return null;
	}

	#endregion


	#region Sender - SenderTarget


	/// <summary>
	/// Reused by FindSenderTargets and by the target-based GetReferenceValue, so each of those
	/// calls clears the list that the other returned.
	/// </summary>
	private List<BtEvent.ISender> senderTempList = new List<BtEvent.ISender> ();


	/// <summary>
	/// Cases are tried in order and the first match returns. BuffMaster and BuffOrigin give the
	/// buff's origin, for BuffOrigin when one exists, or else its master. Without a source buff
	/// they give firstPerson. EventSender and EventCurrent read the event carried by
	/// passingNotification. Current uses this event's targets only when firstPerson is its sender.
	/// Anything else, including BuffMaster with no event, goes to the agent. With no agent the list
	/// is empty.
	/// </summary>
	public static List<BtEvent.ISender> FindSenderTargets (BtEvent eventCache, enumTarget target, BtEvent.ISender firstPerson)
	{
		getRuntime ().senderTempList.Clear ();

		// Buff
		if (eventCache != null) {
			if (target == enumTarget.BuffMaster || target == enumTarget.BuffOrigin) {
				if (eventCache.fromBuff != null) {
					if (target == enumTarget.BuffOrigin && eventCache.fromBuff.origin != null) {
						getRuntime ().senderTempList.Add (ActorToSender (eventCache.fromBuff.origin.actor));
					} else {
						getRuntime ().senderTempList.Add (ActorToSender (eventCache.fromBuff.master.actor));
					}
				} else {
					getRuntime ().senderTempList.Add (firstPerson);
				}
				return getRuntime ().senderTempList;
			}
		}

		if (eventCache != null && target == enumTarget.EventSender) {
			if (eventCache.passingNotification != null && eventCache.passingNotification.eventCache != null) {
				getRuntime ().senderTempList.Add (eventCache.passingNotification.eventCache.sender);
			}
			return getRuntime ().senderTempList;
		}

		if (eventCache != null && target == enumTarget.EventCurrent) {
			if (eventCache.passingNotification != null && eventCache.passingNotification.eventCache != null) {
				if (eventCache.passingNotification.eventCache.currentTargets != null) {
					getRuntime ().senderTempList.AddRange (eventCache.passingNotification.eventCache.currentTargets);
				}
			}
			return getRuntime ().senderTempList;
		}

		// Event
		if (eventCache != null && firstPerson == eventCache.sender && target == enumTarget.Current && eventCache.currentTargets != null) {
			getRuntime ().senderTempList.AddRange (eventCache.currentTargets);

			return getRuntime ().senderTempList;
		}

		// Select by agent
		if (getRuntime ().agent != null) {
			getRuntime ().agent.findSenderTargets (target, getRuntime ().agent.senderToActor (firstPerson), getRuntime ().senderTempList);
			return getRuntime ().senderTempList;
		}

		return getRuntime ().senderTempList;	// Nobody
	}

	public static List<BtEvent.ISender> FindSenderTargets (BtEvent eventCache, enumTarget target, BtBuffKeeper.IActor firstPerson)
	{
		return FindSenderTargets (eventCache, target, getRuntime ().agent.actorToSender (firstPerson));
	}

	#endregion


	#region Keeper - KeeperTarget

	private List<BtBuffKeeper> keeperTempList = new List<BtBuffKeeper> ();


	/// <summary>
	/// Each sender found maps to its keeper in the same order; a sender without a keeper adds null
	/// to the list.
	/// </summary>
	public static List<BtBuffKeeper> FindKeeperTargets (BtEvent eventCache, enumTarget target, BtBuffKeeper.IActor firstPerson)
	{
		getRuntime ().keeperTempList.Clear ();

		var senders = FindSenderTargets (eventCache, target, firstPerson);
		for (int i = 0; i < senders.Count; ++i) {
			getRuntime ().keeperTempList.Add (GetSenderKeeper (senders [i]));
		}

		return getRuntime ().keeperTempList;
	}

	public static BtBuffKeeper GetSenderKeeper (BtEvent.ISender sender)
	{
		if (getRuntime ().agent != null) {
			return getRuntime ().agent.senderToKeeper (sender);
		}

		return null;
	}

	#endregion


	// Buff Reference
	public static float GetReferenceValue (BtEvent.ISender sender, enumRefArg refArg)
	{
		// Count is 1 because only a single sender is involved here. Other arguments go to the
		// agent, with a null actor when sender is null, and give 0 without an agent.
		switch (refArg) {
		case enumRefArg.Count:
			return 1;
		case enumRefArg.MaxHouseNumber:
			return PVPEnvironment.getmaxHouseNumber ();
		default:
			if (getRuntime ().agent != null) {
				if (sender != null) {
					return getRuntime ().agent.getReferenceValue (getRuntime ().agent.senderToActor (sender), refArg);
				}
				return getRuntime ().agent.getReferenceValue (null, refArg);
			}
			break;
		}

		return 0;
	}

	/// <summary>
	/// The agent picks the targets. Count is their number. Other arguments are read from the first
	/// target only, or from a null actor when none is found.
	/// </summary>
	public static float GetReferenceValue (BtBuffKeeper.IActor firstPerson, enumTarget target, enumRefArg refArg)
	{

		if (getRuntime ().agent != null) {
			getRuntime ().senderTempList.Clear ();
			getRuntime ().agent.findSenderTargets (target, firstPerson, getRuntime ().senderTempList);

			switch (refArg) {
			case enumRefArg.Count:
				return getRuntime ().senderTempList.Count;
			case enumRefArg.MaxHouseNumber:
				return PVPEnvironment.getmaxHouseNumber ();
			default:
				if (getRuntime ().senderTempList.Count > 0) {
					return getRuntime ().agent.getReferenceValue (getRuntime ().agent.senderToActor (getRuntime ().senderTempList [0]), refArg);
				}
				return getRuntime ().agent.getReferenceValue (null, refArg);
			}
		}

		return 0;
	}

	// Random
	public static int Random (int min, int max)
	{

		// The agent's generator takes precedence; the fallback is Unity's integer Range, whose max
		// is exclusive.
		if (getRuntime ().agent != null) {
			return getRuntime ().agent.random (min, max);
		}

		return UnityEngine.Random.Range (min, max);
	}

	// DataTable
	public static BuffStaticInfoObject GetBuffData (string buffKey)
	{

		if (!DatabaseManager.getRuntime ().buffDataTable.ContainsKey (buffKey)) {
			Debug.Log ("DatabaseManager has not define buff [" + buffKey + "]");
		}

		return DatabaseManager.getRuntime ().buffDataTable [buffKey];
	}

	// Parse

	static public object StringToEnum (System.Type enumType, object defaultValue, string value)
	{
		try {
			return Enum.Parse (enumType, value);
		} catch (Exception) {
			return defaultValue;
		}
	}

	/// <summary>
	/// Accepts only the six element names, exact case; any other text, or null, gives defaultValue.
	/// </summary>
	static public string ToElement (object value, string defaultValue)
	{

		if (value == null) {
			return defaultValue;
		}
		string element = value.ToString ();
		if (element == ElementNone || element == ElementFire || element == ElementWater || element == ElementWood || element == ElementOrigin || element == ElementIgnore) {
			return element;
		}

		return defaultValue;
	}

	static public int ToInt (object value, int defaultValue = 0)
	{

		if (value == null) {
			return defaultValue;
		}
		try {
			return int.Parse (value.ToString ());
		} catch (Exception) {
			return defaultValue;
		}

	}

	static public float ToFloat (object value, float defaultValue = 0)
	{

		if (value == null) {
			return defaultValue;
		}
		try {
			return float.Parse (value.ToString ());
		} catch (Exception) {
			return defaultValue;
		}

	}

	/// <summary>
	/// Only the exact lowercase texts match, so "True" or "1" gives defaultValue.
	/// </summary>
	static public bool ToBool (object value, bool defaultValue = false)
	{

		if (value == null) {
			return defaultValue;
		}
		string boolString = value.ToString ();
		if (boolString == "true") {
			return true;
		}
		if (boolString == "false") {
			return false;
		}
		return defaultValue;
	}

	/// <summary>
	/// In strings, the two-character sequence backslash-n becomes a real newline. Null or empty
	/// text gives defaultValue.
	/// </summary>
	static public string ToString (object value, string defaultValue = "")
	{

		if (value == null) {
			return defaultValue;
		}
		string text;
		if (value is string) {
			text = ((string)value).Replace ("\\n", "\n");
		} else {
			text = value.ToString ();
		}

		if (string.IsNullOrEmpty (text)) {
			return defaultValue;
		}
		return text;
	}

	public interface IAgent
	{
		BtEvent.ISender actorToSender (BtBuffKeeper.IActor actor);


		BtBuffKeeper actorToKeeper (BtBuffKeeper.IActor actor);


		BtBuffKeeper.IActor senderToActor (BtEvent.ISender sender);


		BtBuffKeeper senderToKeeper (BtEvent.ISender sender);


		void findSenderTargets (enumTarget target, BtBuffKeeper.IActor firstPerson, List<BtEvent.ISender> resultList);


		void findKeeperTargets (enumTarget target, BtBuffKeeper.IActor firstPerson, List<BtBuffKeeper> resultList);


		float getReferenceValue (BtBuffKeeper.IActor actor, enumRefArg refArg);


		int random (int min, int max);

		float random (float min, float max);
	}
}
