/*
 * Draws an on-screen debug overlay of the buff system each GUI pass and writes the same event text
 * to the Unity console. OnGUI does nothing until the PVP game manager and its dino create manager
 * exist. It then draws the latest buff-system events in a 200×240 panel at the top-left and a row
 * of 550-tall actor panels to its right. The actors, in order, are the dinosaur, the first and
 * second house if present, and every soldier. Event drawing builds a text log alongside the labels
 * through Label, and that log is printed only when the newest event changes. Per-actor fold and
 * scroll state sits in lists indexed by the actor's position in that row.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class BtBuffSystemDebuger : MonoBehaviour
{
    /// <summary>
    /// Log categories accepted by the static Log method; only ResistDiceValue is defined.
    /// </summary>
    public enum LogType
    {
        ResistDiceValue,
    }

    /// <summary>
    /// Inspector switch that lets Log calls with LogType.ResistDiceValue reach the console.
    /// </summary>
    public bool isShowResistDiceValue;

    /// <summary>
    /// Set by Start, so getRunTime returns null and Log prints nothing until this component has
    /// started.
    /// </summary>
    private static BtBuffSystemDebuger _debugger;
    /// <summary>
    /// Game-play frame captured when a new head event appears, shown as the header of the event
    /// panel.
    /// </summary>
    private int currentFrame;
    /// <summary>
    /// Head of the event list already logged; compared by reference to detect a new event so the
    /// console log fires once per change, not on every OnGUI call.
    /// </summary>
    private BtEvent latest;

    /// <summary>
    /// Fold flag per actor slot (true = collapsed), indexed by the actorIndex assigned in OnGUI and
    /// grown on demand in onDrawActorData.
    /// </summary>
    private List<bool> foldingList;
    private Vector2 eventScrollPosition;
    /// <summary>
    /// Scroll offset of each actor panel's buff list, indexed and grown like foldingList.
    /// </summary>
    private List<Vector2> actorScrollPositions;

    public static BtBuffSystemDebuger getRunTime()
    {
        return _debugger;
    }

    /// <summary>
    /// Prints message only when a debugger instance exists, the type is ResistDiceValue and
    /// isShowResistDiceValue is on; every other case is silently dropped.
    /// </summary>
    public static void Log(LogType type, string message)
    {
        if (_debugger != null && type == LogType.ResistDiceValue && _debugger.isShowResistDiceValue)
        {
            Debug.Log(message);
        }
    }

    void Start()
    {
        _debugger = this;
        foldingList = new List<bool>();
        actorScrollPositions = new List<Vector2>();
    }

    /// <summary>
    /// Unity may call OnGUI several times per frame, once for each GUI event such as layout and
    /// repaint, so all state changes here are guarded to happen once per new event.
    /// </summary>
    void OnGUI()
    {
        if (PVPGameManager.getRuntime() == null || PVPGameManager.getRuntime().pvpDinoCreateManager == null)
        {
            return;
        }

        float width = 200f;

        Rect eventRect = new Rect(0f, 0f, width, 240f);

        // A new event is detected when the list is non-empty and its first element is a different
        // object from the cached head.
        bool isUpdate = BtEventManager.getRuntime().latests.Count > 0 && latest != BtEventManager.getRuntime().latests[0];
        if (isUpdate)
        {
            // Captured before drawing so the frame header in this pass already shows the frame of
            // the new event.
            currentFrame = PVPGameManager.getRuntime().gamePlayFrame;
        }
        var log = onDrawEventData(BtEventManager.getRuntime().latests, eventRect);
        if (isUpdate)
        {
            // Caching the head after drawing makes isUpdate false on later calls until another
            // event arrives, so the log below is printed once.
            latest = BtEventManager.getRuntime().latests[0];
            Debug.Log(log);
        }

        // Actor panels are taller than the event panel and start right of it; each panel's
        // returned width (30 when folded, 200 when open) moves x for the next one.
        eventRect.height = 550f;
        eventRect.x += width;

        // Slot numbers are positional: if a house is absent, later actors take lower indices and
        // inherit the fold and scroll state stored at those indices.
        int actorIndex = 0;

        PVPActor dinosaur = PVPEnvironment.getDino();
        width = onDrawActorData(dinosaur, eventRect, actorIndex++);

        eventRect.x += width;

        PVPActor firstHouse = PVPEnvironment.getFirstHouse();
        if (firstHouse != null)
        {
            width = onDrawActorData(firstHouse, eventRect, actorIndex++);
            eventRect.x += width;
        }

        PVPActor secondHouse = PVPEnvironment.getSecondHouse();
        if (secondHouse != null)
        {
            width = onDrawActorData(secondHouse, eventRect, actorIndex++);
            eventRect.x += width;
        }

        // Soldiers are listed with the dinosaur passed as the reference actor for the AllSoldier
        // target rule.
        List<BtBuffKeeper> soldiers = BtConst.FindKeeperTargets(null, enumTarget.AllSoldier, dinosaur);
        for (int i = 0; i < soldiers.Count; i++)
        {
            width = onDrawActorData((PVPActor)soldiers[i].actor, eventRect, actorIndex++);
            eventRect.x += width;
        }
    }

    /// <summary>
    /// Draws the scrollable event panel and returns its text: a frame header, then each event's
    /// lines followed by a dashed separator. With no events it draws a placeholder label and
    /// returns an empty string.
    /// </summary>
    private string onDrawEventData(List<BtEvent> events, Rect areaSize)
    {
        string log = string.Empty;
        GUILayout.BeginArea(areaSize);
        eventScrollPosition = GUILayout.BeginScrollView(eventScrollPosition);
        GUILayout.BeginVertical("box");
        if (events.Count == 0)
        {
            GUILayout.Label("尚未發生事件");
        }
        else
        {
            log = Label(log, "第 " + currentFrame + " 格");
            for (int i = 0; i < events.Count; i++)
            {
                log += onDrawEventData(events[i]);
                log += "----------------------------------------\n";
            }
        }
        GUILayout.EndVertical();
        GUILayout.EndScrollView();
        GUILayout.EndArea();
        return log;
    }

    /// <summary>
    /// Draws one event inside its own box and returns the matching text. The fixed lines are order
    /// type, sender (a placeholder text when null), categories and, when present, the originating
    /// buff. Targets follow for every order except Create, then result fields chosen by order type,
    /// then one nested box per ability effect recorded on the event.
    /// </summary>
    private string onDrawEventData(BtEvent eventCache)
    {
        string log = string.Empty;
        GUILayout.BeginVertical("box");

        log = Label(log, "發生 " + eventCache.order.type + " 事件");

        log = Label(log, "事件發送者 " + (eventCache.sender != null ? eventCache.sender.ToString() : "未知"));

        var categories = eventCache.order.getCategories();
        string categoryText = string.Empty;
        // Each category is followed by a space, so the text keeps a trailing space.
        for (int i = 0; i < categories.Length; i++)
        {
            categoryText += categories[i] + " ";
        }
        log = Label(log, "事件類型 " + categoryText);

        if (eventCache.fromBuff != null)
        {
            log = Label(log, "來自Buff " + eventCache.fromBuff.key + " 發送目標 " + eventCache.fromBuff.data.sendEventTarget + " 持有者 " + eventCache.fromBuff.master.actor + " 來源者 " + eventCache.fromBuff.origin.actor);
        }

        // Create orders have no target lines; a null acceptTargets array also skips the target
        // line.
        if (eventCache.order.type != enumOrder.Create)
        {
            log = Label(log, "目標演算法 " + eventCache.order.orderTarget);
            if (eventCache.acceptTargets != null)
            {
                string targetText = string.Empty;
                // Targets are wrapped in brackets and separated by single spaces, e.g. "[A] [B]".
                for (int i = 0; i < eventCache.acceptTargets.Length; i++)
                {
                    targetText = targetText + "[" + eventCache.acceptTargets[i].ToString() + "]";
                    if (i < eventCache.acceptTargets.Length - 1)
                    {
                        targetText += " ";
                    }
                }
                log = Label(log, "目標 " + targetText);
            }
        }

        // Order types not listed here add no result line.
        switch (eventCache.order.type)
        {
            case enumOrder.Damage:
            case enumOrder.ForceDamage:
                log = Label(log, "攻方屬性 " + eventCache.damageAtkElement + " 受方屬性 " + eventCache.damageHitElement);
                log = Label(log, "屬性關係 " + eventCache.damageElementRelation + " 屬性倍率 " + eventCache.damageElementRateResult);
                log = Label(log, "傷害值 " + eventCache.damageResult);
                break;
            case enumOrder.Heal:
            case enumOrder.ForceHeal:
                log = Label(log, "治療值 " + eventCache.healResult);
                break;
            case enumOrder.Robbers:
                log = Label(log, "搶錢值 " + eventCache.robbersResult);
                break;
            case enumOrder.Knock:
                log = Label(log, "擊退距離 " + eventCache.knockDistanceResult + " 擊退時間 " + eventCache.knockTimeResult);
                break;
            case enumOrder.AddBuff:
                log = Label(log, "加入Buff " + eventCache.order.arg01);
                break;
            case enumOrder.RemoveBuff:
                log = Label(log, "移除Buff " + eventCache.order.arg01);
                break;
            case enumOrder.Create:
                log = Label(log, "生成物件 " + eventCache.order.arg01);
                break;
        }

        // getAbilityEffectInfo returns null when the ability did not act on this event, which
        // hides its box.
        var increaseInfo = eventCache.getAbilityEffectInfo(enumAbility.Increase);
        if (increaseInfo != null)
        {
            GUILayout.BeginVertical("box");
            log = Label(log, increaseInfo.keeper.actor + " 觸發了 " + increaseInfo.abilityType + " 能力");
            log = Label(log, "增幅描述欄位 " + increaseInfo.increaseBuffData.key);
            // The two additions are read from the increasing buff's data at the level recorded
            // when the ability triggered.
            log = Label(log, "order_ref_rate " + increaseInfo.increaseBuffData.getAddition(enumBuffLevel.order_ref_rate, increaseInfo.increaseBuffLevel));
            log = Label(log, "order_ref_const " + increaseInfo.increaseBuffData.getAddition(enumBuffLevel.order_ref_const, increaseInfo.increaseBuffLevel));
            GUILayout.EndVertical();
        }

        var resistInfo = eventCache.getAbilityEffectInfo(enumAbility.Resist);
        if (resistInfo != null)
        {
            GUILayout.BeginVertical("box");
            log = Label(log, resistInfo.keeper.actor + " 觸發了 " + resistInfo.abilityType + " 能力");
            log = Label(log, "擲骰 " + resistInfo.resistDiceValue + " 抵抗機率 " + resistInfo.resistProbability + " 結果值倍率 " + resistInfo.resistResultRate);
            GUILayout.EndVertical();
        }

        // Both share kinds go through drawShareInfo, which draws nothing for null.
        log = drawShareInfo(log, eventCache.getAbilityEffectInfo(enumAbility.ShareDamage));

        log = drawShareInfo(log, eventCache.getAbilityEffectInfo(enumAbility.ShareHeal));

        var ignoreInfo = eventCache.getAbilityEffectInfo(enumAbility.Ignore);
        if (ignoreInfo != null)
        {
            GUILayout.BeginVertical("box");
            log = Label(log, ignoreInfo.keeper.actor + " 觸發了 " + ignoreInfo.abilityType + " 能力");
            log = Label(log, "能力發動前數値 " + ignoreInfo.beforeIgnore);
            GUILayout.EndVertical();
        }

        var shieldInfo = eventCache.getAbilityEffectInfo(enumAbility.Shield);
        if (shieldInfo != null)
        {
            GUILayout.BeginVertical("box");
            log = Label(log, shieldInfo.keeper.actor + " 觸發了 " + shieldInfo.abilityType + " 能力");
            log = Label(log, "護盾吸收前 " + shieldInfo.beforeShieldAbsorb + " 護盾吸收後 " + shieldInfo.afterShieldAbsorb);
            GUILayout.EndVertical();
        }

        GUILayout.EndVertical();
        return log;
    }

    /// <summary>
    /// Draws text as a GUI label and returns message with text and a newline appended, keeping the
    /// log in step with what is on screen.
    /// </summary>
    private string Label(string message, string text)
    {
        GUILayout.Label(text);
        return message + text + "\n";
    }

    /// <summary>
    /// Draws one box per triggered share ability with a line per share entry, and returns message
    /// unchanged when shareInfo is null.
    /// </summary>
    private string drawShareInfo(string message, BtEvent.AbilityEffectInfo shareInfo)
    {
        if (shareInfo != null)
        {
            GUILayout.BeginVertical("box");
            message = Label(message, shareInfo.keeper.actor + " 觸發了 " + shareInfo.abilityType + " 能力");
            for (int i = 0; i < shareInfo.shareInfos.Length; i++)
            {
                string shareTargetText = string.Empty;
                // Secondary targets are joined with single spaces and no trailing separator.
                for (int j = 0; j < shareInfo.shareInfos[i].shartTartgets.Length; j++)
                {
                    shareTargetText += shareInfo.shareInfos[i].shartTartgets[j].ToString();
                    if (j < shareInfo.shareInfos[i].shartTartgets.Length - 1)
                    {
                        shareTargetText += " ";
                    }
                }
                // baseValue is cast to int, so fractions are truncated toward zero, e.g. 12.9
                // prints as 12.
                message = Label(message, "基準值 " + (int)shareInfo.shareInfos[i].baseValue + " 主要目標[ " + shareInfo.shareInfos[i].mainTartget + " ]承受 " + shareInfo.shareInfos[i].mainRate + " 次要目標[ " + shareTargetText + " ]承受 " + shareInfo.shareInfos[i].shareRate);
            }
            GUILayout.EndVertical();
        }
        return message;
    }

    /// <summary>
    /// Draws one actor panel and returns the width it used so OnGUI can place the next panel. It
    /// takes 30 when collapsed to a "+" button and 200 when expanded. The expanded panel shows
    /// element, HP, attack values, change-ability totals and a scrollable list of buff groups.
    /// </summary>
    private float onDrawActorData(PVPActor actor, Rect areaSize, int actorIndex)
    {
        float width = 0;

        GUILayout.BeginArea(areaSize);

        // Slots are requested with consecutive indices from 0, so adding one entry is enough to
        // make actorIndex valid.
        if (actorIndex >= foldingList.Count)
        {
            foldingList.Add(false);
        }

        if (actorIndex >= actorScrollPositions.Count)
        {
            actorScrollPositions.Add(Vector2.zero);
        }

        if (foldingList[actorIndex])
        {
            // Clicking flips the fold flag; the new layout takes effect on the next GUI pass.
            if (GUILayout.Button("+", GUILayout.Width(30)))
            {
                foldingList[actorIndex] = !foldingList[actorIndex];
            }
            width = 30;
        }
        else
        {
            GUILayout.BeginVertical("box");
            GUILayout.BeginHorizontal();
            GUILayout.Label(actor.name);
            if (GUILayout.Button("-", GUILayout.Width(30)))
            {
                foldingList[actorIndex] = !foldingList[actorIndex];
            }
            GUILayout.EndHorizontal();

            GUILayout.Label("屬性: " + actor.buffKeeper.getElement());

            // The ratio is scaled and truncated, e.g. 0.756 shows as 75%; HP and max HP are
            // truncated to whole numbers as well.
            GUILayout.Label("HP: " + (int)(actor.getHPRatio() * 100f) + "% " + (int)actor.getHP() + " / " + (int)actor.getMaxHP());
            GUILayout.Label("DPS Original: " + actor.getOriginalDPS());
            GUILayout.Label("DPS Animation: " + actor.getOriginalATK());
            GUILayout.Label("DPS Final: " + actor.getATK());

            GUILayout.Label("傷害提高: " + actor.buffKeeper.getChangeAbilityValue(enumAbility.ChangeAtkPower));
            GUILayout.Label("攻速提高: " + actor.buffKeeper.getChangeAbilityValue(enumAbility.ChangeAtkSpeed));
            GUILayout.Label("移動提高: " + actor.buffKeeper.getChangeAbilityValue(enumAbility.ChangeMoveSpeed));

            actorScrollPositions[actorIndex] = GUILayout.BeginScrollView(actorScrollPositions[actorIndex]);
            // Buffs come grouped by key; each group is shown once using its first buff, with the
            // group's length printed as the stack count.
            BtBuff[][] allBuffs = actor.buffKeeper.getAllBuffsWithKey();
            foreach (var buffs in allBuffs)
            {
                if (buffs.Length <= 0) continue;

                BtBuff head = buffs[0];

                GUILayout.BeginVertical("box");
                string durationText;
                // A data duration of -1 marks a permanent buff and is labelled as such instead of
                // a countdown.
                if (head.data.duration == -1)
                {
                    durationText = "永久";
                }
                else
                {
                    // Remaining frames become seconds truncated to one decimal, e.g. a quotient of
                    // 3.166 gives (int)31.66 = 31, then 3.1.
                    float second = (int)(head.remainFrames / PVPGameManager.gameFrame * 10f) / 10f;
                    // Float formatting prints a whole value such as 3 as "3", so ".0" is appended
                    // to keep one decimal place.
                    durationText = second + ((int)second == second ? ".0" : string.Empty) + "秒";
                }
                GUILayout.Label(head.key + " LV." + head.level + " " + durationText + " " + head.data.duplicate + " " + buffs.Length);
                var categories = head.data.getCategories();
                
                string categoryText = string.Empty;
                for (int j = 0; j < categories.Length; j++)
                {
                    categoryText = categoryText + categories[j] + " ";
                }
                GUILayout.Label("分類 " + categoryText);

                var trigger = head.getTrigger();

                // The cooldown is in frames; zero or negative means no cooldown, otherwise it is
                // shown in seconds with two decimals.
                var cooldown = trigger.getCooldownFrame();
                if (cooldown <= 0)
                {
                    GUILayout.Label("無冷卻");
                }
                else
                {
                    GUILayout.Label("冷卻剩餘 " + (cooldown / PVPGameManager.gameFrame).ToString("F2") + " 秒");
                }

                string abilityIntro = string.Empty;

                // Each ability adds a bracketed summary to one string. Base values from the data
                // are shifted by the buff's level additions, e.g. a Resist probability of 0.3 with
                // a 0.1 ability_probability addition shows 0.4. Abilities without a case add
                // nothing.
                for (int i = 0; i < head.data.abilities.Length; i++)
                {
                    var ability = head.data.abilities[i];

                    switch (ability.ability)
                    {
                        case enumAbility.Resist:
                            float resistProbability = BtConst.ToFloat(ability.probability) + head.getAddition(enumBuffLevel.ability_probability);
                            float resistArg03 = BtConst.ToFloat(ability.arg03) + head.getAddition(enumBuffLevel.ability_arg_03);
                            abilityIntro += "[";
                            abilityIntro += "抵抗" + ToOrder(ability.arg01) + "事件" + "," + BtConst.ToString(ability.arg02) + "分類" + "," + "機率" + resistProbability + "範圍" + resistArg03;
                            abilityIntro += "]";
                            break;
                        case enumAbility.Stunned:
                            abilityIntro += "[昏迷]";
                            break;
                        case enumAbility.ChangeAtkPower:
                            var changeAtkPowerArg01 = BtConst.ToFloat(ability.arg01) + head.getAddition(enumBuffLevel.ability_arg_01);
                            abilityIntro += "[改變傷害 " + changeAtkPowerArg01 + " ]";
                            break;
                        case enumAbility.ChangeAtkSpeed:
                            var changeAtkSpeedArg01 = BtConst.ToFloat(ability.arg01) + head.getAddition(enumBuffLevel.ability_arg_01);
                            abilityIntro += "[改變攻速 " + changeAtkSpeedArg01 + " ]";
                            break;
                        case enumAbility.ChangeMoveSpeed:
                            var changeMoveSpeedArg01 = BtConst.ToFloat(ability.arg01) + head.getAddition(enumBuffLevel.ability_arg_01);
                            abilityIntro += "[改變移動 " + changeMoveSpeedArg01 + " ]";
                            break;
                        case enumAbility.Enchant:
                            // Only the part of arg01 before the first '/' is converted to a target
                            // name.
                            var enchantArg01 = BtConst.ToString(ability.arg01).Split('/');
                            abilityIntro += "[附魔,對" + ToTarget(enchantArg01[0]) + "]";
                            break;
                        case enumAbility.Increase:
                            float increaseProbability = BtConst.ToFloat(ability.probability) + head.getAddition(enumBuffLevel.ability_probability);
                            abilityIntro += "[";
                            abilityIntro += "增幅" + ToOrder(ability.arg01) + "事件" + "," + BtConst.ToString(ability.arg02) + "分類" + "," + "機率" + increaseProbability;
                            abilityIntro += "]";
                            break;
                        case enumAbility.Invalid:
                            var invalidArg02 = BtConst.ToFloat(ability.arg02) + head.getAddition(enumBuffLevel.ability_arg_02);
                            abilityIntro += "[無效化" + BtConst.ToString(ability.arg01) + "效益" + invalidArg02 + "]";
                            break;
                        case enumAbility.ShareDamage:
                            abilityIntro += "[傷害共享]";
                            break;
                        case enumAbility.ShareHeal:
                            abilityIntro += "[治療共享]";
                            break;
                        case enumAbility.Shield:
                            // The remaining shield value comes from the buff's per-ability runtime
                            // data, not from the static ability definition.
                            var shieldData = head.getAbilityData(ability);
                            abilityIntro += "[";
                            abilityIntro += "護盾吸收" + ToOrder(ability.arg01) + "事件" + "," + BtConst.ToString(ability.arg02) + "分類" + "," + "剩餘護盾值" + shieldData.value01;
                            abilityIntro += "]";
                            break;
                        case enumAbility.PickUp:
                            abilityIntro += "[";
                            abilityIntro += "智慧選取，第一次選取" + BtConst.ToString(ability.arg01) + "，第二次選取" + BtConst.ToString(ability.arg02);
                            abilityIntro += "]";
                            break;
                        case enumAbility.ChangeElement:
                            abilityIntro += "[改變屬性 " + BtConst.ToString(ability.arg01) + " 權重 " + BtConst.ToFloat(ability.arg02) + "]";
                            break;
                        case enumAbility.ChangeElementRate:
                            var changeElementRateArg01 = BtConst.ToFloat(ability.arg01) + head.getAddition(enumBuffLevel.ability_arg_01);
                            abilityIntro += "[改變屬性倍率" + changeElementRateArg01 + " " + BtConst.ToString(ability.arg02) + " " + BtConst.ToString(ability.arg03) + "]";
                            break;
                    }
                }
                // Buffs whose abilities all lack a case get no summary label.
                if (!string.IsNullOrEmpty(abilityIntro))
                {
                    GUILayout.Label(abilityIntro);
                }

                GUILayout.EndVertical();
            }
            GUILayout.EndScrollView();
            GUILayout.EndVertical();
            width = 200f;
        }

        GUILayout.EndArea();
        return width;
    }

    /// <summary>
    /// Converts an ability argument to enumOrder by going through its string form, with None passed
    /// to StringToEnum as the fallback value.
    /// </summary>
    private enumOrder ToOrder(object arg)
    {
        return (enumOrder)BtConst.StringToEnum(typeof(enumOrder), enumOrder.None, BtConst.ToString(arg));
    }

    /// <summary>
    /// Same conversion as ToOrder but for enumTarget, with None as the fallback value.
    /// </summary>
    private enumTarget ToTarget(object arg)
    {
        return (enumTarget)BtConst.StringToEnum(typeof(enumTarget), enumTarget.None, BtConst.ToString(arg));
    }
}
