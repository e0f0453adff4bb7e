using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class BattleRuleTests
{
    // What PVPGameManager's end of a PvE stage sends: the stage's stars from its challenges
    // (pass 1, within the time 1, no soldier lost 2; a lost stage none).
    [Fact]
    public void pve_stars_come_from_pass_time_and_soldier_challenges()
    {
        Engine.reset();
        int stars(float timer, int pass, float soldiersLost)
        {
            var s = new GameObject("S").AddComponent<PVEScorerController>();
            s.init(0f, 60f, 0);
            if (soldiersLost > 0) s.updateChallenge(PVEScorerController.ChallengeType.SoldierChallenge, soldiersLost);
            s.updateChallenge(PVEScorerController.ChallengeType.TimerChallenge, timer);
            s.updateChallenge(PVEScorerController.ChallengeType.PassLevelChallenge, pass);
            return s.checkStarNumber();
        }

        Assert.Equal(4, stars(45f, 1, 0));
        Assert.Equal(3, stars(75f, 1, 0));
        Assert.Equal(2, stars(45f, 1, 1));
        Assert.Equal(0, stars(45f, 0, 0));
    }

    // What a PvP battle's end sends as the dino's HP check (PVPDino.checkHPHaveCheat): a dino hit,
    // healed within its max HP and hit again took no more than its max HP and its heals. Hit
    // listeners get each hit's amount.
    [Fact]
    public void a_dino_healed_within_its_max_hp_passes_the_hp_check()
    {
        Engine.reset();
        var hp = new GameObject("Dino").AddComponent<HPController>();
        hp.setMaxHP(1000);
        hp.setCurrentHP(1f);
        var heard = new System.Collections.Generic.List<int>();
        hp.hitDelegate += (go, value) => heard.Add(value);

        hp.onHit(800, CreatHitFloatTextController.FloatTextType.SOLDIER_HIT_NORMAL);
        hp.onHit(-500, CreatHitFloatTextController.FloatTextType.SOLDIER_HIT_NORMAL);
        hp.onHit(500, CreatHitFloatTextController.FloatTextType.SOLDIER_HIT_NORMAL);

        Assert.Equal(200f, hp.getHP(), 3);
        Assert.False(hp.checkHPHaveCheat());
        Assert.Equal(new[] { 800, -500, 500 }, heard);
    }

    // One battle unit for the buff system, as PVPEnvironment and PVPActor serve it: every target
    // is the unit itself, and the dice always rolls 30 of 100.
    class Unit : BtConst.IAgent, BtBuffKeeper.IActor, BtEvent.ISender, BtTrigger.ICondition
    {
        public BtBuffKeeper keeper;
        public bool triggered;
        public Unit() { keeper = new BtBuffKeeper(this, this); }
        public BtEvent.ISender actorToSender(BtBuffKeeper.IActor actor) => this;
        public BtBuffKeeper actorToKeeper(BtBuffKeeper.IActor actor) => keeper;
        public BtBuffKeeper.IActor senderToActor(BtEvent.ISender sender) => this;
        public BtBuffKeeper senderToKeeper(BtEvent.ISender sender) => keeper;
        public void findSenderTargets(enumTarget target, BtBuffKeeper.IActor firstPerson, List<BtEvent.ISender> resultList) => resultList.Add(this);
        public void findKeeperTargets(enumTarget target, BtBuffKeeper.IActor firstPerson, List<BtBuffKeeper> resultList) => resultList.Add(keeper);
        public float getReferenceValue(BtBuffKeeper.IActor actor, enumRefArg refArg) => 0;
        public int random(int min, int max) => 30;
        public float random(float min, float max) => min;
        public void onBuffAdded(BtBuff buff) { }
        public void onBuffUpdate(BtBuff buff) { }
        public void onBuffRemoved(BtBuff buff) { }
        public bool isBuffActivatable() => true;
        public void onBuffCast(BtBuff rootBuff, enumCastType castType, BtBuff castBuff, BtBuffKeeper castKeeper, enumCastEffect castEffect, enumTarget castTarget, BtEvent.ISender[] currentTargets) { }
        public string getPrimaryElement() => BtConst.ElementNone;
        public void onDamaged(BtEvent eventCache, float damage) { }
        public void onHealed(BtEvent eventCache, float heal) { }
        public void onKnocked(BtEvent eventCache, float distance, float time) { }
        public void onBuffAdded(BtEvent eventCache) { }
        public void onBuffRemoved(BtEvent eventCache) { }
        public void onRobbered(BtEvent eventCache, float gold) { }
        public void createObjects(BtEvent eventCache, BtEvent.Creation[] creations) { }
        public float getPassingValue() => 0;
        public bool isDestroyed() => false;
        public BtBuffKeeper.IActor getDependActor() => this;
        public BtBuff getEnchantRoot() => null;
        public float getTriggerAddition(enumBuffLevel levelTarget) => 0;
        public void onTriggered(string group, BtTrigger.Notification passingNotification, float passingValue) { triggered = true; }
    }

    // Buff rules on rows of the pvpbuff sheet: a HasBuff trigger row with no serial and the
    // category Stun fires only for a unit holding a Stun buff; a RemoveBuff order against a unit
    // whose Guard resists it in full (its roll of 30 within 50 %) leaves the buff on; an Increase
    // enchanted by Aura for its enchant root raises a knock on the Aura's holder.
    [Fact]
    public void buff_triggers_resists_and_increases_follow_their_rows()
    {
        Engine.reset();
        string row(string serial, string ability, string args)
        {
            string[] a = args.Split('|');
            return "{'serial':'" + serial + "','category':'" + serial + "','duration':10,'ability':'" + ability + "','ability_probability':0.5," +
                "'ability_arg_01':'" + a[0] + "','ability_arg_02':'" + a[1] + "','ability_arg_03':'" + a[2] + "','ability_arg_04':'" + a[3] + "'," +
                "'trigger_arg_01':'','trigger_arg_02':'','trigger_arg_03':'','trigger_arg_04':''}";
        }
        new GameObject("Database").AddComponent<DatabaseManager>().parsePVPBuffData("[" + row("Stun", "", "|||") + "," +
            row("Guard", "Resist", "RemoveBuff|None|1|") + "," + row("Aura", "Enchant", "Self/Boost|||") + "," +
            row("Boost", "Increase", "Knock|None|Boost|EnchantRoot") + "]");
        Unit unit(params string[] buffs)
        {
            var u = new Unit();
            BtConst.getRuntime().setAgent(u);
            foreach (string buff in buffs) u.keeper.addBuff(buff);
            return u;
        }
        BtEvent order(Unit u, enumOrder type, string arg01)
        {
            BtEventManager.getRuntime().createAndAddEvent(u, new BuffStaticInfoObject.Order { type = type, orderTarget = enumTarget.Self, arg01 = arg01 });
            BtEventManager.getRuntime().excuteEvents();
            return BtEventManager.getRuntime().latests[0];
        }
        bool hasStunFires(Unit u)
        {
            var hasStun = new BuffStaticInfoObject.Trigger { group = "g", timing = enumTriggerTiming.HasBuff, arg01 = "Self", arg03 = "Stun" };
            new BtTrigger(new[] { hasStun }, u).updateTrigger(1);
            return u.triggered;
        }

        Assert.False(hasStunFires(unit()));
        Assert.True(hasStunFires(unit("Stun")));
        Unit guarded = unit("Stun", "Guard");
        order(guarded, enumOrder.RemoveBuff, "Serial:Stun");
        Assert.True(guarded.keeper.hasBuff("Stun"));
        Assert.NotNull(order(unit("Aura"), enumOrder.Knock, "1").getAbilityEffectInfo(enumAbility.Increase));
        BtConst.getRuntime().setAgent(null);
    }

    // The soldier HP icon that SoldierHPIconCreater lays out: a band per quarter of HP (full to
    // 75 %, to 50 %, to 25 %, below), its sprite at band * 4 + size.
    [Fact]
    public void a_soldier_hp_icon_shows_the_band_its_hp_falls_in()
    {
        Engine.reset();
        var icon = new GameObject("Icon").AddComponent<SoldierHPIcon>();
        var renderer = icon.gameObject.AddComponent<SpriteRenderer>();
        var sprites = new List<Sprite>();
        for (int i = 0; i < 16; i++) sprites.Add(Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero));
        icon.setSoldierHPIcons(sprites);
        int band(float hp) { icon.setHP(hp); return sprites.IndexOf(renderer.sprite) / 4; }

        Assert.Equal(new[] { 0, 0, 1, 2, 3 }, new[] { band(1f), band(0.9f), band(0.6f), band(0.3f), band(0.1f) });
    }
}
