/*
 * Builds avatar looks for people. A static table, indexed by gender and by whether the look is
 * special, holds one generator per combination. Normal generators draw hair, head and body from
 * integer intervals, adding a skin colour drawn from 0 to 7 times 100 into some parts. Special
 * generators map a fixed id range to preset hair values, and optionally to accessory names, using
 * the id as both head and body. createAvatarByID sends any positive id to the special generator
 * and 0 or below to the normal one.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// 人物造型資料庫。
/// </summary>
public static class PeopleAtlasDatabase
{
	/// <summary>
	/// 以兩個整數端點表示的區間。
	/// </summary>
	public class Interval
	{
		/// <summary>
		/// 初始化 <see cref="Interval"/> 類別。
		/// </summary>
		/// <param name="a">區間左端點。</param>
		/// <param name="b">區間右端點。</param>
		public Interval (int a, int b)
		{
			// Swaps the endpoints so start is at most end, e.g. Interval(5, 2) becomes [2, 5].
			start = a > b ? b : a;
			end = a > b ? a : b;
		}

		/// <summary>
		/// 取得區間左端點。
		/// </summary>
		/// <value>區間左端點。</value>
		public int start { get; private set; }

		/// <summary>
		/// 取得區間右端點。
		/// </summary>
		/// <value>區間右端點。</value>
		public int end { get; private set; }

		/// <summary>
		/// 取出區間長度。
		/// </summary>
		/// <value>區間的長度。</value>
		public int length {
			get {
				// Counts the gaps between the endpoints, so [1, 9] has length 8 while holding 9
				// integers.
				return end - start;
			}
		}

		/// <summary>
		/// 取得區間中的一個隨機數。
		/// </summary>
		/// <returns>一個在本區間的整數。</returns>
		public int random ()
		{
			// The integer Random.Range excludes its upper bound, so the +1 makes end reachable.
			return Random.Range (start, end + 1);
		}

		/// <summary>
		/// 使以整數 i 落到區間中。
		/// </summary>
		/// <param name="i">欲使落到區間中的整數。</param>
		/// <returns>如果 i 落入本區間則會回傳 i，否則將回傳和 i 最近的一個區間端點整數。</returns>
		public int clamp (int i)
		{
			return Mathf.Clamp (i, start, end);
		}
	}

	// ---------------------------------
	#region base classes
	public class SettingBase
	{
		public SettingBase () {}
		/// <summary>
		/// Ignores the id and returns a random avatar. Normal settings inherit this, so a normal
		/// request with id 0 just rolls randomly.
		/// </summary>
		public virtual People.Data.Avatar createAvatarByID (int avatarID)
		{
			return random ();
		}
		public virtual People.Data.Avatar random ()
		{
			return new People.Data.Avatar (1, 1, 1);
		}
		public virtual string [] getAccessories (int avatarID)
		{
			return new string [0];
		}
	}
	/// <summary>
	/// 正常造型，這分為男性和女性。
	/// </summary>
	public class NormalSettingBase : SettingBase
	{
		/// <summary>
		/// 膚色區間。
		/// </summary>
		public readonly Interval color;
		/// <summary>
		/// 髮型區間。
		/// </summary>
		public readonly Interval hair;
		/// <summary>
		/// 頭型區間。
		/// </summary>
		public readonly Interval head;
		/// <summary>
		/// 身型區間。
		/// </summary>
		public readonly Interval body;
		public NormalSettingBase (Interval color, Interval hair, Interval head, Interval body)
		{
			this.color = color;
			this.hair = hair;
			this.head = head;
			this.body = body;
		}
	}
	#endregion
	// ---------------------------------
	#region maley
	public class NormalMaleSetting : NormalSettingBase
	{
		public NormalMaleSetting (Interval color, Interval hair, Interval head, Interval body) : base (color, hair, head, body) {}
		public override People.Data.Avatar random ()
		{
			// The colour becomes the hundreds digit of both hair and head, e.g. colour 3, hair 12
			// and head 5 give hair 312 and head 305. The body is drawn on its own.
			int colorValue = color.random () * 100;
			return new People.Data.Avatar (colorValue + hair.random (), colorValue + head.random (), body.random ());
		}
	}
	#endregion
	#region femaley
	public class NormalFemaleSetting : NormalSettingBase
	{
		public NormalFemaleSetting (Interval color, Interval hair, Interval head, Interval body) : base (color, hair, head, body) {}
		public override People.Data.Avatar random ()
		{
			int colorValue = color.random () * 100;
			// Females carry the colour only in the hair value. The head is a plain index from 1 to
			// 10.
			return new People.Data.Avatar (colorValue + hair.random (), head.random (), body.random ());
		}
	}
	#endregion
	// ---------------------------------
	#region special avatar
	/// <summary>
	/// 特殊造型，每個特殊造型 ID 對應固定的髮型、頭型與身型。
	/// <para>
	/// 男性的特殊造型 ID 為 1001~1009，女性為 2001~2009。
	/// </para>
	/// </summary>
	public class SpecialSetting : SettingBase
	{
		public SpecialSetting (Interval theme, int [] hair, Dictionary<int, string []> accessories)
		{
			this.theme = theme;
			this.hair = hair;
			this.accessories = accessories;
		}
		/// <summary>
		/// 特殊造型主題區間，以性別來說，男性為[1001, 1009]，女性為[2001, 2009]。
		/// </summary>
		public readonly Interval theme;
		private readonly int [] hair;
		private readonly Dictionary<int, string []> accessories;
		public override People.Data.Avatar createAvatarByID (int avatarID)
		{
			// Out-of-range ids are clamped into the theme, e.g. 2005 asked of the male set becomes
			// 1009. Head and body are both set to the clamped id, so the result counts as special.
			int avatarIDClamp = theme.clamp (avatarID);
			return new People.Data.Avatar (getHair (avatarIDClamp), avatarIDClamp, avatarIDClamp);
		}
		public override People.Data.Avatar random ()
		{
			return createAvatarByID (theme.random ());
		}
		public override string [] getAccessories (int avatarID)
		{
			// Ids with no entry get an empty array.
			if (accessories.ContainsKey (avatarID))
				return accessories [avatarID];
			return new string [0];
		}
		private int getHair (int avatarID)
		{
			// Indexed by offset from the theme start, e.g. 1003 reads hair[2]. The array needs one
			// entry per id in the theme, nine here.
			return hair [avatarID - theme.start];
		}
	}
	#endregion
	// ---------------------------------
	#region Database
	private static NormalMaleSetting normalMaleSetting;
	private static NormalFemaleSetting normalFemaleSetting;
	private static SpecialSetting specialMaleSetting;
	private static SpecialSetting specialFemaleSetting;

	private static SettingBase [,] settings;

	static PeopleAtlasDatabase ()
	{
		// Male and female normal sets share the skin colour range 0 to 7 but differ in their hair,
		// head and body ranges.
		normalMaleSetting = new NormalMaleSetting (new Interval (0, 7), new Interval (1, 20), new Interval (1, 9), new Interval (1, 60));
		normalFemaleSetting = new NormalFemaleSetting (new Interval (0, 7), new Interval (1, 15), new Interval (1, 10), new Interval (1, 55));
		Interval special = new Interval (1001, 1009);
		int [] specialHairs = { 1201, 1402, 1103, 1004, 1805, 1706, 1507, 1308, 1809 };
		Dictionary<int, string []> specialAccessories = new Dictionary<int, string []> ();
		specialAccessories.Add (1007, new string [] { "TurtleShell" });
		specialMaleSetting = new SpecialSetting (special, specialHairs, specialAccessories);
		specialFemaleSetting = new SpecialSetting (new Interval (2001, 2009), new int [] { 2701, 2202, 2403, 2004, 2505, 2406, 2107, 2008, 2109 }, new Dictionary<int, string []> { });
		// The row is (int)gender, and row 0 is null because Gender starts at 1. Column 0 holds the
		// normal setting and column 1 the special one.
		settings = new SettingBase [,] { { null, null }, { normalMaleSetting, specialMaleSetting }, { normalFemaleSetting, specialFemaleSetting } }; 
	}

	/// <summary>
	/// 將性別與“是否特殊造型”兩個條件作為索引查表，並回傳好對資料。
	/// </summary>
	/// <param name="gender">性別。</param>
	/// <param name="isSpecial">是否特殊造型。</param>
	/// <returns>符合條件的造型設定。</returns>
	public static SettingBase getSetting (People.Gender gender, bool isSpecial)
	{
		// A gender of 0 returns null. Values outside 0 to 2, such as -1 from a JSON default, throw
		// IndexOutOfRangeException.
		return settings [(int)gender, isSpecial ? 1 : 0];
	}

	/// <summary>
	/// 依性別查表，回傳一個「一般造型」的集合。
	/// </summary>
	/// <returns>一般造型的集合。</returns>
	/// <param name="gender">性別。</param>
	public static NormalSettingBase getNormalSetting (People.Gender gender)
	{
		// The table places a NormalSettingBase in column 0 for each gender, so this cast succeeds
		// for male and female.
		return getSetting (gender, false) as NormalSettingBase;
	}

	/// <summary>
	/// 依性別查表，回傳一個「特殊造型」的集合。
	/// </summary>
	/// <returns>特殊造型的集合。</returns>
	/// <param name="gender">性別。</param>
	public static SpecialSetting getSpecialSetting (People.Gender gender)
	{
		return getSetting (gender, true) as SpecialSetting;
	}
	#endregion

	/// <summary>
	/// 從資料庫中建立一個隨機的正常造型。
	/// </summary>
	/// <returns>人物造型資料。</returns>
	/// <param name="gender">性別。</param>
	public static People.Data.Avatar createRandomNormalAvatar (People.Gender gender)
	{
		return createAvatarByID (gender, 0);
	}

	/// <summary>
	/// 用指定的性別查出該性別的造型主體集合，再把其中的 head 造型 ID 指定為 avatarID。
	/// </summary>
	/// <returns>人物造型資料。</returns>
	/// <param name="gender">性別。</param>
	/// <param name="avatarID">針對一般造型，這並不具備指定造型 ID 的功能，而是要給特殊造型正確輸入值。</param>
	public static People.Data.Avatar createAvatarByID (People.Gender gender, int avatarID)
	{
		// Any positive id selects the special generator, even a small one, e.g. 5 for a male is
		// clamped to 1001. An id of 0 or below rolls a random normal avatar.
		return getSetting (gender, avatarID > 0).createAvatarByID (avatarID);
	}

	/// <summary>
	/// 用指定的性別查出該性別的造型主體集合，再看裡面有沒有某造型 ID ，如果有則採用其中預設的飾品，否則回傳空陣列。
	/// </summary>
	/// <returns>飾品名稱陣列。</returns>
	/// <param name="gender">性別。</param>
	/// <param name="avatarID">指定造型 ID。</param>
	public static string [] getAccessoriesByID (People.Gender gender, int avatarID)
	{
		// Normal settings and unknown special ids return an empty array.
		return getSetting (gender, avatarID > 0).getAccessories (avatarID);
	}
}
