/*
 * Represents one person in a tribe. A serializable Data record holds the stored values, and a
 * profession Setting is looked up from the DatabaseManager runtime. Non-serialized references to
 * the tribe, the guarded dino slot and the guild feed the derived stats. Every constructor calls
 * updateReference first, then replaceDataWith, because resolving the Setting reads dbm. The hp,
 * dps, productivity and luck properties start from nakedValue, add buffs from runes, enhancement
 * level, equipment and skin, apply guild and blessing factors, and floor the result. The status
 * flags scan the tribe's houses and produce list and cache the person's working slot.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 此類別用於保存職業的屬性。
/// </summary>
[System.Serializable]
public class People
{
	/// <summary>
	/// 描述人的職業，數字上的意義請參考 <a href="PEOPLEBASE.html">此</a>。
	/// </summary>
	public enum Profession
	{
		valueHolder = -1,

		/// <summary>
		/// Attacker professions are numbered from 1. Their rider forms further down are the same
		/// value plus 1000, which is the offset increaseILv adds on promotion.
		/// </summary>
		grunt = 1,
		axeGrunt,
		cubShielder,
		bearShielder,
		bomber,
		priest,
		highPriest,
		guardian,
		grandGuardian,
		spearman,
		eliteSpearman,
		berserker,
		raidBerserker,
		rogue,
		highArmor,
		boulderRoller,
		warlock,
		warHorn,
		sharkRaider,
		krabKlaw,
		uniProtector,
		highSerpent,
		waterBlaster,
		spiritWalker,
		norrisPrime,

		noProfession = 100,
		boulderThrower,
		flameBender,
		stunBowman,
		chillBender,
		slimeThrower,
		shockwaveBender,
		healCaster,
		venomBowman,
		immuneCaster,
		timberBender,
		pebbleThrower,
		multishotBowman,
		curseCaster,
		gasBender,

		/// <summary>
		/// Worker professions start at 201, apart from the other groups.
		/// </summary>
		hunter = 201,
		farmer,
		fisherman,
		clamFarmer,
		lumberjack,
		miner,
		beekeeper,

		/// <summary>
		/// Each rider value is its base attacker plus 1000, e.g. grunt 1 becomes gruntRider 1001.
		/// The explicit values such as bomberRider = 1005 skip bases with no named rider, e.g.
		/// bearShielder 4 has no 1004. isDinoRider treats any value of at least gruntRider as a
		/// rider.
		/// </summary>
		gruntRider = 1001,
		axeGruntRider,
		cubShielderRider,
		bomberRider = 1005,
		priestRider,
		guardianRider = 1008,
		spearmanRider = 1010,
		berserkerRider = 1012,
		raidBerserkerRider,
		rogueRider,
		highArmorRider,
		boulderRollerRider,
		warlockRider,
		warHornRider,
	};

	/// <summary>
	/// 人的種類。
	/// </summary>
	public enum Type
	{
		/// <summary>
		/// Values start at 1 because the JSON Setting constructor casts the stored "classId"
		/// integer straight to this enum.
		/// </summary>
		attacker = 1,
		defender,
		worker,
	};

	/// <summary>
	/// 人分為男生或女生。
	/// </summary>
	public enum Gender { male = 1, female };

	/// <summary>
	/// 人的稀有度，分為C、B、A、S、SS。
	/// </summary>
	public enum Rank { C = 0, B, A, S, SS };

	/// <summary>
	/// 人的各能力值分為Hp、Dps、Prod、Luck這四種，此列舉用於指定能力值類型。
	/// </summary>
	public enum BuffFilter { hp, dps, prod, luck };

	/// <summary>
	/// 取得此人的各狀態增益時，其裝備的靜態數值所需要的參數。
	/// 詳見 <a href="PEOPLEEQUIPMENT.html">此處</a>。
	/// </summary>
	public class Setting
	{
		#region default values

		/// <summary>
		/// 預設的數值，這可以方便計算時跳過本類別的變數判別。
		/// </summary>
		public static readonly Setting valueHolder = new Setting (Profession.valueHolder, Type.defender, HouseType.voodooTower, 0f, 1, 1, 1, 1, 0, 0, 0, 0);
		#endregion

		/// <summary>
		/// 職業的編號。
		/// </summary>
		/// <value>職業編號。</value>
		public Profession id { get; private set; }

		/// <summary>
		/// 人的種類。
		/// </summary>
		/// <value>人的種類。</value>
		public Type type { get; private set; }

		/// <summary>
		/// 此職業可以居住的房屋類型。
		/// 值得注意的是，此變數表 <b>不是</b> 「所有在這個住宅的都是這種職業」而是「這種職業可以住在這類型住宅」。
		/// </summary>
		/// <value>房屋類型。</value>
		public HouseType livesIn { get; private set; }

		/// <summary>
		/// 設定此職業的權重。
		/// </summary>
		/// <value>設定的權重。</value>
		public float weight { get; private set; }

		/// <summary>
		/// 取得此職業的最低生命狀態。
		/// </summary>
		/// <value>最低生命狀態。</value>
		public int baseHp { get; private set; }

		/// <summary>
		/// 取得此職業的最高生命狀態。
		/// </summary>
		/// <value>最高生命狀態。</value>
		public int maxHp { get; private set; }

		/// <summary>
		/// 取得此職業的最低輸出狀態。
		/// </summary>
		/// <value>最低輸出狀態。</value>
		public int baseDps { get; private set; }

		/// <summary>
		/// 取得此職業的最高輸出狀態。
		/// </summary>
		/// <value>最高輸出狀態。</value>
		public int maxDps { get; private set; }

		/// <summary>
		/// 取得此職業的最低產量狀態。
		/// </summary>
		/// <value>最低產量狀態。</value>
		public int baseProd { get; private set; }

		/// <summary>
		/// 取得此職業的最高產量狀態。
		/// </summary>
		/// <value>最高產量狀態。</value>
		public int maxProd { get; private set; }

		/// <summary>
		/// 取得此職業的最低幸運狀態。
		/// </summary>
		/// <value>最低幸運狀態。</value>
		public int baseLuck { get; private set; }

		/// <summary>
		/// 取得此職業的最高幸運狀態。
		/// </summary>
		/// <value>最高幸運狀態。</value>
		public int maxLuck { get; private set; }

		/// <summary>
		/// 初始化 <see cref="Setting"/> 類別。
		/// </summary>
		public Setting () {}

		/// <summary>
		/// 初始化 <see cref="Setting"/> 類別。
		/// </summary>
		/// <param name="id">職業編號。</param>
		/// <param name="type">職業類型。</param>
		/// <param name="livesIn">居住的房屋類型</param>
		/// <param name="weight">權重。</param>
		/// <param name="baseHp">最低 {生命狀態}。</param>
		/// <param name="maxHp">最高 {生命狀態}。</param>
		/// <param name="baseDps">最低 {輸出狀態}。</param>
		/// <param name="maxDps">最高 {輸出狀態}。</param>
		/// <param name="baseProd">最低 {產量狀態}。</param>
		/// <param name="maxProd">最高 {產量狀態}。</param>
		/// <param name="baseLuck">最低 {幸運狀態}。</param>
		/// <param name="maxLuck">最高 {幸運狀態}。</param>
		public Setting (Profession id, Type type, HouseType livesIn, float weight, int baseHp, int maxHp, int baseDps, int maxDps, int baseProd, int maxProd, int baseLuck, int maxLuck)
		{
			// Delegates to init, the single assignment path shared with the JSON constructor.
			init (id, type, livesIn, weight, baseHp, maxHp, baseDps, maxDps, baseProd, maxProd, baseLuck, maxLuck);
		}

		/// <summary>
		/// 使用 Json 初始化。
		/// </summary>
		/// <param name="json">此物件所需的參數組成的 Json 物件。</param>
		public Setting (LitJson.JsonData json)
		{
			// Each missing key falls back to -1, so an absent profession becomes valueHolder and
			// missing stat bounds become -1. The keys "classId" and "houseType" map to type and
			// livesIn. weight is read as an integer and widened to float.
			init (
				(Profession)LitJson.JsonToValue.Int    (json, "id"      , -1),
				(Type      )LitJson.JsonToValue.Int    (json, "classId" , -1),
				(HouseType )LitJson.JsonToValue.Int    (json, "houseType", -1),
				             LitJson.JsonToValue.Int    (json, "weight"  , -1),
				             LitJson.JsonToValue.Int    (json, "baseHp"  , -1),
				             LitJson.JsonToValue.Int    (json, "maxHp"   , -1),
				             LitJson.JsonToValue.Int    (json, "baseDps" , -1),
				             LitJson.JsonToValue.Int    (json, "maxDps"  , -1),
				             LitJson.JsonToValue.Int    (json, "baseProd", -1),
				             LitJson.JsonToValue.Int    (json, "maxProd" , -1),
				             LitJson.JsonToValue.Int    (json, "baseLuck", -1),
				             LitJson.JsonToValue.Int    (json, "maxLuck" , -1)
			);
		}

		/// <summary>
		/// 初始化。
		/// </summary>
		/// <param name="id">職業編號。</param>
		/// <param name="type">職業類型。</param>
		/// <param name="livesIn">居住的房屋類型</param>
		/// <param name="weight">權重。</param>
		/// <param name="baseHp">最低 {生命狀態}。</param>
		/// <param name="maxHp">最高 {生命狀態}。</param>
		/// <param name="baseDps">最低 {輸出狀態}。</param>
		/// <param name="maxDps">最高 {輸出狀態}。</param>
		/// <param name="baseProd">最低 {產量狀態}。</param>
		/// <param name="maxProd">最高 {產量狀態}。</param>
		/// <param name="baseLuck">最低 {幸運狀態}。</param>
		/// <param name="maxLuck">最高 {幸運狀態}。</param>
		private void init (Profession id, Type type, HouseType livesIn, float weight, int baseHp, int maxHp, int baseDps, int maxDps, int baseProd, int maxProd, int baseLuck, int maxLuck)
		{
			// No check is made that each base value is at most its max value. nakedValue
			// interpolates between whatever pair it is given.
			this.id = id;
			this.type = type;
			this.livesIn = livesIn;
			this.weight = weight;
			this.baseHp = baseHp;
			this.maxHp = maxHp;
			this.baseDps = baseDps;
			this.maxDps = maxDps;
			this.baseProd = baseProd;
			this.maxProd = maxProd;
			this.baseLuck = baseLuck;
			this.maxLuck = maxLuck;
		}

		/// <summary>
		/// 傳回此物件的字串表示式。
		/// </summary>
		/// <returns>描述此物件的字串。</returns>
		public override string ToString ()
		{
			// Workers are described by production and luck bounds, and every other type by HP and
			// DPS bounds, matching which stats apply to each type.
			string ret = id.ToString () + " is a " + type.ToString () + " lives in " + livesIn.ToString () + ".  ";
			if (type != Type.worker)
				ret += "HP: " + baseHp.ToString () + " to " + maxHp.ToString () + " DPS: " + baseDps.ToString () + " to " + maxDps.ToString ();
			else
				ret += "Prod: " + baseProd.ToString () + " to " + maxProd.ToString () + " Luck: " + baseLuck.ToString () + " to " + maxLuck.ToString ();
			return ret;
		}
	}

	/// <summary>傳入目前的部落狀態、正在守護或工作的配種孔、以及公會的狀態以便計算。</summary>
	/// <param name="tribe">{部落靜態資訊}，傳入以便於計算部分加成。</param>
	/// <param name="dino">配種孔靜態資訊，傳入以便於計算守護時會和配種孔有 {互動} 的加成。</param>
	/// <param name="guild">公會的靜態資訊。</param>
	public People (TribalInfoObject tribe = null, DinoDynamicInfoObject dino = null, GuildSummaryInfoObject guild = null) // constructor
	{
		// Must run before replaceDataWith, because replaceDataWith reads dbm, which is only
		// assigned here.
		updateReference (tribe, dino, guild);
		// A new Data has profession valueHolder. The setting is therefore the table entry for
		// valueHolder if one exists, otherwise Setting.valueHolder.
		replaceDataWith (new Data ());
	}

	/// <summary>傳入人的數值、目前的部落狀態、正在守護或工作的配種孔、以及公會的狀態以便計算。</summary>
	/// <param name="data">人的靜態資訊，詳見 <see cref="Data"/>。</param>
	/// <param name="tribe">{部落靜態資訊}，傳入以便於計算部分加成。</param>
	/// <param name="dino">配種孔靜態資訊，傳入以便於計算守護時會和配種孔有 {互動} 的加成。</param>
	/// <param name="guild">公會的靜態資訊。</param>
	public People (Data data, TribalInfoObject tribe = null, DinoDynamicInfoObject dino = null, GuildSummaryInfoObject guild = null)
	{
		updateReference (tribe, dino, guild);
		replaceDataWith (data);
	}

	/// <summary>使用另外一個人的名稱、數值、等級、配備、職業、部落、配種孔以及公會初始化此結構。</summary>
	/// <param name="other">另外一個人。</param>
	public People (People other)
	{
		// The copy shares the same tribe, dino and guild objects. Data(Data) clones the equipment
		// array and the avatar, so changing one person's slots or looks leaves the other
		// untouched.
		updateReference (other.tribe, other.dino, other.guild);
		replaceDataWith (new Data (other.data));
	}

	/// <summary>更新引用至外部的參考位置。</summary>
	/// <param name="tribe">{部落靜態資訊}，傳入以便於計算部分加成。</param>
	/// <param name="dino">配種孔靜態資訊，傳入以便於計算守護時會和配種孔有 {互動} 的加成。</param>
	/// <param name="guild">公會的靜態資訊。</param>
	public void updateReference (TribalInfoObject tribe, DinoDynamicInfoObject dino, GuildSummaryInfoObject guild)
	{
		// Refetches the runtime database on every reference update, so all constructors end up
		// with a dbm before any lookup.
		dbm = DatabaseManager.getRuntime ();
		this.tribe = tribe;
		this.dino = dino;
		this.guild = guild;
	}

	/// <summary>
	/// 取得此人負責守護的BB. 如果不是守護類人物或沒有在守護則回傳空值。
	/// </summary>
	/// <returns>The dino.</returns>
	public DinoDynamicInfoObject getDino ()
	{
		return dino;
	}

	/// <summary>
	/// 更新正在保育的穴. 傳null是取消正在工作.
	/// </summary>
	/// <param name="dino">Dino.</param>
	public void updateDino (DinoDynamicInfoObject dino)
	{
		// Passing null makes buffFromRunes and buffFromSkin return 0, and makes isEquippedByDino
		// false.
		this.dino = dino;
	}

	/// <summary>
	/// 更新所屬公會。
	/// </summary>
	/// <param name="guild">Guild.</param>
	public void updateGuild (GuildSummaryInfoObject guild)
	{
		this.guild = guild;
	}

	/// <summary>取代掉此人的基本屬性。</summary>
	/// <param name="data">指定將此人取代的基本數值結構。</param>
	public void replaceDataWith (Data data)
	{
		// Profession is the only key to the Setting. When the profession table has no entry,
		// Setting.valueHolder supplies a defender with HP and DPS bounds 1 to 1 and zero
		// production and luck bounds.
		this.data = data;
		if (dbm.professionSettings.ContainsKey (profession))
			setting = dbm.professionSettings [profession];
		else
			setting = Setting.valueHolder;
	}

	/// <summary>
	/// These references are excluded from serialization. After deserializing, updateReference has
	/// to restore them before any stat, flag or replaceDataWith call.
	/// </summary>
	[NonSerialized]
	private DatabaseManager dbm;
	[NonSerialized]
	private TribalInfoObject tribe;
	[NonSerialized]
	private DinoDynamicInfoObject dino = null;
	[NonSerialized]
	private GuildSummaryInfoObject guild;

	/// <summary>使人變成物件以便於外部包裝成Json。</summary>
	/// <returns>此人的內容物件。</returns>
	public LitJson.JsonData ToObject ()
	{
		// Only the Data record is exported. The setting, references and cached working slot are
		// rebuilt on the receiving side.
		return data.ToObject ();
	}

	/// <summary>
	/// 傳回此人的字串表示式。
	/// </summary>
	/// <returns>描述此人的字串。</returns>
	public override string ToString ()
	{
		// Workers list productivity and luck, and other types list hp and dps. Each of these
		// getters runs the full stat calculation.
		string ret = nickname + ", a " + gender.ToString () + " " + profession.ToString () + ".  ";
		ret += "STA = " + maxStamina + ", Element = " + element.ToString ();
		if (type != Type.worker)
			ret += ", HP = " + hp + ", DPS = " + dps;
		else
			ret += ", Prod = " + productivity + ", Luck = " + luck;
		return ret;
	}

	#region primitive properties

	/// <summary>
	/// Derived from data.profession and refreshed only by replaceDataWith. increaseILv calls it
	/// after changing the profession so type and stat bounds follow the promotion.
	/// </summary>
	private Setting setting;
	private Data data;
	/// <summary>
	/// 保存一個人的基本屬性，亦可作為傳參數的橋樑。
	/// </summary>
	[System.Serializable]
	public class Data
	{
		/// <summary>
		/// 用于指示此人可以使用多少个配备格子。
		/// </summary>
		public const int equipSlotCnt = 3;
		public int id;
		public Gender gender;
		public string nickname;
		/// <summary>
		/// valueHolder marks a Data whose profession was never set.
		/// </summary>
		public Profession profession = Profession.valueHolder; // job
		public int maxStamina;
		public int stamina;
		/// <summary>
		/// Set to DatabaseManager.now by consumeStamina and refillStamina.
		/// </summary>
		public long staminaUpdateTime;
		public Element element;
		public float ivHp;
		public float ivDps;
		public float ivProductivity;
		public float ivLuck;
		public int iLv;
		/// <summary>
		/// Fixed at equipSlotCnt entries by Data(). A negative id marks an empty slot.
		/// </summary>
		public int [] equipments;
		public Avatar avatar;

		/// <summary>
		/// 用于保存、取用、傳輸人物的頭像造型
		/// </summary>
		[System.Serializable]
		public class Avatar
		{
			public int hair;
			public int head;
			public int body;

			public Avatar () {}

			public Avatar (int hair, int head, int body)
			{
				init (hair, head, body);
			}

			public Avatar (LitJson.JsonData json)
			{
				// Missing JSON keys give 0 for each part, which getAvatarID reports as a normal
				// avatar.
				init (
					LitJson.JsonToValue.Int (json, "hair", 0),
					LitJson.JsonToValue.Int (json, "head", 0),
					LitJson.JsonToValue.Int (json, "body", 0)
				);
			}

			/// <summary>
			/// Copies the three ints so the new avatar is independent of op.
			/// </summary>
			public Avatar (Avatar op)
			{
				init (op.hair, op.head, op.body);
			}

			private void init (int hair, int head, int body)
			{
				this.hair = hair;
				this.head = head;
				this.body = body;
			}

			public LitJson.JsonData ToObject ()
			{
				LitJson.JsonData ret = new LitJson.JsonData ();
				ret["hair"] = hair;
				ret["head"] = head;
				ret["body"] = body;
				return ret;
			}

			public bool isSpecialAvatar {
				get {
					// Special heads are ids above 1000. PeopleAtlasDatabase uses 1001 to 1009 for
					// males and 2001 to 2009 for females. A normal male head is at most 7 × 100 +
					// 9 = 709, so it never crosses this line.
					return head > 1000;
				}
			}

			public int getAvatarID () {
				// Returns the special id or 0, e.g. head 305 gives 0 and head 1003 gives 1003. 0
				// is the key that isCompatibleWith and hasSpecialAvatarAbility look up for a
				// normal avatar.
				return head > 1000 ? head : 0;
			}
		}

		/// <summary>
		/// Every other constructor chains here first, so equipments and avatar exist before init
		/// copies into them. All slots start empty at -1.
		/// </summary>
		public Data () {
			avatar = new Avatar ();
			equipments = new int[equipSlotCnt];
			for (int i = 0; i < equipSlotCnt; ++i)
				equipments [i] = -1;
		}

		public Data (int id, Gender gender, string nickname, Profession profession, int maxStamina, int stamina, long startRestTime, Element element, float ivHp, float ivDps, float ivProductivity, float ivLuck, int iLv, int [] equipments, Avatar avatar) : this ()
		{
			init (id, gender, nickname, profession, maxStamina, stamina, startRestTime, element, ivHp, ivDps, ivProductivity, ivLuck, iLv, equipments, avatar);
		}

		public Data (Data other) : this ()
		{
			// Clones the array and copies the avatar so the two Data objects share no mutable
			// parts.
			init (other.id, other.gender, other.nickname, other.profession, other.maxStamina, other.stamina, other.staminaUpdateTime, other.element, other.ivHp, other.ivDps, other.ivProductivity, other.ivLuck, other.iLv, (int [])other.equipments.Clone (), new Avatar (other.avatar));
		}

		/// <summary>
		/// 使用 Json 初始化
		/// </summary>
		/// <param name="json">由伺服器端預先編排好的Json</param>
		public Data (LitJson.JsonData json) : this ()
		{
			// Absent keys default to -1, except equipmentLevel, which defaults to 1, and
			// equipments, which default to an empty array and so leave all slots at -1. The keys
			// "ivProd" and "equipmentLevel" differ from the field names and must match ToObject.
			init (LitJson.JsonToValue.Int    (json, "id"             , -1),
			      (Gender     )LitJson.JsonToValue.Int    (json, "gender"         , -1),
			      LitJson.JsonToValue.String (json, "nickname"       , string.Empty),
			      (Profession )LitJson.JsonToValue.Int    (json, "profession"     , -1),
			      LitJson.JsonToValue.Int    (json, "maxStamina"     , -1),
			      LitJson.JsonToValue.Int    (json, "stamina"        , -1),
			      LitJson.JsonToValue.Long   (json, "staminaUpdateTime", -1),
			      (Element    )LitJson.JsonToValue.Int    (json, "element"        , -1),
			      LitJson.JsonToValue.Float  (json, "ivHp"           , -1),
			      LitJson.JsonToValue.Float  (json, "ivDps"          , -1),
			      LitJson.JsonToValue.Float  (json, "ivProd"         , -1),
			      LitJson.JsonToValue.Float  (json, "ivLuck"         , -1),
			      LitJson.JsonToValue.Int    (json, "equipmentLevel" , 1 ),
			      LitJson.JsonToValue.IntArray (json, "equipments"   , new int [0]),
			      new Avatar (LitJson.JsonToValue.Raw (json, "avatar"))
			);
		}

		/// <summary>
		/// 使用人物所需參數的各值初始化
		/// </summary>
		/// <param name="id">人物的ID值</param>
		/// <param name="gender">人物的性別</param>
		/// <param name="nickname">人物的名稱</param>
		/// <param name="profession">人物的職業ID值</param>
		/// <param name="maxStamina">人物的最大體力值</param>
		/// <param name="stamina">人物的當前體力值</param>
		/// <param name="staminaUpdateTime">人物體力最後更新的時間</param>
		/// <param name="element">人物的屬性值</param>
		/// <param name="ivHp">人物的生命狀態的個體差數值</param>
		/// <param name="ivDps">人物的攻擊狀態的個體差數值</param>
		/// <param name="ivProductivity">人物的產量狀態的個體差數值</param>
		/// <param name="ivLuck">人物的幸運狀態的個體差數值</param>
		/// <param name="iLv">人物的強化等級</param>
		/// <param name="equipments">人物的的各裝備</param>
		/// <param name="avatar">人物的頭像資訊</param>
		private void init (int id, Gender gender, string nickname, Profession profession, int maxStamina, int stamina, long staminaUpdateTime, Element element, float ivHp, float ivDps, float ivProductivity, float ivLuck, int iLv, int [] equipments, Avatar avatar)
		{
			this.id = id;
			this.gender = gender;
			this.nickname = nickname;
			this.profession = profession;
			this.maxStamina = maxStamina;
			this.stamina = stamina;
			this.staminaUpdateTime = staminaUpdateTime;
			this.element = element;
			this.ivHp = ivHp;
			this.ivDps = ivDps;
			this.ivProductivity = ivProductivity;
			this.ivLuck = ivLuck;
			this.iLv = iLv;
			// Copies at most equipSlotCnt entries into the existing array. For example [5, 7]
			// gives [5, 7, -1], a longer array is cut at three, and null keeps every slot at -1.
			if (equipments != null)
				for (int i = 0; i < equipments.Length && i < equipSlotCnt; ++i)
					this.equipments[i] = equipments[i];
			// A null avatar keeps the empty one created by Data().
			this.avatar = avatar != null ? avatar : this.avatar;
		}

		/// <summary>
		/// 把人物數據編排打包成一個JSON物件, 以利傳輸. (此功能多數為除錯或其他UI手動編排示範所用, 通常編排數據為伺服器的工作)
		/// </summary>
		/// <returns>人物數據的JSON物件</returns>
		public LitJson.JsonData ToObject ()
		{
			LitJson.JsonData ret = new LitJson.JsonData ();
			// These key names mirror the JSON constructor, so this output can be read back by
			// Data(JsonData).
			ret ["id"]                = (LitJson.JsonData) id;
			ret ["gender"]            = (LitJson.JsonData) (int) gender;
			ret ["nickname"]          = (LitJson.JsonData) nickname;
			ret ["profession"]        = (LitJson.JsonData) (int) profession;
			ret ["maxStamina"]        = (LitJson.JsonData) maxStamina;
			ret ["stamina"]           = (LitJson.JsonData) stamina;
			ret ["staminaUpdateTime"] = (LitJson.JsonData) staminaUpdateTime;
			ret ["element"]           = (LitJson.JsonData) (int) element;
			ret ["ivHp"]              = (LitJson.JsonData) ivHp;
			ret ["ivDps"]             = (LitJson.JsonData) ivDps;
			ret ["ivProd"]            = (LitJson.JsonData) ivProductivity;
			ret ["ivLuck"]            = (LitJson.JsonData) ivLuck;
			ret ["equipmentLevel"]    = (LitJson.JsonData) iLv;
			// Converts the int array to JSON text and parses it again to get a JsonData array
			// node.
			ret ["equipments"]        = LitJson.JsonMapper.ToObject (new LitJson.JsonReader (LitJson.JsonMapper.ToJson (equipments)));
			ret ["avatar"]            = avatar.ToObject ();
			return ret;
		}
	}

	/// <summary>
	/// 控制 此人的身份. 給主活動層面設置數據時使用.
	/// </summary>
	/// <param name="id">ID.</param>
	public void setId (int id)
	{
		data.id = id;
	}

	/// <summary>
	/// 取用此人的 ID 值
	/// </summary>
	/// <returns>The identifier.</returns>
	public int id {
		get {
			return data.id;
		}
	}

	/// <summary>
	/// 取用此人的 性別類型
	/// </summary>
	/// <returns>The gender.</returns>
	public Gender gender {
		get {
			return data.gender;
		}
	}

	/// <summary>
	/// 管理 此人的名稱
	/// </summary>
	/// <returns>The nickname.</returns>
	/// <param name="value">Value.</param>
	public string nickname {
		get {
			return data.nickname;
		}
		set {
			data.nickname = value;
		}
	}

	/// <summary>
	/// 使這個人擁有隨機的名字
	/// </summary>
	public void rollAName ()
	{
		// The integer Random.Range excludes its upper bound, so this picks 1 or 2, which are male
		// and female.
		data.gender = (Gender)UnityEngine.Random.Range (1, 3);
		rollAName (data.gender);
	}

	/// <summary>
	/// 使這個人擁有隨機的名字
	/// </summary>
	/// <param name="gender">性別</param>
	public void rollAName (Gender gender)
	{
		// Indices are drawn from [0, count). Gender chooses between the "boynames" and "girlnames"
		// tables, and the last name always comes from "lastnames".
		int first = UnityEngine.Random.Range (0, dbm.getFirstNameCount (gender));
		int last = UnityEngine.Random.Range (0, dbm.getLastNameCount ());
		data.nickname = dbm.localeString ((gender == Gender.male ? "boynames" : "girlnames"), first) + " " + dbm.localeString ("lastnames", last);
	}

	/// <summary>
	/// 取用此人的職業編號.
	/// </summary>
	/// <returns>The profession.</returns>
	public Profession profession {
		get {
			return data.profession;
		}
	}

	/// <summary>
	/// 取用 人的類型 (攻擊型、防守型、勞動型)
	/// </summary>
	/// <returns>The type.</returns>
	public Type type {
		get {
			// Comes from the resolved setting. A profession with no table entry reports defender
			// via Setting.valueHolder.
			return setting.type;
		}
	}

	/// <summary>
	/// 取用 可以住在哪類型的住宅
	/// </summary>
	/// <returns>The type.</returns>
	public HouseType livesIn {
		get {
			return setting.livesIn;
		}
	}

	/// <summary>
	/// 此人物的最大體力
	/// </summary>
	/// <returns>The stamina.</returns>
	public int maxStamina {
		get {
			return data.maxStamina;
		}
	}

	/// <summary>
	/// 此人物的當前體力
	/// </summary>
	/// <returns>The stamina.</returns>
	public int stamina {
		get {
			return data.stamina;
		}
		private set {
			data.stamina = value;
		}
	}

	public long staminaUpdateTime {
		get {
			return data.staminaUpdateTime;
		}
		private set {
			data.staminaUpdateTime = value;
		}
	}

	/// <summary>
	/// 消耗此人的體力
	/// </summary>
	/// <returns><c>true</c>, if stamina is consumed, <c>false</c> otherwise.</returns>
	/// <param name="amount">Amount of stamina to consume</param>
	public bool consumeStamina (int amount)
	{
		// The timestamp is updated even when the call returns false. Stamina is floored at 0, and
		// reaching exactly 0 counts as failure. For example, stamina 5 with amount 3 leaves 2 and
		// returns true, while amount 5 or 8 leaves 0 and returns false.
		staminaUpdateTime = DatabaseManager.now;
		stamina -= amount;
		if (stamina <= 0) {
			stamina = 0;
			return false;
		}
		return true;
	}

	/// <summary>
	/// 恢復此人的體力至最大體力
	/// </summary>
	public void refillStamina ()
	{
		// Resets the timestamp along with the value.
		staminaUpdateTime = DatabaseManager.now;
		stamina = maxStamina;
	}

	/// <summary>
	/// 取用此人的屬性
	/// </summary>
	/// <returns>The element.</returns>
	public Element element {
		get {
			// An element of none is reported as fire, but the stored value is left unchanged.
			return (data.element == Element.none ? Element.fire : data.element);
		}
	}

	/// <summary>
	/// Sums only the two individual values that matter for the person's type: hp and dps for
	/// fighters, productivity and luck for workers.
	/// </summary>
	public float ivTotal {
		get {
			if (type != Type.worker)
				return data.ivHp + data.ivDps;
			else
				return data.ivProductivity + data.ivLuck;
		}
	}

	/// <summary>
	/// 用于计算此人的等级。
	/// </summary>
	public Rank rank {
		get {
			float totalIvs = ivTotal;
			// Bands are 0.2 wide starting at 1.2. For example, ivHp 0.75 plus ivDps 0.7 gives
			// 1.45, which is rank A. A total of 1.8 or more is SS, and negative defaults from JSON
			// fall into C.
			if (totalIvs < 1.2f)
				return Rank.C;
			else if (1.2f <= totalIvs && totalIvs < 1.4f)
				return Rank.B;
			else if (1.4f <= totalIvs && totalIvs < 1.6f)
				return Rank.A;
			else if (1.6f <= totalIvs && totalIvs < 1.8f)
				return Rank.S;
			else
				return Rank.SS;
		}
	}

	/// <summary>
	/// 取用此人的靜態生命狀態。
	/// </summary>
	/// <returns>當前的生命狀態。</returns>
	public int hp {
		get {
			// For example, naked 100, runes 10, iLv 5, equipment 5 and skin 0 sum to 120. A guild
			// bonus of 0.5 gives 180, and a multiplier of 1 floors to 180.
			float nakedValue = this.nakedValue (BuffFilter.hp);
			float value = (nakedValue + buffFromRunes (BuffFilter.hp) + buffFromILv (BuffFilter.hp) + buffFromEquipments (BuffFilter.hp) + buffFromSkin (BuffFilter.hp)) * (1f + buffFromGuild (BuffFilter.hp));
			// The per-profession multiplier from soldierSettings defaults to 1 when the integer
			// profession has no entry.
			value *= dbm.soldierSettings.ContainsKey ((int)data.profession) ? dbm.soldierSettings[(int)data.profession].hpMultiplier : 1f;
			return Mathf.FloorToInt (value);
		}
	}

	/// <summary>
	/// 取用此人的靜態輸出狀態。
	/// </summary>
	/// <returns>當前的輸出狀態。</returns>
	public int dps { 
		get {
			float nakedValue = this.nakedValue (BuffFilter.dps);
			// Unlike hp, the percentage factor also includes the tribe blessing, which only ever
			// applies to dps.
			float value = (nakedValue + buffFromRunes (BuffFilter.dps) + buffFromILv (BuffFilter.dps) + buffFromEquipments (BuffFilter.dps) + buffFromSkin (BuffFilter.dps)) * (1f + buffFromGuild (BuffFilter.dps) + buffFromBlessing (BuffFilter.dps));
			value *= dbm.soldierSettings.ContainsKey ((int)data.profession) ? dbm.soldierSettings[(int)data.profession].dpsMultiplier : 1f;
			return Mathf.FloorToInt (value);
		}
	}

	/// <summary>
	/// 取用此人的靜態產量狀態。
	/// </summary>
	/// <returns>當前的產量狀態。</returns>
	public int productivity {
		get {
			float nakedValue = this.nakedValue (BuffFilter.prod);
			// Production stats get only enhancement and equipment bonuses, with no percentage
			// factor or multiplier.
			float value = (nakedValue + buffFromILv (BuffFilter.prod) + buffFromEquipments (BuffFilter.prod));
			return Mathf.FloorToInt (value);
		}
	}

	/// <summary>
	/// 取用此人的靜態幸運狀態。
	/// </summary>
	/// <returns>當前的幸運狀態。</returns>
	public int luck {
		get {
			float nakedValue = this.nakedValue (BuffFilter.luck);
			float value = (nakedValue + buffFromILv (BuffFilter.luck) + buffFromEquipments (BuffFilter.luck));
			return Mathf.FloorToInt (value);
		}
	}

	/// <summary>
	/// 取得一個人的裸體屬性
	/// </summary>
	/// <param name="filter">要回傳的裸體屬性</param>
	/// <returns>一個人的裸體屬性</returns>
	public float nakedValue (BuffFilter filter)
	{
		// Scales with tribe progress, so a tribe reference is required here. For example, tribal
		// level 10 of 20 gives 0.5, Lerp(100, 300, 0.5) gives 200, and ivHp 0.8 turns that into
		// 160. Mathf.Lerp clamps the rate to [0, 1].
		float lvRate = (float)tribe.tribalLevel / (float)dbm.maxTribalLevel;
		switch (filter) {
		case BuffFilter.hp:
			return Mathf.Lerp (setting.baseHp, setting.maxHp, lvRate) * data.ivHp;
		case BuffFilter.dps:
			return Mathf.Lerp (setting.baseDps, setting.maxDps, lvRate) * data.ivDps;
		case BuffFilter.prod:
			return Mathf.Lerp (setting.baseProd, setting.maxProd, lvRate) * data.ivProductivity;
		case BuffFilter.luck:
			return Mathf.Lerp (setting.baseLuck, setting.maxLuck, lvRate) * data.ivLuck;
		}
		return 0f;
	}

	public float buffFromRunes (BuffFilter filter)
	{
		// Runes come only from the dino slot being guarded, and they only affect hp and dps.
		if (dino == null || filter == BuffFilter.prod || filter == BuffFilter.luck)
			return 0f;

		// Only rune items whose type is 130 count toward hp, and only those of type 120 count
		// toward dps.
		int filterType = (filter == BuffFilter.hp) ? 130 : 120;
		float buff = 0f;
		ItemStaticInfoObject itemInfo;
		for (int i = 0; i < dino.runeID.Count; ++i)
			if (dino.runeID [i] >= 0) {
				itemInfo = dbm.itemSettings [dino.runeID [i]];
				buff += itemInfo.type == filterType ? itemInfo.parameter : 0f;
			}
		return buff;
	}

	public float buffFromILv (BuffFilter filter)
	{
		// Looks up the table by type and then enhancement level. The bonus array is indexed by the
		// BuffFilter order: hp 0, dps 1, prod 2, luck 3.
		return dbm.peopleILvBonusSettings [type] [iLv].bonus[(int)filter];
	}

	public float buffFromEquipments (BuffFilter filter)
	{
		int result = 0;
		for (int i = 0; i < Data.equipSlotCnt; ++i) {
			int rid = equipments [i];
			// Only positive ids are counted, so the -1 empty marker adds nothing. Each id is cast
			// to an ItemType key.
			if (rid > 0)
				result += dbm.peopleEquipmentSettings [(DatabaseManager.ItemType)rid].bonus [(int)filter];
		}
		return result;
	}

	public float buffFromSkin (BuffFilter filter)
	{
		if (dino == null || filter == BuffFilter.prod || filter == BuffFilter.luck)
			return 0f;
		// Maps hp to the HP skin skill and dps to the ATK skin skill of the guarded dino.
		DinoSkinSkillType type = (DinoSkinSkillType) (filter == BuffFilter.hp ? (int) DinoSkinSkillType.HP : (int) DinoSkinSkillType.ATK);
		return DinoSkinStaticInfoObject.getSkillsEffect (dino, dbm, (int) profession, type);
	}

	public float buffFromGuild (BuffFilter filter)
	{
		if (guild == null || filter == BuffFilter.prod || filter == BuffFilter.luck)
			return 0f;
		// Maps hp to the guild defence skill and dps to the guild attack skill.
		GuildSkillList type = (GuildSkillList) (filter == BuffFilter.hp ? (int) GuildSkillList.SoilderDef : (int) GuildSkillList.SoilderAtk);
		return GuildStaticSkillInfoObject.getGuildStaticSkillInfo (type, dbm, guild).effect;
	}

	public float buffFromBlessing (BuffFilter filter)
	{
		// The blessing reads the dinoAtk effect and is therefore applied only to dps.
		if (tribe == null || filter == BuffFilter.hp || filter == BuffFilter.prod || filter == BuffFilter.luck)
			return 0f;
		return TribalInfoObject.getBlessingParameter (tribe, dbm, DatabaseManager.BlessingEffect.dinoAtk);
	}
	#endregion
	#region use equipments

	/// <summary>
	/// 取用此人的強化等級。
	/// </summary>
	/// <returns>強化等級編號。</returns>
	public int iLv {
		get {
			return data.iLv;
		}
	}

	/// <summary> 取用此人的可裝備種類以及裝備等級。 </summary>
	/// <returns>可用的裝備物品編號。</returns>
	public int [] equipments {
		get {
			return data.equipments;
		}
	}
	#endregion

	/// <summary>
	/// 强化此人；等級已滿的攻擊型人物則晉升為騎乘職業。
	/// </summary>
	/// <returns><c>true</c>, if enhanced, <c>false</c> otherwise.</returns>
	public bool increaseILv ()
	{
		// Riders are final, so no further enhancement or promotion is possible.
		if (isDinoRider)
			return false;
		// Enhancement requires every slot to be filled. Any negative id blocks it.
		for (int i = 0; i < Data.equipSlotCnt; ++i)
			if (equipments [i] < 0)
				return false;
		// Below level 5, enhancement consumes the three items and raises the level by one. At
		// level 5 or above, an attacker is promoted to its rider form and keeps its level and
		// items. A non-attacker at that level gets true with nothing changed.
		if (iLv < 5) {
			for (int i = 0; i < Data.equipSlotCnt; ++i)
				equipments [i] = -1;
			++data.iLv;
		} else if (type == Type.attacker) {
			int promote = (int) profession + 1000;
			data.profession = (Profession)promote;
			// Re-resolves the setting so type, house and stat bounds follow the new profession.
			replaceDataWith (data);
		}
		return true;
	}
	#region avatar

	/// <summary>
	/// 取用目前人物的頭像參數
	/// </summary>
	/// <returns>The avatar.</returns>
	public Data.Avatar avatar {
		get {
			return data.avatar;
		}
		set {
			// Null is ignored, so data.avatar is never cleared through this setter.
			data.avatar = value != null ? value : data.avatar;
		}
	}

	/// <summary>
	/// 依此人的性別隨機產生一個一般造型 (不會是特殊造型)
	/// </summary>
	public void rollAvatar ()
	{
		// Passing avatar id 0 makes PeopleAtlasDatabase choose the normal generator for this
		// gender.
		avatar = PeopleAtlasDatabase.createRandomNormalAvatar (gender);
	}
	#endregion
	#region status flags

	/// <summary>
	/// 是否正被裝備在BB身上
	/// </summary>
	/// <returns><c>true</c>, if equipped, <c>false</c> otherwise.</returns>
	public bool isEquippedByDino {
		get {
			// Only attackers can be attached to a dino. For them, any non-null dino reference
			// counts as equipped.
			if (type != Type.attacker)
				return false;
			return dino != null;
		}
	}

	/// <summary>
	/// 是否為騎恐龍的軍人
	/// </summary>
	/// <returns><c>true</c>, if dino rider, <c>false</c> otherwise.</returns>
	public bool isDinoRider {
		get {
			if (type != Type.attacker)
				return false;
			// Compares numeric values, so any attacker profession from 1001 upward is a rider.
			return (int) profession >= (int) Profession.gruntRider;
		}
	}

	/// <summary>
	/// 是否[正在工作]
	/// </summary>
	/// <returns><c>true</c>, if working, <c>false</c> otherwise.</returns>
	public bool isWorking {
		get {
			if (type != Type.worker)
				return false;
			// Refreshes the cached slot before reading it.
			updateWorkingSlot ();
			// Being assigned to a healing shrine slot does not count as working.
			return workingSlot >= 0 && !TribalInfoObject.isInHealingShrine(workingSlot);
		}
	}

	/// <summary>
	/// 是否正在防守
	/// </summary>
	/// <returns><c>true</c>, if defending, <c>false</c> otherwise.</returns>
	public bool isDefending {
		get {
			if (type != Type.defender)
				return false;
			// Only residents of arrow towers, walls, egg towers and voodoo towers can defend. They
			// also have to appear in that house's defended-area sequence.
			HouseDynamicInfoObject house = livedHouse;
			int index = -1;
			if (house != null)
				if (house.type == (int) HouseType.arrowTower ||
					house.type == (int) HouseType.wall ||
					house.type == (int) HouseType.eggTower ||
					house.type == (int) HouseType.voodooTower)
					for (int i = 0; i < house.defendedAreaPeopleSequence.Count; ++i)
						if (id == house.defendedAreaPeopleSequence[i]) {
							index = i;
							break;
						}
			// A listed defender who is healing is reported as not defending.
			return index >= 0 && !isHealing;
		}
	}

	/// <summary>
	/// 取得此人所在的房子。如果此人不住在任何房子則回傳空值。
	/// </summary>
	/// <returns>The house info object.</returns>
	public HouseDynamicInfoObject livedHouse {
		get {
			// Linear scan of every resident of every house. It returns the first house that lists
			// this id, or null.
			for (int i = 0; i < tribe.houses.Count; ++i)
				for (int j = 0; j < tribe.houses[i].peopleInHouse.Count; ++j)
					if (id == tribe.houses[i].peopleInHouse[j])
						return tribe.houses [i];
			return null;
		}
	}

	/// <summary>
	/// 是否正在療傷中
	/// </summary>
	/// <returns><c>true</c>, if healing, <c>false</c> otherwise.</returns>
	public bool isHealing {
		get {
			// Works for any type, since it only checks whether the found slot is a healing shrine.
			updateWorkingSlot ();
			return TribalInfoObject.isInHealingShrine (workingSlot);
		}
	}

	private void updateWorkingSlot ()
	{
		// With no cached slot it searches the produce list. A cached slot is kept while its key
		// still exists in produceDataList and is reset to -1 once the key disappears, with the
		// next call searching again.
		if (workingSlot < 0)
			workingSlot = findWorkingSlot ();
		else if (!tribe.produceDataList.ContainsKey (workingSlot))
			workingSlot = -1;
	}

	private int findWorkingSlot ()
	{
		// Returns the key of the first produce entry assigned to this person's id.
		foreach (KeyValuePair<int, ProduceData> pair in tribe.produceDataList)
			if (pair.Value.peopleID == data.id)
				return pair.Key;
		return -1;
	}

	/// <summary>
	/// -1 means no slot is cached.
	/// </summary>
	private int workingSlot = -1;

	/// <summary>
	/// 是否和指定的此BB有特殊親和性
	/// </summary>
	/// <param name="dinoStaticID">BB的編號</param>
	/// <returns><c>true</c> if it has special avatar ability; otherwise, <c>false</c>.</returns>
	public bool isCompatibleWith (int dinoStaticID)
	{
		// Only special avatars can have affinity.
		if (!hasSpecialAvatarAbility)
			return false;
		int avatarID = avatar.getAvatarID ();
		if (dbm.specialAvatarSettings.ContainsKey (avatarID)) {
			int compatibleDinoStaticID = dbm.specialAvatarSettings[avatarID].dinoStaticID;
			// Compatible when the given dino is in the same evolution group as the dino tied to
			// this special avatar.
			return Dino.isSameEvoGroup (dinoStaticID, compatibleDinoStaticID, dbm);
		}
		return false;
	}

	/// <summary>
	/// 該人物是否擁有和BB交流的能力.
	/// </summary>
	/// <value><c>true</c> if has communicate ability; otherwise, <c>false</c>.</value>
	public bool hasSpecialAvatarAbility {
		get {
			// A normal avatar looks up key 0, so it only counts as special if the table has an
			// entry for 0.
			return dbm.specialAvatarSettings.ContainsKey (avatar.getAvatarID ());
		}
	}
	#endregion
}
