using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// One shop product: its store id, its price (real money for soul gem packs, soul gems for coin
/// packs) and what it gives.
/// </summary>
[Serializable]
public class CashItemInfoObject
{
	/// <summary>
	/// What a product gives of one item type: offer normally, first on the first purchase, and
	/// original, the amount before any bonus.
	/// </summary>
	[Serializable]
	public class CashGift
	{
		public int type;
		public int original;
		public int offer;
		public int first;

		public CashGift(JsonData json)
		{
			type = json.Int("type", Database.INVALID);
			offer = json.Int("offer", 0);
			original = json.Int("original", offer);
			first = json.Int("first", offer);
		}
	}

	public string itemId;
	public float amount;
	public List<CashGift> gifts = new List<CashGift>();

	public CashItemInfoObject(JsonData json)
	{
		itemId = json.String("itemId", string.Empty);
		amount = json.Float("amount", 0f);
		if (json.Contains("gifts"))
		{
			for (int i = 0; i < json["gifts"].Count; i++)
				gifts.Add(new CashGift(json["gifts"][i]));
		}
	}
}
