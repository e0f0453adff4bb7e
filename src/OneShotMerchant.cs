/// <summary>
/// Holds one merchant offer: item ID, amount, cost and the resource type that pays for it.
/// </summary>
public class OneShotMerchant
{
	public int itemID;
	public int amount;
	public int cost;
	public int resourceType;

	public OneShotMerchant(int itemID, int amount, int cost, int resourceType)
	{
		this.itemID = itemID;
		this.amount = amount;
		this.cost = cost;
		this.resourceType = resourceType;
	}
}
