/*
 * Runs the battle event pipeline. Callers queue orders as BtEvent objects, then excuteEvents walks
 * a snapshot of the queue, resolves each event's targets and hands every target to excuteEvent,
 * which branches on the order type. Damage, heal and rob orders pass through element rates,
 * attacker increase buffs, target resist and share, and finally resultFinalPhase with its ignore
 * and shield checks, before the target's handler is called. Knock, add-buff and remove-buff orders
 * use the same ability checks in their own way. The check methods read buffs from BtBuffKeeper,
 * put abilities on cooldown when they fire and report through notifyOrigin, while one shared
 * instance holds the queue and the latests record.
 */
using System.Collections.Generic;
using UnityEngine;

//==========================================================
// BtEventManager Class
//==========================================================

/// <summary>
/// 負責管理整個遊戲戰鬥系統的攻擊與技能事件。<para>負責發起、計算與實行 攻擊與技能事件。</para>
/// </summary>
public class BtEventManager
{
    /// <summary>
    /// Created lazily by getRuntime and shared by every caller of it; the constructor is private,
    /// so getRuntime is the only way to obtain an instance.
    /// </summary>
    private static BtEventManager _manager;
    /// <summary>
    /// 事件Cache。<para>每次執行時就會將新事件存放於此。並於執行結束後清空。</para>
    /// </summary>
    private List<BtEvent> eventList;
    /// <summary>
    /// 最新的事件記錄。<para>每次執行完的事件記錄都會存在這。也供外面去搜集看看事件記錄。</para>
    /// </summary>
    public List<BtEvent> latests = new List<BtEvent>();
    /// <summary>
    /// Only the queue is built here; latests already gets its list from its field initializer, so
    /// both lists exist from the start.
    /// </summary>
    private BtEventManager()
    {
        eventList = new List<BtEvent>();
    }
    /// <summary>
    /// BtEvent 執行系統實體。
    /// </summary>
    public static BtEventManager getRuntime()
    {
        // The first call creates the instance and later calls return the same one, so queued
        // events and latests are common to all users.
        if (_manager == null)
        {
            _manager = new BtEventManager();
        }
        return _manager;
    }
    /// <summary>
    /// 創造一個指令，並加進事件中。
    /// </summary>
    /// <param name="sender">該指令事件的發送者。</param>
    /// <param name="content">指令內容。</param>
    public void createAndAddEvent(BtEvent.ISender sender, BuffStaticInfoObject.Order content)
    {
        // Queues the event without running it: it waits in eventList until excuteEvents is called,
        // and cleanEvent discards it before then.
        addEventCache(createEvent(sender, content));
    }
    /// <summary>
    /// 創造一個指令事件。
    /// </summary>
    /// <param name="sender">該指令事件的發送者。</param>
    /// <param name="content">指令內容。</param>
    public BtEvent createEvent(BtEvent.ISender sender, BuffStaticInfoObject.Order content)
    {
        // The order is attached as given; result fields are filled in later by excuteEvent for
        // each target.
        return new BtEvent(sender) { order = content };
    }
    /// <summary>
    /// 新增一個事件進艙位。
    /// </summary>
    /// <param name="eventCache">指定事件。</param>
    public void addEventCache(BtEvent eventCache)
    {
        // There is no duplicate check. Adding the same BtEvent twice makes it run twice in the
        // next excuteEvents and appear twice in latests, and the second run overwrites the results
        // of the first.
        eventList.Add(eventCache);
    }
    /// <summary>
    /// 清空事件清單。
    /// </summary>
    public void cleanEvent()
    {
        // Drops queued events without running them; latests is left untouched.
        eventList.Clear();
    }
    /// <summary>
    /// 執行所有事件清單，並將記錄記入latests。
    /// </summary>
    public void excuteEvents()
    {
        // With an empty queue nothing changes, so latests keeps the events from the last run that
        // had any.
        if (eventList.Count > 0)
        {
            //*refresh latests
            latests.Clear();
            //*copy eventList
            BtEvent[] duplicationEvents = eventList.ToArray();
            // Iterates the array copy, so anything added to eventList while this loop runs does
            // not change the set of events walked in this pass.
            for (int i = 0; i < duplicationEvents.Length; i++)
            {
                //*刪除死亡或無效的事件
                if (duplicationEvents[i].sender == null)
                {
                    // An event without a sender is skipped entirely: it is neither run nor added
                    // to latests.
                    continue;
                }
                //*刪除之前的事件細節記錄
                duplicationEvents[i].acceptor = null;
                // Resetting the per-run details means an event run a second time does not keep the
                // acceptor, targets or ability infos from its earlier run.
                duplicationEvents[i].acceptTargets = null;
                duplicationEvents[i].clearAbilityEffectInfos();
                //*確認每個指令的Order指令類型
                switch (duplicationEvents[i].order.type)
                {
                    // Create orders have no targets. arg01 names an enumCreation value, with None
                    // as the fallback, arg02 gives the count, and the sender builds the objects
                    // itself.
                    case enumOrder.Create:
                        {
                            BtEvent.Creation creation = new BtEvent.Creation();
                            creation.type = (enumCreation)(int)BtConst.StringToEnum(typeof(enumCreation), enumCreation.None, BtConst.ToString(duplicationEvents[i].order.arg01));
                            creation.count = BtConst.ToInt(duplicationEvents[i].order.arg02);
                            //*執行生成物件的功能
                            duplicationEvents[i].sender.createObjects(duplicationEvents[i], new BtEvent.Creation[] { creation });
                            //*Buff歸屬者記錄條件反射 執行中 on create attack
                            if (duplicationEvents[i].fromBuff != null)
                            {
                                // Create notifies the source buff's origin without any resist
                                // check, because there is no target that could resist.
                                duplicationEvents[i].fromBuff.notifyOrigin(enumCastType.Moment, enumCastTiming.Event, duplicationEvents[i]);
                            }
                            //*對全局Triggers廣播事件記錄 on Event
                            BtTrigger.BroadcastGlobal(new BtTrigger.Notification(enumTriggerTiming.Event) { eventCache = duplicationEvents[i] });
                        }
                        break;
                    default:
                        {
                            //*取得執行目標。
                            BtEvent.ISender[] targets;
                            // EnchantRoot resolves to the single actor that the source buff is
                            // enchanted on. Without a source buff or an enchant root, targets
                            // stays null and the event is only recorded.
                            if (duplicationEvents[i].order.orderTarget == enumTarget.EnchantRoot)
                            {
                                if (duplicationEvents[i].fromBuff != null && duplicationEvents[i].fromBuff.enchantRoot != null)
                                {
                                    targets = new BtEvent.ISender[] { BtConst.ActorToSender(duplicationEvents[i].fromBuff.enchantRoot.master.actor) };
                                }
                                else
                                {
                                    targets = null;
                                }
                            }
                            else {
                                // Any other target kind is resolved by BtConst.FindSenderTargets
                                // relative to the sender.
                                targets = BtConst.FindSenderTargets(duplicationEvents[i], duplicationEvents[i].order.orderTarget, duplicationEvents[i].sender).ToArray(); 
                            }
                            duplicationEvents[i].acceptTargets = targets;
                            //*防止找不到目標。
                            if (targets == null)
                            {
                                // This break leaves only the switch, so the event still reaches
                                // latests.Add after it.
                                break;
                            }
                            //*對每個目標發起事件
                            for (int j = 0; j < targets.Length; j++)
                            {
                                //*防止目標中 有目標已死亡。
                                if (targets[j] == null)
                                {
                                    // Null entries are skipped here but remain in acceptTargets.
                                    continue;
                                }
                                // acceptor is overwritten for each target, so after the loop it
                                // holds the last non-null target.
                                duplicationEvents[i].acceptor = targets[j];
                                // The same BtEvent instance serves every target. Result fields and
                                // passingValue written for one target are still present when the
                                // next target is handled.
                                excuteEvent(duplicationEvents[i], targets[j]);
                            }
                        }
                        break;
                }
                //*記入cache並放入 latests以供調查。
                latests.Add(duplicationEvents[i]);
            }
            eventList.Clear();
        }
    }
    /// <summary>
    /// Applies one event to one target according to its order type. Every branch reads and writes
    /// the shared eventCache. Where the checks apply, they run in this order: increase on the
    /// sender, then resist and ignore on the target, then share, then the ignore and shield checks
    /// per receiver. Order types without a case here do nothing.
    /// </summary>
    private void excuteEvent(BtEvent eventCache, BtEvent.ISender target) {
        switch (eventCache.order.type)
        {
            //*造成傷害事件。
            case enumOrder.Damage:
            case enumOrder.ForceDamage:
            case enumOrder.Heal:
            case enumOrder.ForceHeal:
            case enumOrder.Robbers:
                {
                    // Rate and constant start from the order and gain the source buff's level
                    // additions. For example, a refRate of 1.5 plus 0.1 from the buff gives 1.6.
                    float finalRate = eventCache.order.refRate;//*最終效果的倍率 為 為傷害倍率 / 治療倍率 / 掠奪倍率 計算的基礎。
                    if (eventCache.fromBuff != null)
                    {
                        finalRate += eventCache.fromBuff.getAddition(enumBuffLevel.order_ref_rate);
                    }
                    float finalConst = eventCache.order.refConst;//*最終效果的常數 為 傷害常數 / 治療常數 / 掠奪常數 計算的基礎。
                    if (eventCache.fromBuff != null)
                    {
                        finalConst += eventCache.fromBuff.getAddition(enumBuffLevel.order_ref_const);
                    }
                    float finalReferenceValue;//*最終基礎值 為 器 傷害值 計算的基礎。
                    // Passing reuses eventCache.passingValue, which holds whatever the previous
                    // target or an earlier step left there. This lets one result feed the next.
                    if (eventCache.order.refTarget == enumRefTarget.Passing)
                    {
                        finalReferenceValue = eventCache.passingValue;
                    }
                    else if (eventCache.order.refArg == enumRefArg.BuffLevel)
                    {
                        //*若為 Buff Level 則直接取得 buff level / BtEvent addBuffLevel 大於 buff level 時由addBuffLevel取值的預設值
                        finalReferenceValue = eventCache.fromBuff != null ? eventCache.fromBuff.level : eventCache.addBuffLevel;
                    }
                    else {
                        BtEvent.ISender receiver;
                        // Receiver reads the stat from the hit target, and any other refTarget
                        // reads it from the sender; refArg picks which stat.
                        if (eventCache.order.refTarget == enumRefTarget.Receiver)
                        {
                            receiver = target;
                        }
                        else {
                            receiver = eventCache.sender;
                        }
                        finalReferenceValue = BtConst.GetReferenceValue(receiver, eventCache.order.refArg);
                    }
                    // The Force variants skip element, increase, resist and share, and go straight
                    // to rate and constant in the else branch.
                    if (eventCache.order.type != enumOrder.ForceDamage && eventCache.order.type != enumOrder.ForceHeal)
                    {
                        //*只有Damage會在結果中計算屬性剋制關係
                        if (eventCache.order.type == enumOrder.Damage)
                        {
                            BtBuffKeeper atkKeeper = BtConst.GetSenderKeeper(eventCache.sender);
                            BtBuffKeeper hitKeeper = BtConst.GetSenderKeeper(target);
                            string atkElement;
                            // ElementOrigin in the order means the element of the source buff's
                            // origin keeper is used. This applies only when the event came from a
                            // buff that has an origin; otherwise the event's own element is used.
                            if (eventCache.fromBuff != null && eventCache.fromBuff.origin != null && eventCache.getElementFromOrder() == "ElementOrigin")
                            {
                                atkElement = eventCache.fromBuff.origin.getElement();
                            }
                            else {
                                atkElement = eventCache.getElement();
                            }
                            string hitElement = hitKeeper.getElement();
                            eventCache.damageAtkElement = atkElement;
                            eventCache.damageHitElement = hitElement;
                            eventCache.damageElementRelation = BtConst.CheckElementRelation(atkElement, hitElement);
                            float elementRate = BtConst.CalculateElementRate(atkKeeper, hitKeeper, atkElement, hitElement);
                            eventCache.damageElementRateResult = elementRate;
                            // The element rate scales only the reference value, before rate and
                            // constant are applied. For example, a reference of 200 with an
                            // element rate of 1.2 becomes 240, and the constant added later is not
                            // scaled.
                            finalReferenceValue = (float)((decimal)finalReferenceValue * (decimal)elementRate);
                        }

                        //*生成增幅能力的判斷，判斷是否會增幅事件。
                        BtEvent.AbilityEffectInfo increase = checkIncrease(eventCache.sender, target, eventCache);
                        if (increase != null)
                        {

                            // The increase buff's additions, taken at its stored level, are added
                            // to rate and constant before these are applied.
                            finalRate += increase.increaseBuffData.getAddition(enumBuffLevel.order_ref_rate, increase.increaseBuffLevel);
                            finalConst += increase.increaseBuffData.getAddition(enumBuffLevel.order_ref_const, increase.increaseBuffLevel);
                            eventCache.addAbilityEffectInfo(increase);
                        }
                        // The core formula is reference × rate + constant, so 240 with rate 1.6
                        // and constant 10 gives 394. The multiply is done in decimal. Converting a
                        // NaN, infinite or out-of-range float to decimal throws OverflowException.
                        finalReferenceValue = (float)((decimal)finalReferenceValue * (decimal)finalRate);
                        finalReferenceValue += finalConst;

                        //*生成抗性能力的判斷，判斷掠奪類型與造成傷害事件，是否會被抗性影響 對守方判定
                        BtEvent.AbilityEffectInfo resist = checkResist(target, eventCache);
                        if (resist != null)
                        {
                            // resistResultRate already holds 1 minus the capped resist sum. A sum
                            // of 0.3 leaves 0.7, turning 394 into 275.8; a sum of 1 or more gives
                            // 0.
                            finalReferenceValue = (float)((decimal)finalReferenceValue * (decimal)resist.resistResultRate);
                            eventCache.addAbilityEffectInfo(resist);
                        }

                        //*生成分擔能力的判斷，判斷掠奪類型與造成傷害事件，是否會被分擔 對所有攻方判定
                        if (eventCache.order.type == enumOrder.Damage || eventCache.order.type == enumOrder.Heal)
                        {
                            // Only Damage and Heal can be shared; Robbers skips this step and goes
                            // to its own branch.
                            BtEvent.AbilityEffectInfo share = checkShare(eventCache.order.type == enumOrder.Damage ? enumOrder.Damage : enumOrder.Heal, target, eventCache);
                            if (share != null)
                            {
                                // shareInfos arrive in descending priority. checkShare sets every
                                // mainTartget to this target, so each entry takes the current
                                // value as its base and then cuts the value by its mainRate,
                                // chaining the cuts. For example, 100 with mainRates 0.5 then 0.8
                                // gives bases of 100 and 50 and a final value of 40.
                                for (int s = 0; s < share.shareInfos.Length; s++) {
                                    share.shareInfos[s].baseValue = finalReferenceValue;
                                    if (share.shareInfos[s].mainTartget == target)
                                    {
                                        finalReferenceValue = (float)((decimal)share.shareInfos[s].baseValue * (decimal)share.shareInfos[s].mainRate);
                                    }
                                }
                                eventCache.addAbilityEffectInfo(share);
                                //*all share
                                Dictionary<BtEvent.ISender, float> shareResult = new Dictionary<BtEvent.ISender, float>();
                                // Each entry gives baseValue × shareRate to every one of its share
                                // targets, and a sender named by several entries receives the sum.
                                // Continuing the example with shareRates 0.5 and 0.2, the share
                                // targets receive 50 and 10.
                                for (int s = 0; s < share.shareInfos.Length; s++)
                                {
                                    float value = (float)((decimal)share.shareInfos[s].baseValue * (decimal)share.shareInfos[s].shareRate);
                                    for (int j = 0; j < share.shareInfos[s].shartTartgets.Length; j++)
                                    {
                                        if (shareResult.ContainsKey(share.shareInfos[s].shartTartgets[j]))
                                        {
                                            shareResult[share.shareInfos[s].shartTartgets[j]] += value;
                                        }
                                        else
                                        {
                                            shareResult.Add(share.shareInfos[s].shartTartgets[j], value);
                                        }
                                    }
                                }
                                // The shared parts are settled first, each through
                                // resultFinalPhase, so ignore and shield apply separately to every
                                // receiver.
                                foreach (BtEvent.ISender s in shareResult.Keys)
                                {
                                    resultFinalPhase(eventCache, s, shareResult[s]);
                                }
                                // The last entry has the lowest priority. Its base × mainRate
                                // equals the fully chained value (40 in the example), and that is
                                // what the main target takes.
                                BtEvent.ShareInfo mainShare = share.shareInfos[share.shareInfos.Length - 1];
                                float remainResult = (float)((decimal)mainShare.baseValue * (decimal)mainShare.mainRate);
                                if (eventCache.order.type == enumOrder.Damage)
                                {
                                    eventCache.damageResult = remainResult;
                                }
                                else if (eventCache.order.type == enumOrder.Heal)
                                {
                                    eventCache.healResult = remainResult;
                                }
                                eventCache.passingValue = remainResult;
                                resultFinalPhase(eventCache, mainShare.mainTartget, remainResult);
                            }
                            else {
                                //*沒有分擔
                                if (eventCache.order.type == enumOrder.Damage)
                                {
                                    eventCache.damageResult = finalReferenceValue;
                                }
                                else if (eventCache.order.type == enumOrder.Heal)
                                {
                                    eventCache.healResult = finalReferenceValue;
                                }
                                eventCache.passingValue = finalReferenceValue;
                                // Without share, the whole value goes to the target.
                                resultFinalPhase(eventCache, target, finalReferenceValue);
                            }
                        }
                        else if(eventCache.order.type == enumOrder.Robbers)
                        {
                            // A rob result is stored in robbersResult and is never split by share.
                            eventCache.robbersResult = finalReferenceValue;
                            eventCache.passingValue = finalReferenceValue;
                            resultFinalPhase(eventCache, target, eventCache.robbersResult);
                        }

                        //*Buff歸屬者記錄條件反射 判定抗性若無作用 執行中 on moment cast effect
                        if (eventCache.fromBuff != null)
                        {
                            // The buff's origin is notified unless resist fired with a rate of 0,
                            // which means the effect was fully resisted.
                            if (resist == null || resist.resistResultRate > 0)
                            {
                                eventCache.fromBuff.notifyOrigin(enumCastType.Moment, enumCastTiming.Event, eventCache);
                            }
                        }
                    }
                    else {
                        // Force orders use only reference × rate + constant; ignore and shield
                        // still apply inside resultFinalPhase.
                        finalReferenceValue = (float)((decimal)finalReferenceValue * (decimal)finalRate);
                        finalReferenceValue += finalConst;
                        if (eventCache.order.type == enumOrder.ForceDamage)
                        {
                            eventCache.damageResult = finalReferenceValue;
                        }
                        else if (eventCache.order.type == enumOrder.ForceHeal)
                        {
                            eventCache.healResult = finalReferenceValue;
                        }
                        eventCache.passingValue = finalReferenceValue;
                        resultFinalPhase(eventCache, target, finalReferenceValue);
                    }
                    //*對全局Triggers廣播事件記錄 on Event
                    BtTrigger.BroadcastGlobal(new BtTrigger.Notification(enumTriggerTiming.Event) { eventCache = eventCache, passingValue = eventCache.passingValue });
                    //*若最後造成傷害，則對全局與對於receiver廣播事件記錄 on Damaged/Healed
                    if (eventCache.passingValue > 0)
                    {
                        // Robbers has no case in the switch, so a positive rob keeps the OnDamaged
                        // default. passingValue here is the amount before ignore and shield in
                        // resultFinalPhase, so a hit that was fully absorbed is still broadcast.
                        enumTriggerTiming broadcastKey = enumTriggerTiming.OnDamaged;
                        switch (eventCache.order.type)
                        {
                            case enumOrder.Damage: broadcastKey = enumTriggerTiming.OnDamaged; break;
                            case enumOrder.ForceDamage: broadcastKey = enumTriggerTiming.OnForceDamaged; break;
                            case enumOrder.Heal: broadcastKey = enumTriggerTiming.OnHealed; break;
                            case enumOrder.ForceHeal: broadcastKey = enumTriggerTiming.OnForceHealed; break;
                        }
                        BtTrigger.BroadcastGlobal(new BtTrigger.Notification(broadcastKey) { eventCache = eventCache, hitSender = target, passingValue = eventCache.passingValue});
                    }
                    break;
                }
            //*擊飛事件。
            case enumOrder.Knock:
                {
                    // Knock distance and time come from arg01 and arg02, plus the source buff's
                    // additions and any increase additions.
                    float finalDistance = BtConst.ToFloat(eventCache.order.arg01);//*最終效果擊飛距離
                    if (eventCache.fromBuff != null)
                    {
                        finalDistance += eventCache.fromBuff.getAddition(enumBuffLevel.order_arg_01);
                    }
                    float finalTime = BtConst.ToFloat(eventCache.order.arg02);//*最終效果擊飛時間
                    if (eventCache.fromBuff != null)
                    {
                        finalTime += eventCache.fromBuff.getAddition(enumBuffLevel.order_arg_02);
                    }
                    //*生成增幅能力的判斷，判斷是否會增幅事件。
                    BtEvent.AbilityEffectInfo increase = checkIncrease(eventCache.sender, target, eventCache);
                    if (increase != null)
                    {
                        finalDistance += increase.increaseBuffData.getAddition(enumBuffLevel.order_arg_01, increase.increaseBuffLevel);
                        finalTime += increase.increaseBuffData.getAddition(enumBuffLevel.order_arg_02, increase.increaseBuffLevel);
                        eventCache.addAbilityEffectInfo(increase);
                    }
                    //*生成抗性能力的判斷，判斷掠奪類型與造成傷害事件，是否會被抗性影響 對守方判定
                    BtEvent.AbilityEffectInfo resist = checkResist(target, eventCache);
                    if (resist != null)
                    {
                        // For knock, resist and ignore are only recorded. Distance and time reach
                        // onKnocked unchanged, and the recorded infos on the event are the only
                        // trace of those checks.
                        eventCache.addAbilityEffectInfo(resist);
                    }
                    //*生成忽略能力的判斷，判斷事件是否會被忽略 對守方判定
                    BtEvent.AbilityEffectInfo ignore = checkIgnore(target, eventCache);
                    if (ignore != null)
                    {
                        eventCache.addAbilityEffectInfo(ignore);
                    }

                    eventCache.knockDistanceResult = finalDistance;
                    eventCache.knockTimeResult = finalTime;
                    //*執行擊飛效果
                    target.onKnocked(eventCache, finalDistance, finalTime);
                    //*Buff歸屬者記錄條件反射 判定抗性若無作用 執行中 on moment cast effect
                    if (eventCache.fromBuff != null)
                    {
                        if (resist == null || resist.resistResultRate > 0)
                        {
                            eventCache.fromBuff.notifyOrigin(enumCastType.Moment, enumCastTiming.Event, eventCache);
                        }
                    }
                    //*對全局Triggers廣播事件記錄 on Event
                    BtTrigger.BroadcastGlobal(new BtTrigger.Notification(enumTriggerTiming.Event) { eventCache = eventCache });
                    break;
                }
            //*新增Buff效果事件。
            case enumOrder.AddBuff:
                {
                    //*取得Receiver持有者。
                    BtBuffKeeper targetKeeper = BtConst.GetSenderKeeper(target);
                    // Without a keeper no buffs can be placed, so the event ends here without
                    // calling onBuffAdded or broadcasting.
                    if (targetKeeper == null)
                    {
                        break;
                    }
                    //*生成增幅能力的判斷，判斷是否會增幅事件。
                    BtEvent.AbilityEffectInfo increase = checkIncrease(eventCache.sender, target, eventCache);
                    if (increase != null)
                    {
                        eventCache.addAbilityEffectInfo(increase);
                    }

                    //*生成抗性能力的判斷，判斷掠奪類型與造成傷害事件，是否會被抗性影響 對守方判定
                    BtEvent.AbilityEffectInfo resist = checkResist(target, eventCache);
                    //*生成忽略能力的判斷，判斷事件是否會被忽略 對守方判定
                    BtEvent.AbilityEffectInfo ignore = checkIgnore(target, eventCache);
                    //*判斷抗性 可抵銷事件
                    if (resist == null || resist.resistResultRate > 0) {
                        //*判斷忽略 可取消 抗性判斷
                        if (ignore == null)
                        {
                            // This point is reached only when resist did not fully cancel the
                            // event and no ignore fired; on this path the resist info is not
                            // recorded. eventRefValue stays 0 when refTarget is None.
                            float eventRefValue = 0f;
                            //*計算基礎值
                            if (eventCache.order.refTarget != enumRefTarget.None)
                            {
                                float finalRate = eventCache.order.refRate;//*最終效果的倍率 所有倍率 計算的基礎。
                                if (eventCache.fromBuff != null)
                                {
                                    finalRate += eventCache.fromBuff.getAddition(enumBuffLevel.order_ref_rate);
                                }
                                float finalConst = eventCache.order.refConst;//*最終效果的常數 所有常數 計算的基礎。
                                if (eventCache.fromBuff != null)
                                {
                                    finalConst += eventCache.fromBuff.getAddition(enumBuffLevel.order_ref_const);
                                }
                                float finalReferenceValue;//*最終基礎值 可被參考的數值 不屬於倍率及常數的參考數值。
                                if (eventCache.order.refTarget == enumRefTarget.Passing)
                                {
                                    finalReferenceValue = eventCache.passingValue;
                                }
                                else if (eventCache.order.refArg == enumRefArg.BuffLevel)
                                {
                                    //*若為 Buff Level 則直接取得 buff level / BtEvent addBuffLevel 大於 buff level 時由addBuffLevel取值的預設值
                                    finalReferenceValue = eventCache.fromBuff != null ? eventCache.fromBuff.level : eventCache.addBuffLevel;
                                }
                                else
                                {
                                    BtEvent.ISender receiver;
                                    if (eventCache.order.refTarget == enumRefTarget.Receiver)
                                    {
                                        receiver = target;
                                    }
                                    else
                                    {
                                        receiver = eventCache.sender;
                                    }
                                    finalReferenceValue = BtConst.GetReferenceValue(receiver, eventCache.order.refArg);
                                }
                                //*計算最終結果
                                finalReferenceValue = (float)((decimal)finalReferenceValue * (decimal)finalRate);
                                finalReferenceValue += finalConst;
                                eventRefValue = finalReferenceValue;
                            }
                            //*取得Buff ID 並逐一添加。
                            string[] ids = BtConst.ToString(eventCache.order.arg01).Split(',');
                            // ids and times are matched by index, and a missing count means 1. For
                            // example, arg01 "A,B" with arg02 "2" adds A twice and B once.
                            string[] times = BtConst.ToString(eventCache.order.arg02).Split(',');
                            bool addSuccess = false;
                            for (int i=0;i< ids.Length ;i++) {
                                int time = i < times.Length ? BtConst.ToInt(times[i], 1) : 1;
                                // The add test runs once per id, before its repeats; each copy
                                // still goes through addBuff, which decides for that copy.
                                if (targetKeeper.quickTestIsBuffCanBeAdded(ids[i])) {
                                    for (int t = 0; t < time; t++)
                                    {
                                        //*宣告新Buff 盡可能繼承參數
                                        BtBuff buff = new BtBuff(ids[i], eventCache.addBuffLevel);
                                        // origin is the keeper the effect is credited to. It is
                                        // inherited from the source buff, or otherwise taken from
                                        // the sender's keeper.
                                        if (eventCache.fromBuff != null)
                                        {
                                            buff.origin = eventCache.fromBuff.origin;
                                        }
                                        else
                                        {
                                            buff.origin = BtConst.GetSenderKeeper(eventCache.sender);
                                        }
                                        if (eventCache.fromBuff != null)
                                        {
                                            // originBuff points to the first buff of a chain. That
                                            // is the source buff's own originBuff, or the source
                                            // buff itself, or the new buff when the event did not
                                            // come from a buff.
                                            if (eventCache.fromBuff.originBuff != null)
                                            {
                                                buff.originBuff = eventCache.fromBuff.originBuff;
                                            }
                                            else
                                            {
                                                buff.originBuff = eventCache.fromBuff;
                                            }
                                        }
                                        else
                                        {
                                            buff.originBuff = buff;
                                        }
                                        // When a reference is set, the value computed above is
                                        // passed into the new buff; otherwise the buff takes the
                                        // event's passingValue.
                                        if (eventCache.order.refTarget != enumRefTarget.None)
                                        {
                                            buff.passingValue = eventRefValue;
                                        }
                                        else {
                                            buff.passingValue = eventCache.passingValue;
                                        }
                                        //*建立 增幅能力加強版本
                                        if (increase != null) {
                                            // The increase buff data and its level are handed to
                                            // the new buff.
                                            buff.setIncreaseData(increase.increaseBuffData, increase.increaseBuffLevel);
                                        }
                                        //*添加到持有者身上
                                        if (targetKeeper.addBuff(buff))
                                        {
                                            // addSuccess becomes true if any copy is added, and
                                            // only then is the source buff's origin notified.
                                            addSuccess = true;
                                        }
                                    }
                                }
                            }
                            //*Buff歸屬者記錄條件反射 判定抗性若無作用 執行中 on moment cast effect
                            if (addSuccess && eventCache.fromBuff != null)
                            {
                                eventCache.fromBuff.notifyOrigin(enumCastType.Moment, enumCastTiming.Event, eventCache);
                            }
                        }
                        else {
                            // Ignore cancelled the add, so ignore is recorded, together with
                            // resist if resist fired with a rate above 0.
                            if (resist != null)
                            {
                                eventCache.addAbilityEffectInfo(resist);
                            }
                            eventCache.addAbilityEffectInfo(ignore);
                        }
                    }
                    else {
                        // Full resist (rate 0): resist is recorded, and ignore as well if it also
                        // fired. onBuffAdded and the broadcast after it still run on every path
                        // past the keeper check.
                        eventCache.addAbilityEffectInfo(resist);
                        if (ignore != null)
                        {
                            eventCache.addAbilityEffectInfo(ignore);
                        }
                    }
                    //*執行目標Buff添加效果
                    target.onBuffAdded(eventCache);
                    //*對全局Triggers廣播事件記錄 on Event
                    BtTrigger.BroadcastGlobal(new BtTrigger.Notification(enumTriggerTiming.Event) { eventCache = eventCache });
                }
                break;
            //*移除Buff效果事件。
            case enumOrder.RemoveBuff:
                {
                    //*取得Receiver持有者。
                    BtBuffKeeper targetKeeper = BtConst.GetSenderKeeper(target);
                    if (targetKeeper == null)
                    {
                        break;
                    }
                    //*生成抗性能力的判斷，判斷移除Buff是否可被抗性影響 對守方判定
                    BtEvent.AbilityEffectInfo resist = checkResist(target, eventCache);
                    //*生成忽略能力的判斷，判斷事件是否會被忽略 對守方判定
                    BtEvent.AbilityEffectInfo ignore = checkIgnore(target, eventCache);
                    //*判斷抗性 可抵銷事件
                    if (resist == null || resist.resistResultRate > 0)
                    {
                        //*判斷忽略 可取消 抗性判斷
                        if (ignore == null)
                        {
                            //*拆解執行指令 分離每行指令
                            string[] lines = BtConst.ToString(eventCache.order.arg01).Split(',');
                            // arg01 holds comma-separated "Kind:value" entries, for example
                            // "Serial:X,Category:Y". Entries without a colon are skipped, and
                            // unknown kinds fall back to None, which has no case.
                            for (int i = 0; i < lines.Length; i++) {
                                string[] lineDatas = lines[i].Split(':');
                                if (lineDatas.Length < 2) {//*辨識指令是否異常
                                    continue;
                                }
                                //*取得此行指令目標
                                enumBuffAccording type = (enumBuffAccording)(int)BtConst.StringToEnum(typeof(enumBuffAccording), enumBuffAccording.None, lineDatas[0]);
                                switch (type) {
                                    //*目標若為ID，依照Arg2的數字刪除相同ID數量。
                                    case enumBuffAccording.Serial:
                                        {
                                            // The arg02 count, which is 1 when missing, applies to
                                            // each Serial entry. So "Serial:X,Serial:Y" with a
                                            // count of 2 calls removeBuff twice for each id.
                                            int removeTime = BtConst.ToInt(eventCache.order.arg02, 1);
                                            for (int j = 0; j < removeTime; j++)
                                            {
                                                targetKeeper.removeBuff(lineDatas[1]);
                                            }
                                        }
                                       break;
                                    //*目標若為Category，清除所有該類別的BUFF。
                                    case enumBuffAccording.Category:
                                        {
                                            targetKeeper.removeBuffsByCategory(lineDatas[1]);
                                        }
                                        break;
                                    //*目標若為Ability，清除所有有該能力的BUFF。
                                    case enumBuffAccording.Ability:
                                        {
                                            enumAbility ability = (enumAbility)(int)BtConst.StringToEnum(typeof(enumAbility), enumAbility.None, lineDatas[1]);
                                            targetKeeper.removeBuffsByAbility(ability);
                                        }
                                        break;
                                }
                            }
                            //*Buff歸屬者記錄條件反射 判定抗性若無作用 執行中 on moment cast effect
                            if (eventCache.fromBuff != null)
                            {
                                // RemoveBuff notifies the origin even when nothing was removed,
                                // whereas AddBuff waits for at least one success.
                                eventCache.fromBuff.notifyOrigin(enumCastType.Moment, enumCastTiming.Event, eventCache);
                            }
                        }
                        else {
                            if (resist != null)
                            {
                                eventCache.addAbilityEffectInfo(resist);
                            }
                            eventCache.addAbilityEffectInfo(ignore);
                        }
                    }
                    else {
                        eventCache.addAbilityEffectInfo(resist);
                        if (ignore != null)
                        {
                            eventCache.addAbilityEffectInfo(ignore);
                        }
                    }
                    //*執行目標Buff移除效果
                    target.onBuffRemoved(eventCache);
                    //*對全局Triggers廣播事件記錄 on Event
                    BtTrigger.BroadcastGlobal(new BtTrigger.Notification(enumTriggerTiming.Event) { eventCache = eventCache });
                }
                break;
        }
    }
    /// <summary>
    /// 依照分擔值計算結果。
    /// </summary>
    /// <param name="eventCache">指定事件。</param>
    /// <param name="target">承受結果的目標。</param>
    /// <param name="result">結果值。</param>
    private void resultFinalPhase(BtEvent eventCache, BtEvent.ISender target, float result)
    {
        //*生成忽略能力的判斷，判斷事件是否會被忽略 對守方判定    原忽略能力 在 本次效果結束後 自動結束
        BtEvent.AbilityEffectInfo ignore = checkIgnore(target, eventCache);
        // Ignore sets the value to 0 for this receiver and keeps the original in beforeIgnore. It
        // is checked per receiver, so under share each share target and the main target are
        // checked separately.
        if (ignore != null)
        {
            ignore.beforeIgnore = result;
            result = 0;
            eventCache.addAbilityEffectInfo(ignore);
        }
        //*生成護盾結算的判斷，判斷事件是否會被護盾抵銷 對守方判定
        BtEvent.AbilityEffectInfo shield = eventCache.getAbilityEffectInfo(enumAbility.Shield);
        if (shield != null)
        {
            // resultFinalPhase can run several times for one event under share. A Shield info left
            // by an earlier receiver is removed first, so only the latest receiver's shield info
            // stays on the event.
            eventCache.removeAbilityEffectInfo(shield);
        }
        // Shield is checked even after ignore has set the value to 0. A zero value absorbs
        // nothing, but checkShield still runs its removal pass over the target's shield buffs.
        shield = checkShield(target, eventCache, result);
        if (shield != null)
        {
            result = shield.afterShieldAbsorb;
            eventCache.addAbilityEffectInfo(shield);
        }
        // Only Damage, Heal, Robbers and their Force forms reach this method, and each calls the
        // matching handler on the receiver.
        switch (eventCache.order.type)
        {
            //*執行扣血
            case enumOrder.Damage:
            case enumOrder.ForceDamage:
                target.onDamaged(eventCache, result);
                break;
            //*執行治療
            case enumOrder.Heal:
            case enumOrder.ForceHeal:
                target.onHealed(eventCache, result);
                break;
            //*執行掠奪
            case enumOrder.Robbers:
                target.onRobbered(eventCache, result);
                break;
        }
    }
    /// <summary>
    /// 計算最後結果前，確認結果是否會在最後因為抗性被抵消。
    /// </summary>
    private BtEvent.AbilityEffectInfo checkResist(BtEvent.ISender target, BtEvent eventCache)
    {
        // Pools all matching resist abilities of the target into one roll. Their probabilities and
        // rates are summed, and a single dice result decides for all of them.
        BtEvent.AbilityEffectInfo resist = new BtEvent.AbilityEffectInfo();
        resist.abilityType = enumAbility.Resist;
        BtBuffKeeper atkKeeper = BtConst.GetSenderKeeper(target);
        resist.keeper = atkKeeper;
        //*總和 所有Resist 能力的 Buff 的總抗性機率 抗性機率會增幅。
        List<object[]> finalData = new List<object[]>();
        BtBuff[] resistBuffs = atkKeeper.getBuffsByAbility(resist.abilityType);
        for (int r = 0; r < resistBuffs.Length; r++)
        {
            //*取得當前buff 的所有能力效果。
            BuffStaticInfoObject.Ability[] resistAbilities = resistBuffs[r].getAbilities(enumAbility.Resist);
            for (int a = 0; a < resistAbilities.Length; a++)
            {
                // Abilities on cooldown are skipped. Matching abilities are put on cooldown only
                // if the pooled roll succeeds.
                if (resistBuffs[r].isAbilityCooldown(resistAbilities[a])) { continue; }
                enumOrder target_order = (enumOrder)(int)BtConst.StringToEnum(typeof(enumOrder), enumOrder.None, BtConst.ToString(resistAbilities[a].arg01));
                bool adaptCategory = false;
                string[] categories = BtConst.ToString(resistAbilities[a].arg02).Split(',');
                for (int c = 0; c < categories.Length; c++)
                {
                    // A category list matches when any entry is empty, is "None", or is a category
                    // the event has.
                    if (string.IsNullOrEmpty(categories[c]) || categories[c] == "None" || eventCache.hasAdaptCategory(categories[c]))
                    {
                        adaptCategory = true;
                        break;
                    }
                }
                if (eventCache.order.type == target_order && adaptCategory)
                {
                    resist.resistProbability += resistAbilities[a].probability;
                    resist.resistProbability += resistBuffs[r].getAddition(enumBuffLevel.ability_probability);
                    resist.resistResultRate += BtConst.ToFloat(resistAbilities[a].arg03);
                    resist.resistResultRate += resistBuffs[r].getAddition(enumBuffLevel.ability_arg_03);
                    finalData.Add(new object[] { resistBuffs[r], resistAbilities[a] });
                }
            }
        }
        resist.resistDiceValue = BtConst.Random(0, 100);
        // For example, probabilities of 0.2 and 0.3 sum to 0.5, so a dice value up to 50 succeeds.
        // On failure null is returned and the summed values are discarded.
        if (resist.resistDiceValue <= (resist.resistProbability * 100))
        {
            List<BtBuff> buffs = new List<BtBuff>();
            List<BuffStaticInfoObject.Ability> abilities = new List<BuffStaticInfoObject.Ability>();
            for (int i = 0; i < finalData.Count; i++) {
                BtBuff buff = (BtBuff)finalData[i][0];
                BuffStaticInfoObject.Ability ability = (BuffStaticInfoObject.Ability)finalData[i][1];
                buff.addAbilityCooldown(ability);
                if (!buffs.Contains(buff))
                {
                    buffs.Add(buff);
                }
                abilities.Add(ability);
            }
            resist.buffs = buffs.ToArray();
            resist.abilities = abilities.ToArray();
            // The stored rate becomes the part that gets through. arg03 values of 0.4 and 0.8 sum
            // to 1.2, are capped at 1 and leave 0, which is full resist; a sum of 0.3 leaves 0.7.
            resist.resistResultRate = 1 - Mathf.Min(resist.resistResultRate, 1);
            // Buffs are notified only when resist changes something, that is, when the remaining
            // rate is below 1.
            if (resist.resistResultRate < 1) {
                for (int b = 0; b < resist.buffs.Length;b++) {
                    resist.buffs[b].notifyOrigin(enumCastType.Moment, enumCastTiming.Ability, eventCache);
                }
            }
            return resist;
        }
        else {
            BtBuffSystemDebuger.Log(BtBuffSystemDebuger.LogType.ResistDiceValue, "Resist Ability failed, dice = " + resist.resistDiceValue + " probability = " + resist.resistProbability);
        }
        return null;
    }
    private BtEvent.AbilityEffectInfo checkIgnore(BtEvent.ISender target, BtEvent eventCache)
    {
        // Unlike resist, ignore has no probability. The first matching ability not on cooldown
        // fires alone, goes on cooldown and is returned, so any later matches stay unused.
        BtEvent.AbilityEffectInfo ignore = new BtEvent.AbilityEffectInfo();
        ignore.abilityType = enumAbility.Ignore;
        BtBuffKeeper atkKeeper = BtConst.GetSenderKeeper(target);
        ignore.keeper = atkKeeper;
        BtBuff[] ignoreBuffs = atkKeeper.getBuffsByAbility(ignore.abilityType);
        for (int r = 0; r < ignoreBuffs.Length; r++)
        {
            //*取得當前buff 的所有能力效果。
            BuffStaticInfoObject.Ability[] ignoreAbilities = ignoreBuffs[r].getAbilities(enumAbility.Ignore);
            for (int a = 0; a < ignoreAbilities.Length; a++)
            {
                if (ignoreBuffs[r].isAbilityCooldown(ignoreAbilities[a])) { continue; }
                enumOrder target_order = (enumOrder)(int)BtConst.StringToEnum(typeof(enumOrder), enumOrder.None, BtConst.ToString(ignoreAbilities[a].arg01));
                bool adaptCategory = false;
                string[] categories = BtConst.ToString(ignoreAbilities[a].arg02).Split(',');
                for (int c = 0; c < categories.Length; c++)
                {
                    if (string.IsNullOrEmpty(categories[c]) || categories[c] == "None" || eventCache.hasAdaptCategory(categories[c]))
                    {
                        adaptCategory = true;
                        break;
                    }
                }
                if (eventCache.order.type == target_order && adaptCategory)
                {
                    ignoreBuffs[r].addAbilityCooldown(ignoreAbilities[a]);
                    ignore.buffs = new BtBuff[] { ignoreBuffs[r] };
                    ignore.abilities = new BuffStaticInfoObject.Ability[] { ignoreAbilities[a] };
                    for (int b = 0; b < ignore.buffs.Length; b++)
                    {
                        ignore.buffs[b].notifyOrigin(enumCastType.Moment, enumCastTiming.Ability, eventCache);
                    }
                    return ignore;
                }
            }
        }
        return null;
    }
    private BtEvent.AbilityEffectInfo checkIncrease(BtEvent.ISender atk, BtEvent.ISender hit, BtEvent eventCache)
    {
        // Increase is read from the attacker's keeper, and each matching ability rolls on its own.
        BtEvent.AbilityEffectInfo increase = new BtEvent.AbilityEffectInfo();
        increase.abilityType = enumAbility.Increase;
        List<BtBuff> finalBuffs = new List<BtBuff>();
        List<BuffStaticInfoObject.Ability> finalAbilities = new List<BuffStaticInfoObject.Ability>();
        BtBuffKeeper atkKeeper = BtConst.GetSenderKeeper(atk);
        increase.keeper = atkKeeper;

        BtBuff[] increaseBuffs = atkKeeper.getBuffsByAbility(increase.abilityType);
        for (int r = 0; r < increaseBuffs.Length; r++)
        {
            //*取得當前buff 的所有攻擊能力效果。
            BuffStaticInfoObject.Ability[] increaseAbilities = increaseBuffs[r].getAbilities(enumAbility.Increase);
            for (int a = 0; a < increaseAbilities.Length; a++)
            {
                if (increaseBuffs[r].isAbilityCooldown(increaseAbilities[a])) { continue; }
                // arg01 is compared as text with the order type's enum name, whereas resist,
                // ignore and shield parse it into enumOrder.
                if (BtConst.ToString(increaseAbilities[a].arg01) == eventCache.order.type.ToString())
                {
                    bool adaptCategory = false;
                    string[] categories = BtConst.ToString(increaseAbilities[a].arg02).Split(',');
                    for (int c = 0; c < categories.Length; c++)
                    {
                        if (string.IsNullOrEmpty(categories[c]) || categories[c] == "None" || eventCache.hasAdaptCategory(categories[c]))
                        {
                            adaptCategory = true;
                            break;
                        }
                    }
                    bool adaptTarget = false;
                    // arg04 filters the hit target. None, which is also the fallback, accepts any
                    // target. EnchantRoot accepts when the buff has no enchant root or when the
                    // hit target is that root's actor. Other kinds accept when FindSenderTargets
                    // from the attacker includes the hit target.
                    enumTarget target = (enumTarget)(int)BtConst.StringToEnum(typeof(enumTarget), enumTarget.None, BtConst.ToString(increaseAbilities[a].arg04));
                    if (target == enumTarget.None)
                    {
                        adaptTarget = true;
                    }
                    else if (target == enumTarget.EnchantRoot)
                    {
                        if (increaseBuffs[r].enchantRoot == null || BtConst.ActorToSender(increaseBuffs[r].enchantRoot.master.actor) == hit)
                        {
                            adaptTarget = true;
                        }
                    }
                    else {
                        List<BtEvent.ISender> targets = BtConst.FindSenderTargets(eventCache, target, atk);
                        for (int t = 0; t < targets.Count; t++) {
                            if (hit == targets[t]) {
                                adaptTarget = true;
                                break;
                            }
                        }
                    }
                    if (adaptCategory && adaptTarget)
                    {
                        float probability = increaseAbilities[a].probability;
                        probability += increaseBuffs[r].getAddition(enumBuffLevel.ability_probability);
                        // A probability of 1 or more always passes without a roll. Otherwise, for
                        // example, 0.25 passes on a dice value up to 25.
                        if (probability >= 1 || BtConst.Random(0, 100) <= probability * 100)
                        {
                            // Each passing ability overwrites increaseBuffData and
                            // increaseBuffLevel, so when several pass, only the last one's data
                            // reaches the callers. All of them still go on cooldown and are
                            // listed.
                            increase.increaseBuffData = DatabaseManager.getRuntime().buffDataTable[BtConst.ToString(increaseAbilities[a].arg03)];
                            increase.increaseBuffLevel = increaseBuffs[r].level;
                            increaseBuffs[r].addAbilityCooldown(increaseAbilities[a]);
                            if (!finalBuffs.Contains(increaseBuffs[r]))
                            {
                                finalBuffs.Add(increaseBuffs[r]);
                            }
                            finalAbilities.Add(increaseAbilities[a]);
                        }
                    }
                }
            }
        }
        // Returns null when nothing passed; callers read null as no increase.
        if (finalBuffs.Count > 0)
        {
            increase.buffs = finalBuffs.ToArray();
            increase.abilities = finalAbilities.ToArray();
            for (int b = 0; b < increase.buffs.Length; b++)
            {
                increase.buffs[b].notifyOrigin(enumCastType.Moment, enumCastTiming.Ability, eventCache);
            }
            return increase;
        }
        return null;
    }
    private BtEvent.AbilityEffectInfo checkShare(enumOrder type, BtEvent.ISender target, BtEvent eventCache)
    {
        // Builds one ShareInfo for each passing share ability on the target and orders them by
        // priority, for the chaining done in excuteEvent.
        BtEvent.AbilityEffectInfo share = new BtEvent.AbilityEffectInfo();
        share.abilityType = type == enumOrder.Damage ? enumAbility.ShareDamage : enumAbility.ShareHeal;
        List<BtBuff> finalBuffs = new List<BtBuff>();
        List<BuffStaticInfoObject.Ability> finalAbilities = new List<BuffStaticInfoObject.Ability>();
        BtBuffKeeper targetKeeper = BtConst.GetSenderKeeper(target);
        share.keeper = targetKeeper;
        BtBuff[] shareBuffs = targetKeeper.getBuffsByAbility(share.abilityType);
        List<object[]> finalData = new List<object[]>();
        for (int r = 0; r < shareBuffs.Length; r++)
        {
            //*取得當前buff 的所有分擔能力效果。
            BuffStaticInfoObject.Ability[] shareAbilities = shareBuffs[r].getAbilities(share.abilityType);
            for (int a = 0; a < shareAbilities.Length; a++)
            {
                if (shareBuffs[r].isAbilityCooldown(shareAbilities[a])) { continue; }
                float probability = shareAbilities[a].probability;
                probability += shareBuffs[r].getAddition(enumBuffLevel.ability_probability);
                // This roll uses a strict comparison, so 0.25 passes on a dice value below 25.
                if (probability >= 1 || BtConst.Random(0, 100) < (probability * 100))
                {
                    // arg01 has the form "categories/targetKind", for example
                    // "catA,catB/EnchantRoot". Without a slash the ability is skipped after its
                    // roll but before any cooldown is set.
                    string[] adapts_target = BtConst.ToString(shareAbilities[a].arg01).Split('/');
                    if (adapts_target.Length < 2) { continue; }
                    bool adaptCategory = false;
                    string[] categories = adapts_target[0].Split(',');
                    for (int c = 0; c < categories.Length; c++)
                    {
                        if (string.IsNullOrEmpty(categories[c]) || categories[c] == "None" || eventCache.hasAdaptCategory(categories[c]))
                        {
                            adaptCategory = true;
                            break;
                        }
                    }
                    if (!adaptCategory) { continue; }
                    enumTarget targetType = (enumTarget)(int)BtConst.StringToEnum(typeof(enumTarget), enumTarget.None, adapts_target[1]);
                    BtEvent.ShareInfo shareInfo = new BtEvent.ShareInfo();

                    //*analyze main target value
                    shareInfo.mainTartget = target;
                    // arg02 is the part the main target keeps, and arg03 is the part each share
                    // target receives; both gain the buff's level additions.
                    shareInfo.mainRate = BtConst.ToFloat(shareAbilities[a].arg02);
                    shareInfo.mainRate += shareBuffs[r].getAddition(enumBuffLevel.ability_arg_02);

                    // Any target kind other than None leads to the share targets being resolved;
                    // EnchantRoot only when the buff has an enchant root.
                    if ((targetType != enumTarget.None && targetType != enumTarget.EnchantRoot) || (targetType == enumTarget.EnchantRoot && shareBuffs[r].enchantRoot != null))
                    {
                        //*analyze share target value
                        if (targetType == enumTarget.EnchantRoot)
                        {
                            shareInfo.shartTartgets = new BtEvent.ISender[] { BtConst.ActorToSender(shareBuffs[r].enchantRoot.master.actor) };
                        }
                        else {
                            shareInfo.shartTartgets = BtConst.FindSenderTargets(eventCache, targetType, target).ToArray();
                        }
                        shareInfo.shareRate = BtConst.ToFloat(shareAbilities[a].arg03);
                        shareInfo.shareRate += shareBuffs[r].getAddition(enumBuffLevel.ability_arg_03);
                    }
                    // With no share targets nothing is passed on, so mainRate is raised to at
                    // least 1 and the main target does not lose the unshared part. A rate above 1
                    // is kept as it is.
                    if (shareInfo.shartTartgets == null || shareInfo.shartTartgets.Length <= 0) {
                        if (shareInfo.mainRate < 1) {
                            shareInfo.mainRate = 1;
                        }
                    }
                    //*add cooldown
                    shareBuffs[r].addAbilityCooldown(shareAbilities[a]);
                    //*add to other info
                    if (!finalBuffs.Contains(shareBuffs[r]))
                    {
                        finalBuffs.Add(shareBuffs[r]);
                    }
                    finalAbilities.Add(shareAbilities[a]);
                    // arg04 plus its level addition is the priority used to sort this entry.
                    float priority = BtConst.ToFloat(shareAbilities[a].arg04);
                    priority += shareBuffs[r].getAddition(enumBuffLevel.ability_arg_04);
                    addAndSort(finalData, new object[] { priority, shareInfo });
                }
            }
        }
        // Returns null when no ability produced an entry.
        if (finalData.Count <= 0) { return null; }
        share.shareInfos = new BtEvent.ShareInfo[finalData.Count];
        for (int s = 0; s < share.shareInfos.Length; s++) {
            share.shareInfos[s] = (BtEvent.ShareInfo)finalData[s][1];
        }
        share.buffs = finalBuffs.ToArray();
        share.abilities = finalAbilities.ToArray();
        for (int b = 0; b < share.buffs.Length; b++)
        {
            share.buffs[b].notifyOrigin(enumCastType.Moment, enumCastTiming.Ability, eventCache);
        }
        return share;
    }
    /// <summary>
    /// Keeps the list in descending priority. The new item goes before the first item whose
    /// priority is lower or equal, so among equal priorities the newest comes first. For example,
    /// [5,3,1] plus 3 gives [5,new 3,3,1], and plus 0 the item is appended.
    /// </summary>
    private void addAndSort(List<object[]> list, object[] obj) {
        if (list.Count > 0) {
            float priority = (float)obj[0];
            for (int i=0;i<list.Count;i++) {
                float finalpriority = (float)(list[i][0]); 
                if (priority >= finalpriority) {
                    list.Insert(i, obj);
                    return;
                }
            }
        }
        list.Add(obj);
    }
    /// <summary>
    /// 計算最後結果前，確認結果是否會在最後因為護盾被抵銷。
    /// </summary>
    private BtEvent.AbilityEffectInfo checkShield(BtEvent.ISender target, BtEvent eventCache, float value)
    {
        // Walks the target's shield abilities that match the order type and category, and drains
        // the value from each in turn. No probability or cooldown is involved.
        BtEvent.AbilityEffectInfo shield = new BtEvent.AbilityEffectInfo();
        shield.abilityType = enumAbility.Shield;
        List<BtBuff> finalBuffs = new List<BtBuff>();
        List<BuffStaticInfoObject.Ability> finalAbilities = new List<BuffStaticInfoObject.Ability>();
        BtBuffKeeper atkKeeper = BtConst.GetSenderKeeper(target);
        shield.keeper = atkKeeper;
        shield.beforeShieldAbsorb = value;
        BtBuff[] shieldBuffs = atkKeeper.getBuffsByAbility(shield.abilityType);
        for (int r = 0; r < shieldBuffs.Length; r++)
        {
            BuffStaticInfoObject.Ability[] shieldAbilities = shieldBuffs[r].getAbilities(enumAbility.Shield);
            for (int a = 0; a < shieldAbilities.Length; a++)
            {
                enumOrder target_order = (enumOrder)(int)BtConst.StringToEnum(typeof(enumOrder), enumOrder.None, BtConst.ToString(shieldAbilities[a].arg01));
                bool adaptCategory = false;
                string[] categories = BtConst.ToString(shieldAbilities[a].arg02).Split(',');
                for (int c = 0; c < categories.Length; c++)
                {
                    if (string.IsNullOrEmpty(categories[c]) || categories[c] == "None" || eventCache.hasAdaptCategory(categories[c]))
                    {
                        adaptCategory = true;
                        break;
                    }
                }
                if (eventCache.order.type == target_order && adaptCategory)
                {
                    BtBuff.Ability buffAbility = shieldBuffs[r].getAbilityData(shieldAbilities[a]);
                    //* 依照 data 與 伴隨value 計算 抵消值。
                    if (buffAbility.value01 > value)
                    {
                        // For example, a shield of 50 against 30 keeps 20 and the value drops to
                        // 0. Against 80 the shield goes to 0 and 30 remains for the next shield.
                        buffAbility.value01 -= value;
                        value = 0;
                    }
                    else
                    {
                        value -= buffAbility.value01;
                        buffAbility.value01 = 0;
                    }
                    if (!finalBuffs.Contains(shieldBuffs[r]))
                    {
                        finalBuffs.Add(shieldBuffs[r]);
                    }
                    finalAbilities.Add(shieldAbilities[a]);
                }
            }
            // After each buff's abilities are processed, the buff is removed from the keeper if
            // none of its shield abilities has value01 above 0. This happens for every shield
            // buff, whether or not it matched this event.
            bool activeRemove = true;
            for (int r2 = 0; r2 < shieldAbilities.Length; r2++)
            {
                if (shieldBuffs[r].getAbilityData(shieldAbilities[r2]).value01 > 0)
                {
                    activeRemove = false;
                    break;
                }
            }
            if (activeRemove)
            {
                atkKeeper.removeBuff(shieldBuffs[r]);
            }
        }
        if (finalBuffs.Count > 0)
        {
            // afterShieldAbsorb holds the amount that gets through. A null result means no shield
            // matched and the value is unchanged.
            shield.afterShieldAbsorb = value;
            shield.buffs = finalBuffs.ToArray();
            shield.abilities = finalAbilities.ToArray();
            return shield;
        }
        return null;
    }
}
