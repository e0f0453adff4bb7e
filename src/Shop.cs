/*
 * Holds the shop's item catalogs and store-event data and works out which events are on offer now.
 * Item lists and purchase counts are rebuilt from JSON, and static event definitions are keyed by
 * id in storeEventData. refreshValidEventInfo filters storeEvents into validStoreEvents,
 * dailyIncomeEvents and levelEvents, and adds level events not yet activated. The end-time queries
 * and getLastLevelEvent then read those lists. updateStoreEvent advances purchase-driven progress
 * and returns reward indices, which updateStoreEventWithUI shows and grants; initialize must run
 * first since several methods read tribe data through dbManager.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class Shop : MonoBehaviour {
	public enum GroupId
	{
		CashToSoulGam = 1,
		CashItem = 2,
		SoulGemToCoin = 3
	};

	private DatabaseManager dbManager;
	public Dictionary<string, CashItemInfoObject> cashItemList = new Dictionary<string, CashItemInfoObject>();
	public List<CashItemInfoObject> cashToSoulGemItemList = new List<CashItemInfoObject>();
	public List<CashItemInfoObject> soulGemToCoinItemList = new List<CashItemInfoObject>();
	public List<CashItemInfoObject> storeItemList = new List<CashItemInfoObject>();
	public Dictionary<int, StoreEventStaticInfoObject> storeEventData  = new Dictionary<int, StoreEventStaticInfoObject>();
	public List<StoreEventDynamicInfoObejct> storeEvents = new List<StoreEventDynamicInfoObejct>();
	public List<StoreEventDynamicInfoObejct> validStoreEvents = new List<StoreEventDynamicInfoObejct>();
	public List<StoreEventDynamicInfoObejct> dailyIncomeEvents = new List<StoreEventDynamicInfoObejct>();
	public List<StoreEventDynamicInfoObejct> levelEvents = new List<StoreEventDynamicInfoObejct>();
	public List<MemberCashInfoObject> memberCashInfoList = new List<MemberCashInfoObject>();
	
	public void initialize(DatabaseManager dbManager)
	{
		this.dbManager = dbManager;
	}
	
	/// <summary>
	/// Clears and refills only the given group's list; any value outside the three named members
	/// goes to storeItemList. A missing itemList key leaves the list empty, and a repeated itemId
	/// makes the dictionary Add throw.
	/// </summary>
	public void parseCashItemList(JsonData json, GroupId platform)
	{
		if (platform == GroupId.CashItem)
		{
			cashItemList.Clear();
		}
		else if (platform == GroupId.CashToSoulGam)
		{
			cashToSoulGemItemList.Clear();
		}
		else if (platform == GroupId.SoulGemToCoin)
		{
			soulGemToCoinItemList.Clear();
		}
		else
		{
			storeItemList.Clear();
		}

		if (json.Contains("itemList"))
		{
			for (int i=0; i<json["itemList"].Count; i++)
			{
				if (platform == GroupId.CashItem)
				{
					CashItemInfoObject item = new CashItemInfoObject(json["itemList"][i]);
					cashItemList.Add(item.itemId, item);
				}
				else if (platform == GroupId.CashToSoulGam)
				{
					cashToSoulGemItemList.Add(new CashItemInfoObject(json["itemList"][i]));
				}
				else if (platform == GroupId.SoulGemToCoin)
				{
					soulGemToCoinItemList.Add(new CashItemInfoObject(json["itemList"][i]));
				}
				else
				{
					storeItemList.Add(new CashItemInfoObject(json["itemList"][i]));
				}
			}
		}
	}

	public void parseMemberCashInfo(JsonData json)
	{
		memberCashInfoList.Clear();

		if (json.Contains("memberCashInfoList"))
		{
			MemberCashInfoObject memberCashInfo;
			for (int i=0; i<json["memberCashInfoList"].Count; i++)
			{
				memberCashInfo = new MemberCashInfoObject(json["memberCashInfoList"][i]);
				memberCashInfoList.Add(memberCashInfo);
			}
		}
	}

	public bool checkHasAnyFirstBuy()
	{
		foreach (CashItemInfoObject item in cashToSoulGemItemList)
		{
			if (checkFirstBuy(item))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// An item has a first-purchase bonus when its first gift's offer and first values differ. It
	/// counts as a first buy when it has no purchase record or a count of zero or less.
	/// </summary>
	public bool checkFirstBuy(CashItemInfoObject cashItemInfo)
	{
		bool hasFirst = cashItemInfo.gifts[0].offer != cashItemInfo.gifts[0].first;
		MemberCashInfoObject memberCashInfo = memberCashInfoList.Find(d => d.itemId == cashItemInfo.itemId);
		bool isFirstBuy = memberCashInfo == null || (memberCashInfo != null && memberCashInfo.num <= 0);
		return hasFirst && isFirstBuy;
	}

	/// <summary>
	/// Adds to an existing record or creates one starting at count.
	/// </summary>
	public void addMemberCashInfoCount(string itemId, int count = 1)
	{
		MemberCashInfoObject info = memberCashInfoList.Find(d=>d.itemId == itemId);
		if (info == null)
		{
			memberCashInfoList.Add(new MemberCashInfoObject(itemId, count));
		}
		else
		{
			info.num += count;
		}
	}

	/// <summary>
	/// Expects a top-level JSON array; a repeated id makes Add throw. It must run before the
	/// refresh and query methods, which index storeEventData by event id.
	/// </summary>
	public void parseStoreEventData(string rawData)
	{
		storeEventData.Clear();

		JsonData json = JsonMapper.ToObject(rawData);
		StoreEventStaticInfoObject eventInfo;

		for (int i=0; i<json.Count; i++)
		{
			eventInfo = new StoreEventStaticInfoObject(json[i]);
			storeEventData.Add(eventInfo.id, eventInfo);
		}
	}

	/// <summary>
	/// Visits recommended events in validStoreEvents in sort order and overwrites the result each
	/// time, so the returned pair comes from the last one that passes the limit checks. With none,
	/// the pair stays as constructed.
	/// </summary>
	public Pair<int, long> getRecommandEndTime()
	{
		long recommandEndTime = 0;
		Pair<int, long> eventInfo = new Pair<int, long>();
		
		foreach (StoreEventDynamicInfoObejct storeEvent in validStoreEvents)
		{
			StoreEventStaticInfoObject staticInfo = storeEventData[storeEvent.id];
			if (!staticInfo.recommand)
			{
				continue;
			}
			
			// With a server limit, reaching it or a personal limit other than -1 skips the event;
			// without one, only a positive personal limit is checked.
			if (staticInfo.serverFinishLimit > 0)
			{
				if (storeEvent.serverFinishCount >= staticInfo.serverFinishLimit)
				{
					continue;
				}

				if (staticInfo.personalFinishLimit != -1 && storeEvent.personalFinishCount >= staticInfo.personalFinishLimit)
				{
					continue;
				}


			}
			else if (staticInfo.personalFinishLimit > 0 && storeEvent.personalFinishCount >= staticInfo.personalFinishLimit)
			{
				continue;
			}
			
			// An activated event ends holdingTime minutes after activeTime, capped at endTime:
			// activeTime 1000000 with holdingTime 30 gives 2800000, cut to 2000000 if endTime is
			// 2000000. An unactivated event uses endTime inside its window, else 0.
			if (storeEvent.activeTime > 0L)
			{
				recommandEndTime = storeEvent.activeTime + staticInfo.holdingTime * 60 * 1000L;
				if(staticInfo.endTime < recommandEndTime)
				{
					recommandEndTime = staticInfo.endTime;
				}
			}
			else if (staticInfo.startTime < DatabaseManager.now && DatabaseManager.now < staticInfo.endTime)
			{
				recommandEndTime = staticInfo.endTime;
			}
			else
			{
				recommandEndTime = 0;
			}
			eventInfo.first = staticInfo.id + 10000;//10000奇怪
			eventInfo.second = recommandEndTime;
		}
		return eventInfo;
	}
	
	/// <summary>
	/// Keeps the soonest end among activated level events still inside their holding window and not
	/// blocked by limits. It returns that id plus 10000 with its end, or 0 and 0 when none
	/// qualifies.
	/// </summary>
	public Pair<int, long> getLevelEventEndTime()
	{
		long levelEventEndTime = long.MaxValue;
		
		Pair<int, long> eventInfo = new Pair<int, long>();
		
		foreach (StoreEventDynamicInfoObejct e in levelEvents) 
		{
			StoreEventStaticInfoObject staticInfo = storeEventData[e.id];
			long end = e.activeTime + staticInfo.holdingTime * 60 * 1000L;
			
			if (e.activeTime > 0L && DatabaseManager.now < end)
			{
				if (staticInfo.serverFinishLimit > 0)
				{
					if (e.serverFinishCount >= staticInfo.serverFinishLimit)
					{
						continue;
					}
					if (staticInfo.personalFinishLimit != -1 && e.personalFinishCount >= staticInfo.personalFinishLimit)
					{
						continue;
					}
					
					
				}
				else if (staticInfo.personalFinishLimit > 0 && e.personalFinishCount >= staticInfo.personalFinishLimit)
				{
					continue;
				}
				
				if (end < levelEventEndTime)
				{
					levelEventEndTime = end;
					eventInfo.first = staticInfo.id + 10000;
					eventInfo.second = levelEventEndTime;	
				}
			}
		}
		
		if (levelEventEndTime == long.MaxValue)
		{
			eventInfo.first = 0;
			eventInfo.second = 0L;
			return eventInfo;
		}
		else
		{
			return eventInfo;	
		}
	}
	
	/// <summary>
	/// Filters as getLevelEventEndTime does but keeps the latest end, returning that definition or
	/// null; SLGgameManager uses it for the level-package hint.
	/// </summary>
	public StoreEventStaticInfoObject getLastLevelEvent()
	{
		long lastLevelEventEndTime = long.MinValue;	
		StoreEventStaticInfoObject levelEvent = null;
		
		foreach (StoreEventDynamicInfoObejct e in levelEvents) 
		{
			StoreEventStaticInfoObject staticInfo = storeEventData[e.id];
			long end = e.activeTime + staticInfo.holdingTime * 60 * 1000L;
			
			if (e.activeTime > 0L && DatabaseManager.now < end)
			{
				if (staticInfo.serverFinishLimit > 0)
				{
					if (e.serverFinishCount >= staticInfo.serverFinishLimit)
					{
						continue;
					}
					if (staticInfo.personalFinishLimit != -1 && e.personalFinishCount >= staticInfo.personalFinishLimit)
					{
						continue;
					}

					
				}
				else if (staticInfo.personalFinishLimit > 0 && e.personalFinishCount >= staticInfo.personalFinishLimit)
				{
					continue;
				}
				
				if (end > lastLevelEventEndTime)
				{
					lastLevelEventEndTime = end;
					levelEvent = storeEventData[e.id];
				}
			}
		}
		return levelEvent;
	}
	
	/// <summary>
	/// Adds groupId 7 events whose window contains now and whose requiredLevel the tribe has
	/// reached. It skips any id that storeEvents holds as activated or that validStoreEvents
	/// already lists. Each one added is built from the id, three zeros and the current time, and
	/// goes into both validStoreEvents and levelEvents.
	/// </summary>
	public void refreshLevelEventInfo()
	{
		foreach (KeyValuePair<int, StoreEventStaticInfoObject> stroeEvent in storeEventData) 
		{
			if (stroeEvent.Value.groupId == 7 && 
			    stroeEvent.Value.startTime < DatabaseManager.now && DatabaseManager.now < stroeEvent.Value.endTime && 
			    stroeEvent.Value.requiredLevel <= dbManager.tribeInfo.tribalLevel)
			{
				StoreEventDynamicInfoObejct e = storeEvents.Find(x => x.id == stroeEvent.Value.id);
				if(e != null && e.activeTime > 0)
				{
					continue;
				}

				if (validStoreEvents.Find(x => x.id == stroeEvent.Value.id) == null)
				{
					StoreEventDynamicInfoObejct levelEvent = new StoreEventDynamicInfoObejct(stroeEvent.Value.id, 0, 0, 0, DatabaseManager.now);
					validStoreEvents.Add(levelEvent);
					levelEvents.Add(levelEvent);
				}
			}
		}
		
		validStoreEvents.Sort(delegate(StoreEventDynamicInfoObejct x, StoreEventDynamicInfoObejct y)
		                      {
			return storeEventData[x.id].sort.CompareTo(storeEventData[y.id].sort);
		});
	}

	/// <summary>
	/// Rebuilds the derived lists, skipping ids with no definition, so every entry they hold can be
	/// looked up in storeEventData.
	/// </summary>
	public void refreshValidEventInfo()
	{
		validStoreEvents.Clear();
		dailyIncomeEvents.Clear();
		levelEvents.Clear();
		bool hadDailyIncome = false;
		
		foreach (StoreEventDynamicInfoObejct e in storeEvents) 
		{
			if (storeEventData.ContainsKey(e.id))
			{
				StoreEventStaticInfoObject staticInfo = storeEventData[e.id];
				if (checkEventValid(staticInfo, e))
				{
					// Every valid groupId 8 event joins dailyIncomeEvents, but only the first one
					// found is listed in validStoreEvents.
					if(staticInfo.groupId == 8)
					{
						dailyIncomeEvents.Add(e);
						
						if (!hadDailyIncome)
						{
							validStoreEvents.Add(e);
							hadDailyIncome = true;
						}
					}
					else if(staticInfo.groupId == 7)
					{
						levelEvents.Add(e);
						validStoreEvents.Add(e);
					}
					else
					{
						validStoreEvents.Add(e);
					}
				}
			}
		}

		refreshLevelEventInfo();

		validStoreEvents.Sort(delegate(StoreEventDynamicInfoObejct x, StoreEventDynamicInfoObejct y)
		                      {
			return storeEventData[x.id].sort.CompareTo(storeEventData[y.id].sort);
		});
	}
	
	/// <summary>
	/// With holdingTime other than -1, an event is valid from activation until holdingTime minutes
	/// later. With -1 it is invalid only when activeTime is in the future. A reached personal limit
	/// or an empty title also makes it invalid.
	/// </summary>
	private bool checkEventValid(StoreEventStaticInfoObject staticInfo, StoreEventDynamicInfoObejct dynamicInfo)
	{
		if (staticInfo.holdingTime != -1)
		{
			if (dynamicInfo.activeTime == 0L || dynamicInfo.activeTime + staticInfo.holdingTime * 60 * 1000L < DatabaseManager.now)
			{
				return false;
			}
		}
		else if (dynamicInfo.activeTime > DatabaseManager.now)
		{
			return false;
		}
		
		if (staticInfo.personalFinishLimit != -1 && dynamicInfo.personalFinishCount >= staticInfo.personalFinishLimit)
		{
			return false;
		}
		
		if (string.IsNullOrEmpty(staticInfo.title))
		{
			return false;
		}
		
		return true;
	}


///////////////
	public IEnumerator updateStoreEventWithUI(bool isBuyingSoulgems, int consumed)
	{
		// Each reward's dialog is awaited in turn before the gifts at that condition index are
		// added to the tribe.
		Pair<StoreEventStaticInfoObject, int>[] result = updateStoreEvent(isBuyingSoulgems, consumed);
		
		if (result.Length > 0)
		{
			for (int i = 0; i < result.Length; i++)
			{
				yield return StartCoroutine(WindowManager.getRuntime().storeDialogs.storePromotionRewardInfoDialog.open(result[i].first, result[i].second, true));
				foreach (ItemInfoObject item in result[i].first.gifts[result[i].second])
				{
					item.addToTribe(dbManager.tribeInfo);
				}
			}
		}
	}
	
	/// <summary>
	/// Runs each defined event through checkStoreEvent, which may change its amount, and collects
	/// one (definition, condition index) pair per reward.
	/// </summary>
	public Pair<StoreEventStaticInfoObject, int>[] updateStoreEvent(bool isBuyingSoulgems, int consumed)
	{
		List<Pair<StoreEventStaticInfoObject, int>> rewardList = new List<Pair<StoreEventStaticInfoObject, int>>();
		List<StoreEventDynamicInfoObejct> removeList = new List<StoreEventDynamicInfoObejct>();
		
		foreach (StoreEventDynamicInfoObejct storeEvent in storeEvents)
		{
			if (!storeEventData.ContainsKey(storeEvent.id))
			{
				continue;
			}
			StoreEventStaticInfoObject data = storeEventData[storeEvent.id];

			int[] rewards = checkStoreEvent(storeEvent, data, isBuyingSoulgems, consumed);
			
			if (rewards != null && rewards.Length > 0)
			{
				for (int j=0; j<rewards.Length; j++)
				{
					rewardList.Add(new Pair<StoreEventStaticInfoObject, int>(data, rewards[j]));
				}
				
				// Drops the event once personalFinishCount exceeds a limit other than -1, but
				// types 1 and 4 only after amount reaches the last condition. Removal waits until
				// after the loop because a List cannot change during foreach.
				if (data.personalFinishLimit != -1 && storeEvent.personalFinishCount > data.personalFinishLimit)
				{
					if (data.type == 1 || data.type == 4)
					{
						if (storeEvent.amount >= data.condictions[data.condictions.Length - 1])
						{
							removeList.Add(storeEvent);
						}
					}
					else
					{
						removeList.Add(storeEvent);
					}
				}
			}
		}
		
		foreach (StoreEventDynamicInfoObejct e in removeList)
		{
			storeEvents.Remove(e);
		}
		
		return rewardList.ToArray();
	}
	
	/// <summary>
	/// Returns the condition indices this purchase reaches, or none outside the start–end window.
	/// When buying soul gems, type 1 accumulates, and index 0 is given by type 2 on an exact match
	/// with the first condition and by type 3 on reaching it. Otherwise only type 4 accumulates.
	/// </summary>
	private int[] checkStoreEvent(StoreEventDynamicInfoObejct e, StoreEventStaticInfoObject data, bool isBuyingSoulgems, int consumed)
	{
		if (data.startTime > DatabaseManager.now || data.endTime < DatabaseManager.now)
		{
			return new int[]{};
		}
		
		int[] type0 = new int[1];
		type0[0] = 0;
		
		if (isBuyingSoulgems)
		{
			if (data.type == 1)
			{
				return checkCoudictions(e, data, consumed);
			}
			else if (data.type == 2)
			{
				if (consumed == data.condictions[0])
				{
					return type0;
				}
			}
			else if (data.type == 3 && consumed >= data.condictions[0])
			{
					return type0;
			}
		}
		else if (data.type ==4)
		{
			return checkCoudictions(e, data, consumed);
		}
		
		return new int[]{};
	}
	
	/// <summary>
	/// Rewards each condition first crossed by amount plus consumed, then stores the total:
	/// conditions [100, 300], amount 50 and consumed 300 reward indices 0 and 1. With
	/// personalFinishLimit -1 the thresholds repeat. The excess past the last one (50 + 300 - 300 =
	/// 50) starts a new cycle from 0 and leaves amount at 50, not 350.
	/// </summary>
	private int[] checkCoudictions(StoreEventDynamicInfoObejct e, StoreEventStaticInfoObject data, int consumed)
	{
		List<int> reward = new List<int>();
		
		int i = 0;
		while(data.condictions.Length > i && e.amount + consumed >= data.condictions[i])
		{
			if (e.amount < data.condictions[i] && e.amount + consumed >= data.condictions[i])
			{
				reward.Add(i);
			}
			
			i ++ ;
			if (data.personalFinishLimit == -1 && i == data.condictions.Length)
			{
				i = 0;
				consumed = e.amount + consumed - data.condictions[data.condictions.Length -1 ];
				e.amount = 0;
			}
		}
		
		e.amount += consumed;
		return reward.ToArray();
	}

	/// <summary>
	/// A pass still running gains days times 86400000 ms. Otherwise the end is set to the daily
	/// reset hour, days after today, in milliseconds since 1970.
	/// </summary>
	public void expandHOCpass(int days)
	{
		if (days <= 0) return;
		dbManager.tribeInfo.plus = true;
		if (dbManager.tribeInfo.hocMemberInfo.endTime > 0L && DatabaseManager.now < dbManager.tribeInfo.hocMemberInfo.endTime)
		{
			dbManager.tribeInfo.hocMemberInfo.endTime += days * 24*60*60*1000L;
		}
		else
		{
			DateTime d = DatabaseManager.today;
			DateTime newDay = d.AddDays(days);
			dbManager.tribeInfo.hocMemberInfo.endTime = (long)(new DateTime(newDay.Year, newDay.Month, newDay.Day, dbManager.dailyResetHour, 0, 0) - DatabaseManager.Jan1st1970).TotalMilliseconds;
		}

		if (!dbManager.isYoutuber())
		{
			// A name already starting with a colour tag loses as many leading characters as the
			// new opening tag has, plus the 8 of the closing tag, before being wrapped again.
			string newNameColor = "<color=#"+dbManager.plusMemberNameColor + ">";
			string endColorSign = "</color>";
			string trimedName = dbManager.userInfo.name;
			if (trimedName.StartsWith("<color="))
			{
				trimedName = dbManager.userInfo.name.Substring(newNameColor.Length, trimedName.Length - newNameColor.Length - endColorSign.Length);
			}
			dbManager.userInfo.name = newNameColor + trimedName + endColorSign;
		}
	}
}
