using System;
using LitJson;

/// <summary>
/// One black market offer: the item, its price (resourceType, resourceAmount) with the discount
/// taken off, and whether it was bought. fieldID is its place in the market.
/// </summary>
[Serializable]
public class MarketItemInfoObject
{
	public int fieldID;
	public ItemInfoObject item;
	public int resourceType;
	public int resourceAmount;
	/// <summary>Fraction taken off the price, e.g. 0.25.</summary>
	public float discount;
	public bool bought;

	public MarketItemInfoObject(JsonData json)
	{
		fieldID = json.Int("fieldID", Database.INVALID);
		item = new ItemInfoObject(json.Int("itemId", Database.INVALID), json.Int("amount", 0));
		resourceType = json.Int("resourceType", Database.INVALID);
		resourceAmount = json.Int("resourceAmount", 0);
		discount = json.Float("discount", 0f);
		bought = json.Bool("bought", false);
	}
}
