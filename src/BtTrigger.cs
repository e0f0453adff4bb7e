/*
 * Evaluates table-driven buff trigger conditions and tells an ICondition owner when a group of
 * them fires. Each BtTrigger keeps Trigger entries per group name. Pending notifications come from
 * notify, either called directly or through the static BroadcastGlobal registry, or from
 * Trigger.update for the Period, Property and HasBuff timings. On each updateTrigger call, every
 * entry is updated, the shared cooldown counts down, groups are folded through checkTriggers, the
 * first passing group is reported via onTriggered, and then every pending list is cleared. reset
 * also registers the instance for broadcasts.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BtTrigger {
	
	/// <summary>
	/// Payload handed to triggers. Which fields are filled depends on the timing. For Period,
	/// Property and HasBuff, each Trigger reuses its own instance and refreshes passingValue on
	/// every update.
	/// </summary>
	[System.Serializable]
	public class Notification {
		public enumTriggerTiming timing;
		public BtBuff buff;
		public BtBuffKeeper buffKeeper;
		public BtBuffKeeper.IActor actor;
		public BtEvent eventCache;
		public float passingValue;
		public BtEvent.ISender hitSender;

		public Notification() {
		}

		public Notification(enumTriggerTiming timing) {
			this.timing = timing;
		}

		/// <summary>
		/// Debug text; the actor field is labelled as the dying or dead actor.
		/// </summary>
		public override string ToString() {
			string log = "Timing = " + timing + " id = " + GetHashCode();
			if (buff != null) {
				log += " Buff = " + buff.key;
			}
			if (buffKeeper != null) {
				log += " BuffKeeper = " + buffKeeper.actor;
			}
			if (actor != null) {
				log += " Dying or Death = " + actor;
			}
			return log;
		}
	}

	/// <summary>
	/// Owner queried during evaluation. getTriggerAddition returns an offset that is added to a
	/// table argument selected by enumBuffLevel, and onTriggered receives the fired group with its
	/// notification and passing value.
	/// </summary>
	public interface ICondition {
		float getPassingValue();
		bool isDestroyed();
		BtBuffKeeper.IActor getDependActor();
		BtBuff getEnchantRoot();
		float getTriggerAddition (enumBuffLevel levelTarget);
		void onTriggered(string group, Notification passingNotification, float passingValue);
	}
	
	/// <summary>
	/// One row of trigger table data plus its per-frame evaluation state.
	/// </summary>
	private class Trigger {
		public BuffStaticInfoObject.Trigger data;
		public int timeFrameCount = 0;
		public float passingValue;
		public Notification triggeredNotification;
		public Notification periodNotification;
		public Notification propertyNotification;
		public Notification hasBuffNotification;
		/// <summary>
		/// Set by notify when a Death notification arrives; isTriggered then only checks whether
		/// the dead actor is in this array.
		/// </summary>
		public BtEvent.ISender[] notifyFoundTargets; // Death

		/// <summary>
		/// Notifications pending for the current update; updateTrigger empties it after every
		/// evaluation pass.
		/// </summary>
		public List<Notification> notificationList;
		
		public Trigger() {
			notificationList = new List<Notification>();
		}
		
		public void reset() {
			timeFrameCount = 0;
			notificationList.Clear();
		}
		
		/// <summary>
		/// Queues the notifications that are not pushed from outside. Period adds deltaFrame and
		/// fires once the count reaches (arg01 seconds + addition) × gameFrame, truncated to int.
		/// For example, 2 s + 0.5 at 30 frames gives 75; after 80 frames the count drops to 5 and
		/// one notification is queued. Only one is queued per call even if several periods have
		/// passed, and a period of zero or less queues on every call.
		/// </summary>
		public void update(int deltaFrame, ICondition condition) {
			switch (data.timing) {
			case enumTriggerTiming.Period:
				timeFrameCount += deltaFrame;
				float time = BtConst.ToFloat(data.arg01, 0);
				time += condition.getTriggerAddition(enumBuffLevel.trigger_arg_01);
				int period = (int)((decimal)time * (decimal)PVPGameManager.gameFrame);

				if (timeFrameCount >= period) {
					timeFrameCount = timeFrameCount - period;
					if (periodNotification == null) {
						periodNotification = new Notification(enumTriggerTiming.Period);
					}
					periodNotification.passingValue = condition.getPassingValue();
					notificationList.Add(periodNotification);
				}
				break;
			// Property and HasBuff queue a notification on every call, so their checks run every
			// update.
			case enumTriggerTiming.Property:
				if (propertyNotification == null) {
					propertyNotification = new Notification(enumTriggerTiming.Property);
				}
				propertyNotification.passingValue = condition.getPassingValue();
				notificationList.Add(propertyNotification);
				break;
			case enumTriggerTiming.HasBuff:
				if (hasBuffNotification == null) {
					hasBuffNotification = new Notification(enumTriggerTiming.HasBuff);
				}
				hasBuffNotification.passingValue = condition.getPassingValue();
				notificationList.Add(hasBuffNotification);
				break;
			}
		}
		
		/// <summary>
		/// Checks each pending notification in order against the table arguments for its timing. It
		/// stops at the first one that passes, stores it in triggeredNotification and returns true;
		/// if none pass, it returns false.
		/// </summary>
		public bool isTriggered(ICondition condition) {
			bool triggered = false;
			foreach (Notification noti in notificationList) {
				switch (noti.timing) {
				case enumTriggerTiming.BuffAdded:
				case enumTriggerTiming.BuffRemoved:
					{
						// arg02 names whose keeper must have sent the buff change: None accepts
						// any, EnchantRoot requires the enchant root's master keeper, and any
						// other target type must list noti.buffKeeper.
						bool buffSenderPass = false;
						enumTarget senderTarget = (enumTarget)BtConst.StringToEnum(typeof(enumTarget), enumTarget.None,
																				   BtConst.ToString(data.arg02));
						if (senderTarget == enumTarget.None) {
							buffSenderPass = true;
						} else if (senderTarget == enumTarget.EnchantRoot) {
							if (condition.getEnchantRoot() != null && condition.getEnchantRoot().master == noti.buffKeeper) {
								buffSenderPass = true;
							}
						} else {
							List<BtBuffKeeper> senderTargets = BtConst.FindKeeperTargets(noti.eventCache, senderTarget, condition.getDependActor());
							if (senderTargets != null) {
								for (int i = 0; i < senderTargets.Count; i++) {
									if (senderTargets[i] == noti.buffKeeper) {
										buffSenderPass = true;
										break;
									}
								}
							}
						}
						
						bool buffPass = false;
						// arg01 is "According:Value". None needs no value, but Serial, Category
						// and Ability read the part after the colon, so for them arg01 must
						// contain one. Serial compares the buff key; Category never matches the
						// literal None.
						string[] buffArgument = BtConst.ToString(data.arg01).Split(':');
						enumBuffAccording buffAccording = (enumBuffAccording)BtConst.StringToEnum(typeof(enumBuffAccording), enumBuffAccording.None, buffArgument[0]);
						switch (buffAccording) {
						case enumBuffAccording.None:
							buffPass = true;
							break;
						case enumBuffAccording.Serial:
							if (buffArgument[1] == noti.buff.key) {
								buffPass = true;
							}
							break;
						case enumBuffAccording.Category:
							if (buffArgument[1] != enumBuffCategory.None.ToString() && noti.buff.hasAdaptCategory(buffArgument[1])) {
								buffPass = true;
							}
							break;
						case enumBuffAccording.Ability:
							for (int i = 0; i < noti.buff.data.abilities.Length; i++) {
								if (buffArgument[1] == noti.buff.data.abilities[i].ability.ToString()) {
									buffPass = true;
									break;
								}
							}
							break;
						}
						triggered = buffSenderPass && buffPass;
						break;
					}
				case enumTriggerTiming.Dying:
					{
						// arg01 selects whose death counts, compared by actor; None accepts any
						// dying actor.
						enumTarget targetTypeDying = (enumTarget)BtConst.StringToEnum(typeof(enumTarget), enumTarget.None,
														                           BtConst.ToString(data.arg01));
						bool hitPass = false;
						if (targetTypeDying == enumTarget.None) {
							hitPass = true;
						} else if (targetTypeDying == enumTarget.EnchantRoot) {
							if (condition.getEnchantRoot() != null && condition.getEnchantRoot().master.actor == noti.actor) {
								hitPass = true;
							}
						} else {
							List<BtBuffKeeper> dyingTargets = BtConst.FindKeeperTargets(noti.eventCache, targetTypeDying, condition.getDependActor());
							if (dyingTargets != null) {
								for (int i = 0; i < dyingTargets.Count; i++) {
									if (dyingTargets[i].actor == noti.actor) {
										hitPass = true;
										break;
									}
								}
							}
						}

						bool categoryPass = false;
						// A non-empty arg02 other than None must appear among the categories of
						// the event's order; with no eventCache the list is empty, so nothing
						// matches.
						string dyingCategory = BtConst.ToString(data.arg02);
						if (dyingCategory == enumBuffCategory.None.ToString() || string.IsNullOrEmpty(dyingCategory)) {
							categoryPass = true;
						} else {
							string[] categories = noti.eventCache == null ? new string[0] : noti.eventCache.order.getCategories();
							for (int i = 0; i < categories.Length; i++) {
								if (dyingCategory == categories[i]) {
									categoryPass = true;
									break;
								}
							}
						}

						if (hitPass && categoryPass) {
							triggered = true;
						}
						break;
					}
				case enumTriggerTiming.Death:
					{
						// The matching targets were resolved in notify when this notification
						// arrived, not here.
						bool hitPass = false;
						if (notifyFoundTargets != null) {
							for (int i = 0; i < notifyFoundTargets.Length; i++) {
								if (BtConst.SenderToActor(notifyFoundTargets[i]) == noti.actor) {
									hitPass = true;
									break;
								}
							}
						}
						
						bool categoryPass = false;
						string deathCategory = BtConst.ToString(data.arg02);
						if (deathCategory == enumBuffCategory.None.ToString() || string.IsNullOrEmpty(deathCategory)) {
							categoryPass = true;
						} else {
							string[] categories = noti.eventCache == null ? new string[0] : noti.eventCache.order.getCategories();
							for (int i = 0; i < categories.Length; i++) {
								if (deathCategory == categories[i]) {
									categoryPass = true;
									break;
								}
							}
						}
						
						if (hitPass && categoryPass) {
							triggered = true;
						}
						break;
					}
				case enumTriggerTiming.Event:
					// Event timing applies filters in this order: not null, not fully resisted,
					// order type, order category, sender/accept, ability effect, then a
					// probability roll. Any failed filter stops this notification.
					if (noti.eventCache == null) {
						break;
					}
					
					BtEvent.AbilityEffectInfo resistInfo = noti.eventCache.getAbilityEffectInfo(enumAbility.Resist);
					// A Resist effect whose resultant rate is zero or below blocks the trigger.
					if (resistInfo != null && resistInfo.resistResultRate <= 0f) {
						break;
					}

					// arg01. Order Type
					enumOrder orderType = (enumOrder)BtConst.StringToEnum(typeof(enumOrder), enumOrder.None,
					                                                       BtConst.ToString(data.arg01));
					if (orderType != enumOrder.None && orderType != noti.eventCache.order.type) {
						break;
					}
					
					// arg02. Order category
					bool orderCategoryPass = false;
					// arg02 is a comma list that passes if any entry is empty, is None, or is a
					// category the event adapts to.
					string[] orderCategories = BtConst.ToString(data.arg02).Split(',');
					for (int i = 0; i < orderCategories.Length; i++) {
						if (string.IsNullOrEmpty(orderCategories[i]) || orderCategories[i] == enumBuffCategory.None.ToString() ||
						    noti.eventCache.hasAdaptCategory(orderCategories[i])) {
							orderCategoryPass = true;
							break;
						}
					}
					if (!orderCategoryPass) {
						break;
					}
					
					// arg03. Sender's enumTarget type
					string[] senderArguments = BtConst.ToString(data.arg03).Split('/');
					bool senderPass = false;
					if (senderArguments.Length < 2) {
						senderPass = true;
					} else {
						enumTarget senderTargetType = (enumTarget)BtConst.StringToEnum(typeof(enumTarget), enumTarget.None,
						                                                                senderArguments[0]);
						if (senderTargetType == enumTarget.None) {
							senderPass = true;
						} else if (senderTargetType == enumTarget.EnchantRoot) {
							if (condition.getEnchantRoot() != null && BtConst.ActorToSender(condition.getEnchantRoot().master.actor) == noti.eventCache.sender) {
								senderPass = true;
							}
						} else {
							List<BtEvent.ISender> eventSenders = BtConst.FindSenderTargets(noti.eventCache, senderTargetType, condition.getDependActor());
							// A null list from FindSenderTargets passes, but an empty one fails
							// because nothing in it can match.
							if (eventSenders == null) {
								senderPass = true;
							} else {
								for (int i = 0; i < eventSenders.Count; i++) {
									if (eventSenders[i] == noti.eventCache.sender) {
										senderPass = true;
										break;
									}
								}
							}
						}
					}
					
					// arg03. Accept's enumTarget type
					bool acceptsPass = false;
					// Unlike the sender check, the accept check passes when the event has no
					// accept targets or the finder returns null or an empty list.
					if (noti.eventCache.acceptTargets == null || senderArguments.Length < 2) {
						acceptsPass = true;
					} else {
						enumTarget acceptTargetType = (enumTarget)BtConst.StringToEnum(typeof(enumTarget), enumTarget.None,
						                                                               senderArguments[1]);
						if (acceptTargetType == enumTarget.None) {
							acceptsPass = true;
						} else if (acceptTargetType == enumTarget.EnchantRoot) {
							if (condition.getEnchantRoot() != null) {
								BtEvent.ISender enchantRoot = BtConst.ActorToSender(condition.getEnchantRoot().master.actor);
								for (int i = 0; i < noti.eventCache.acceptTargets.Length; i++) {
									if (enchantRoot == noti.eventCache.acceptTargets[i]) {
										acceptsPass = true;
										break;
									}
								}
							}
						} else {
							List<BtEvent.ISender> accepts = BtConst.FindSenderTargets(noti.eventCache, acceptTargetType, condition.getDependActor());
							if (accepts == null || accepts.Count <= 0) {
								acceptsPass = true;
							} else {
								for (int i = 0; i < accepts.Count; i++) {
									if (accepts[i] == null) {
										continue;
									}
									for (int j = 0; j < noti.eventCache.acceptTargets.Length; j++) {
										if (accepts[i] == noti.eventCache.acceptTargets[j]) {
											acceptsPass = true;
											break;
										}
									}
									if (acceptsPass) {
										break;
									}
								}
							}
						}
					}

					bool abilityEffectExist = true;
					// arg05 is "Ability/cat1,cat2". When the ability is not None, the event's
					// effect for that ability must include a buff with a listed category, and None
					// in the list matches any buff. If the event has no such effect, the check
					// fails.
					string[] checkAbilityEffect = BtConst.ToString(data.arg05).Split('/');
					if (checkAbilityEffect.Length >= 2) {
						enumAbility ability = (enumAbility)BtConst.StringToEnum(typeof(enumAbility), enumAbility.None,
						                                                         checkAbilityEffect[0]);
						if (ability != enumAbility.None) {
							abilityEffectExist = false;
							string[] categories = checkAbilityEffect[1].Split(',');
							BtEvent.AbilityEffectInfo effectInfo = noti.eventCache.getAbilityEffectInfo(ability);
							if (effectInfo != null) {
								for (int i = 0; i < effectInfo.buffs.Length; i++) {
									for (int j = 0; j < categories.Length; j++) {
										if (categories[j] == enumBuffCategory.None.ToString() || effectInfo.buffs[i].hasCategory(categories[j])) {
											abilityEffectExist = true;
											break;
										}
									}
									if (abilityEffectExist) {
										break;
									}
								}
							}
						}
					}

					// Ability, 발동 확률
					if (senderPass && acceptsPass && abilityEffectExist) {
						// arg04 is a 0..1 chance, defaulting to 1, plus the trigger_arg_04
						// addition. For example, 0.3 passes when the roll is below 30. On success
						// the notification's value is kept for checkTriggers and onTriggered.
						float hitProbability = BtConst.ToFloat(data.arg04, 1);
						hitProbability += condition.getTriggerAddition(enumBuffLevel.trigger_arg_04);
						
						if (BtConst.Random(0, 100) < hitProbability * 100) {
							triggered = true;
							passingValue = noti.passingValue;
						}
					}
					
					break;
				case enumTriggerTiming.OnDamaged:
				case enumTriggerTiming.OnForceDamaged:
				case enumTriggerTiming.OnHealed:
				case enumTriggerTiming.OnForceHealed:
				case enumTriggerTiming.OnRobbed:
					// Damage and heal timings use the same shape as Event with shifted arguments:
					// arg01 holds categories, arg02 holds "Sender/Hit", arg03 holds the chance,
					// and arg05 holds the ability filter. The hit side is compared with
					// noti.hitSender.
					if (noti.eventCache == null) {
						break;
					}

					// arg01. Order category 
					bool catPass = false;
					string[] categorys = BtConst.ToString(data.arg01).Split(',');
					for (int i = 0; i < categorys.Length; i++) {
						if (string.IsNullOrEmpty(categorys[i]) || categorys[i] == enumBuffCategory.None.ToString() || noti.eventCache.hasAdaptCategory(categorys[i])) {
							catPass = true;
							break;
						}
					}
					if (!catPass) {
						break;
					}

					// arg02. Sender's enumTarget type 
					string[] senders = BtConst.ToString(data.arg02).Split('/');
					bool senderMatch = false;
					if (senders.Length < 2) {
						senderMatch = true;
					} else {
						enumTarget senderTargetType = (enumTarget)BtConst.StringToEnum(typeof(enumTarget), enumTarget.None,
						                                                               senders[0]);
						if (senderTargetType == enumTarget.None) {
							senderMatch = true;
						} else if (senderTargetType == enumTarget.EnchantRoot) {
							if (condition.getEnchantRoot() != null && BtConst.ActorToSender(condition.getEnchantRoot().master.actor) == noti.eventCache.sender) {
								senderMatch = true;
							}
						} else {
							List<BtEvent.ISender> senderList = BtConst.FindSenderTargets(noti.eventCache, senderTargetType, condition.getDependActor());
							if (senderList == null) {
								senderMatch = true;
							} else {
								for (int i = 0; i < senderList.Count; i++) {
									if (senderList[i] == noti.eventCache.sender) {
										senderMatch = true;
										break;
									}
								}
							}
						}
					}
					
					// arg02. Hit's enumTarget type
					bool hitsMatch = false;
					// No hitSender on the notification, or no second part in arg02, lets the hit
					// check pass.
					if (noti.hitSender == null || senders.Length < 2) {
						hitsMatch = true;
					} else {
						enumTarget hitTargetType = (enumTarget)BtConst.StringToEnum(typeof(enumTarget), enumTarget.None,
						                                                                  senders[1]);
						if (hitTargetType == enumTarget.None) {
							hitsMatch = true;
						} else if (hitTargetType == enumTarget.EnchantRoot) {
							if (condition.getEnchantRoot() != null) {
								BtEvent.ISender atk = BtConst.ActorToSender(condition.getEnchantRoot().master.actor);
								if (atk == noti.hitSender) {
									hitsMatch = true;
								}
							}
						} else {
							List<BtEvent.ISender> hits = BtConst.FindSenderTargets(noti.eventCache, hitTargetType, condition.getDependActor());
							if (hits == null || hits.Count <= 0) {
								hitsMatch = true;
							} else {
								for (int i = 0; i < hits.Count; i++) {
									if (hits[i] == null) {
										continue;
									}
									if (hits[i] == noti.hitSender) {
										hitsMatch = true;
										break;
									}
								}
							}
						}
					}
					
					bool abilityEffectMatch = true; 
					string[] checkAbility = BtConst.ToString(data.arg05).Split('/');
					if (checkAbility.Length >= 2) {
						enumAbility ability = (enumAbility)BtConst.StringToEnum(typeof(enumAbility), enumAbility.None,
						                                                         checkAbility[0]);
						if (ability != enumAbility.None) {
							abilityEffectMatch = false;
							string[] categories = checkAbility[1].Split(',');
							BtEvent.AbilityEffectInfo effectInfo = noti.eventCache.getAbilityEffectInfo(ability);
							if (effectInfo != null) {
								for (int i = 0; i < effectInfo.buffs.Length; i++) {
									for (int j = 0; j < categories.Length; j++) {
										if (categories[j] == enumBuffCategory.None.ToString() || effectInfo.buffs[i].hasCategory(categories[j])) {
											abilityEffectMatch = true;
											break;
										}
									}
									if (abilityEffectMatch) {
										break;
									}
								}
							}
						}
					}

					if (senderMatch && hitsMatch && abilityEffectMatch) {
						float hitProbability = BtConst.ToFloat(data.arg03, 1);
						hitProbability += condition.getTriggerAddition(enumBuffLevel.trigger_arg_03);

						if (BtConst.Random(0, 100) < hitProbability * 100) {
							triggered = true;
							passingValue = noti.passingValue;
						}
					}
					break;
				case enumTriggerTiming.Property:
					{
						// arg01 is "target/refArg", arg02 the rate, arg03 the comparison and arg04
						// the value. This passes the entry's own passingValue, which can come from
						// an earlier entry through checkTriggers, not noti.passingValue.
						string[] propertyArgs = BtConst.ToString(data.arg01).Split('/');
						if (propertyArgs.Length < 2) {
							triggered = false;
						} else {
							triggered = BtTrigger.CheckProperty(condition, propertyArgs[0], propertyArgs[1],
							                                    BtConst.ToFloat(data.arg02, 0),
							                                    data.arg03, data.arg04, enumBuffLevel.trigger_arg_04, passingValue);
						}
					}
					break;
				case enumTriggerTiming.HasBuff:
					// arg01 selects whose buffs to inspect; None never triggers.
					enumTarget ctx = (enumTarget)BtConst.StringToEnum(typeof(enumTarget), enumTarget.None, 
					                                                  BtConst.ToString(data.arg01));
					if (ctx == enumTarget.None) {
						break; 
					}
					List<BtBuffKeeper> hasBuffTargets = null;
					if (ctx == enumTarget.EnchantRoot) {
						if (condition.getEnchantRoot() != null) {
							hasBuffTargets = new List<BtBuffKeeper>();
							hasBuffTargets.Add(condition.getEnchantRoot().master);
						}
					} else {
						hasBuffTargets = BtConst.FindKeeperTargets(noti.eventCache, ctx, condition.getDependActor());
					}
					if (hasBuffTargets != null) {
						string hasBuffSerial = BtConst.ToString(data.arg02);
						// arg03 is a comma list. Any target holding the arg02 serial, or a listed
						// category, passes; None in the list matches any target.
						string[] hasBuffCategories = BtConst.ToString(data.arg03).Split(',');
						for (int i = 0; i < hasBuffTargets.Count; i++) {
							// An empty serial matches nothing, so then only the categories decide.
							bool buffSerialMatch = string.IsNullOrEmpty(hasBuffSerial) ? false : hasBuffTargets[i].hasBuff(hasBuffSerial);
							bool buffCategoryMatch = false;
							for (int j = 0; j < hasBuffCategories.Length; j++) {
								if (hasBuffCategories[j] == enumBuffCategory.None.ToString() || hasBuffTargets[i].hasCategory(hasBuffCategories[j])) {
									buffCategoryMatch = true;
									break;
								}
							}
							if (buffSerialMatch || buffCategoryMatch) {
								triggered = true;
								break;
							}
						}
					}
					break;
				// These timings pass unconditionally once a notification exists; for Period, that
				// only happens after update's countdown elapses.
				case enumTriggerTiming.Period:
				case enumTriggerTiming.Summon:
				case enumTriggerTiming.Retreat:
				case enumTriggerTiming.ActiveSkill:
					{
						triggered = true;
					}
					break;
				}
				if (triggered) {
					triggeredNotification = noti;
					break;
				}
			}
			return triggered;
		}
	}

	/// <summary>
	/// Group name to its entries in table order; the order matters because checkTriggers joins each
	/// entry to the next through nextLogic.
	/// </summary>
	private Dictionary<string, List<Trigger>> triggerTable;

	private ICondition condition;
	/// <summary>
	/// Frames left before any group may fire again, shared by all groups. -1 stops firing
	/// permanently because the countdown only runs while it is positive and firing requires zero.
	/// </summary>
	private int cooldownFrameCount = 0;
	/// <summary>
	/// Cooldown in seconds; -1 means fire once.
	/// </summary>
	private float originalCooldown = 0;
	/// <summary>
	/// Instances that receive BroadcastGlobal; created on the first registration.
	/// </summary>
	private static List<BtTrigger> globalTriggerList = null;

	private BtTrigger(ICondition condition) {
		this.condition = condition;
		triggerTable = new Dictionary<string, List<Trigger>>();
	}

	/// <summary>
	/// The cooldown is read from the first row only, so triggerDatas must not be empty. Groups are
	/// created on first sight, and their entries keep table order.
	/// </summary>
	public BtTrigger(BuffStaticInfoObject.Trigger[] triggerDatas, ICondition condition) : this(condition) {
		originalCooldown = triggerDatas[0].cooldown;

		for (int i = 0; i < triggerDatas.Length; i++) {
			if (!triggerTable.ContainsKey(triggerDatas[i].group)) {
				triggerTable.Add(triggerDatas[i].group, new List<Trigger>());
			}
			Trigger newTrigger = new Trigger();
			newTrigger.data = triggerDatas[i];	
			triggerTable[triggerDatas[i].group].Add(newTrigger);
		}
	}

	/// <summary>
	/// Registering the same instance twice keeps a single entry.
	/// </summary>
	public static void RegisterGlobal(BtTrigger trigger) {
		if (globalTriggerList == null) {
			globalTriggerList = new List<BtTrigger>();
		}
		if (!globalTriggerList.Contains(trigger)) {
			globalTriggerList.Add(trigger);
		}
	}

	public static void UnregisterGlobal(BtTrigger trigger) {
		if (globalTriggerList == null) {
			return;
		}
		globalTriggerList.Remove(trigger);
	}

	/// <summary>
	/// A first pass removes instances whose condition is null or destroyed, stepping i back so the
	/// shifted element is checked too. Only then are the survivors notified.
	/// </summary>
	public static void BroadcastGlobal(Notification notification) {
		if (globalTriggerList == null) {
			return;
		}
		for (int i = 0; i < globalTriggerList.Count; i++) {
			if (globalTriggerList[i].condition == null || globalTriggerList[i].condition.isDestroyed()) {
				globalTriggerList[i].condition = null;
				globalTriggerList.RemoveAt(i);
				i--;
			}
		}
		for (int i = 0; i < globalTriggerList.Count; i++) {
			globalTriggerList[i].notify(notification);
		}
	}

	/// <summary>
	/// Compares a reference value with a threshold. refArgObj may be "Arg=param". It returns false
	/// when both the target and refArg are None, or when EnchantRoot is the target and there is no
	/// root. The comparison defaults to Equal, and the value either is the literal Passing or a
	/// number defaulting to 0, plus the valueLevel addition.
	/// </summary>
	public static bool CheckProperty(ICondition condition, object targetObj, object refArgObj,
	                                 float refRate, object comparisonObj, object valueObj, enumBuffLevel valueLevel, 
	                                 float passingValue) {
		enumTarget target = (enumTarget)BtConst.StringToEnum(typeof(enumTarget), enumTarget.None, 
		                                                     BtConst.ToString(targetObj, string.Empty));
		string[] refArgArr = BtConst.ToString(refArgObj, string.Empty).Split('=');
		enumRefArg refArg = refArgArr.Length > 0 ? (enumRefArg)BtConst.StringToEnum(typeof(enumRefArg), enumRefArg.None, refArgArr[0]) : enumRefArg.None;
		if (target == enumTarget.None && refArg == enumRefArg.None) {
			return false;
		}
		if (target == enumTarget.EnchantRoot && condition.getEnchantRoot() == null) {
			return false;
		}

		enumComparison comparison = (enumComparison)BtConst.StringToEnum(typeof(enumComparison), enumComparison.Equal,
		                                                                 BtConst.ToString(comparisonObj, string.Empty));
		float value;
		if (BtConst.ToString(valueObj, string.Empty) == enumRefTarget.Passing.ToString()) {
			value = passingValue;
		} else {
			value = BtConst.ToFloat(valueObj, 0);
		}
		value += condition.getTriggerAddition(valueLevel);
		float refValue;
		if (target == enumTarget.EnchantRoot) {
			// refRate applies only in the last branch. For example, a reference of 80 at rate 0.5
			// gives 40, which passes Greater against 30. BuffCoexist takes the highest count of
			// the buff named after '=' across target keepers, so it needs that part.
			refValue = BtConst.GetReferenceValue(BtConst.ActorToSender(condition.getEnchantRoot().master.actor), refArg);
		} else if (refArg == enumRefArg.BuffLevel) {
			refValue = condition is BtBuff ? ((BtBuff)condition).level : 1;
		} else if (refArg == enumRefArg.BuffCoexist) {
			List<BtBuffKeeper> targetKeepers = BtConst.FindKeeperTargets(null, target, condition.getDependActor());
			refValue = 0f;
			for (int i = 0; i < targetKeepers.Count; i++) {
				refValue = Mathf.Max(refValue, targetKeepers[i].getBuffCount(refArgArr[1]));
			}
		} else {
			refValue = (float)((decimal)BtConst.GetReferenceValue(condition.getDependActor(), target, refArg) * (decimal)refRate);
		}
		
		switch (comparison) {
		case enumComparison.Equal:
			return refValue == value;
		case enumComparison.Greater:
			return refValue > value;
		case enumComparison.GreaterEqual:
			return refValue >= value;
		case enumComparison.Less:
			return refValue < value;
		case enumComparison.LessEqual:
			return refValue <= value;
		case enumComparison.NotEqual:
			return refValue != value;
		}
		// Any comparison not listed fails.
		return false;
	}

	/// <summary>
	/// Clears the cooldown, the period counters and pending notifications, then makes the instance
	/// reachable by BroadcastGlobal.
	/// </summary>
	public void reset() {
		cooldownFrameCount = 0;
		foreach (string group in triggerTable.Keys) {
			List<Trigger> triggers = triggerTable[group];
			for (int i = 0; i < triggers.Count; i++) {
				triggers[i].reset();
			}
		}
		RegisterGlobal(this);
	}

	/// <summary>
	/// Copies the group lists, but the Trigger objects inside them are the same references, so both
	/// instances share per-entry counters and pending notifications. originalCooldown and condition
	/// are not copied.
	/// </summary>
	public void copyArg(BtTrigger other) {
		triggerTable.Clear();
		foreach (string group in other.triggerTable.Keys) {
			triggerTable.Add(group, new List<Trigger>(other.triggerTable[group]));
		}
		cooldownFrameCount = other.cooldownFrameCount;
	}
	
	/// <summary>
	/// Queues the notification only on entries whose table timing matches. For Death it also
	/// resolves arg01 now: None accepts just the dead actor, EnchantRoot sets the array only when
	/// the root's master died (otherwise the previous array stays), and other types use
	/// FindSenderTargets.
	/// </summary>
	public void notify(Notification notification) {
		foreach (string group in triggerTable.Keys) {
			List<Trigger> triggers = triggerTable[group];
			for (int i = 0; i < triggers.Count; i++) {
				Trigger t = triggers[i];
				if (notification.timing == t.data.timing) {
					t.notificationList.Add(notification);

					if (notification.timing == enumTriggerTiming.Death) {
						enumTarget senderTarget = (enumTarget)BtConst.StringToEnum(typeof(enumTarget), enumTarget.None, BtConst.ToString(t.data.arg01, string.Empty));
						if (senderTarget == enumTarget.None) {
							t.notifyFoundTargets = new BtEvent.ISender[]{BtConst.ActorToSender(notification.actor)};
						} else if (senderTarget == enumTarget.EnchantRoot) {
							if (condition.getEnchantRoot() != null && condition.getEnchantRoot().master.actor == notification.actor) {
								t.notifyFoundTargets = new BtEvent.ISender[]{BtConst.ActorToSender(notification.actor)};
							}
						} else {
							t.notifyFoundTargets = BtConst.FindSenderTargets(notification.eventCache, senderTarget, condition.getDependActor()).ToArray();
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Returns -1 once a fire-once trigger has fired.
	/// </summary>
	public float getCooldownFrame() {
		return cooldownFrameCount;
	}
	
	/// <summary>
	/// Once the condition is destroyed, the instance unregisters and does nothing more. The order
	/// matters: queue self-driven notifications, count down, evaluate, then clear, so pushed
	/// notifications live for exactly one call.
	/// </summary>
	public void updateTrigger(int deltaFrame) {
		if (condition == null || condition.isDestroyed()) {
			condition = null;
			UnregisterGlobal(this);
			return;
		}
		
		foreach (string group in triggerTable.Keys) {
			List<Trigger> triggers = triggerTable[group];
			for (int i = 0; i < triggers.Count; i++) {
				triggers[i].update(deltaFrame, condition);
			}
		}
		
		if (cooldownFrameCount > 0) {
			cooldownFrameCount = Mathf.Max(cooldownFrameCount - deltaFrame, 0);
		}
		
		// Groups are tried in dictionary order, and after the first group fires the rest are
		// skipped for this call.
		foreach (string group in triggerTable.Keys) {
			if (cooldownFrameCount == 0 && checkTriggers(group)) {
				if (originalCooldown == -1f) {
					cooldownFrameCount = -1;
				} else {
					// cooldown -1 : Trigger only once ever
					float newCoolDown = originalCooldown;
					newCoolDown += condition.getTriggerAddition(enumBuffLevel.trigger_cooldown);
				
					// For example, a 1.5 s cooldown with no addition at 30 frames gives 45; a
					// result of 0 allows firing again on the next call.
					cooldownFrameCount = (int)((decimal)newCoolDown*PVPGameManager.gameFrame);
				}
				
				if (condition != null) {
					// The notification and value come from the group's first entry, which keeps
					// whatever it last recorded even when a later entry decided an Or group.
					condition.onTriggered(group, triggerTable[group][0].triggeredNotification, triggerTable[group][0].passingValue);
				}
				break;
			}
		}

		foreach (string group in triggerTable.Keys) {
			List<Trigger> triggers = triggerTable[group];
			for (int i = 0; i < triggers.Count; i++) {
				triggers[i].notificationList.Clear();
			}
		}
	}
	
	/// <summary>
	/// Folds entry results left to right without precedence, so A And B Or C means (A &amp;&amp; B)
	/// || C. Each join uses the previous entry's nextLogic, and any other value leaves the result
	/// unchanged. Every entry is evaluated, so each probability roll happens.
	/// </summary>
	private bool checkTriggers(string group) {
		bool result = false;
		List<Trigger> triggerList = triggerTable[group];
		for (int i = 0; i < triggerList.Count; i++) {
			if (triggerList[i].data.timing == enumTriggerTiming.Event ||
			    triggerList[i].data.timing == enumTriggerTiming.OnDamaged ||
			    triggerList[i].data.timing == enumTriggerTiming.OnForceDamaged ||
			    triggerList[i].data.timing == enumTriggerTiming.OnHealed ||
			    triggerList[i].data.timing == enumTriggerTiming.OnForceHealed ||
			    triggerList[i].data.timing == enumTriggerTiming.OnRobbed) {
				// Before evaluating a damage, heal or Event entry, its current passingValue (from
				// its last successful roll) is copied to all later entries, where a Property check
				// can use it as Passing.
				for (int j = i + 1; j < triggerList.Count; j++) {
					triggerList[j].passingValue = triggerList[i].passingValue;
				}
			}		
			bool tempResult = triggerList[i].isTriggered(condition);
			if (i == 0) {
				result = tempResult;
			} else {
				switch (triggerList[i-1].data.nextLogic) {
				case enumLogic.And:
					result = result && tempResult;
					break;
				case enumLogic.Or:
					result = result || tempResult;
					break;
				}
			}
		}
		return result;
	}
}
