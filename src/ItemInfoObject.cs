using System;
using LitJson;

/// <summary>
/// An amount of one item type: a currency, a resource or a backpack item (see
/// DatabaseManager.ItemType). probability is the chance of a possible reward, 1 for a sure one.
/// </summary>
[Serializable]
public class ItemInfoObject
{
    public int type;
    public int amount;
    public float probability;

    public ItemInfoObject()
    {
        init(Database.INVALID, 0, Database.NORMAL_MULTIPLIER);
    }

    public ItemInfoObject(int type, int amount)
    {
        init(type, amount, Database.NORMAL_MULTIPLIER);
    }

    public ItemInfoObject(int type, int amount, float probability)
    {
        init(type, amount, probability);
    }

    public ItemInfoObject(ItemInfoObject other)
    {
        init(other.type, other.amount, other.probability);
    }

    public ItemInfoObject(JsonData json)
    {
        init(json.Int("type", Database.INVALID),
             json.Int("amount", 0),
             json.Float("probability", Database.NORMAL_MULTIPLIER));
    }

    void init(int type, int amount, float probability)
    {
        this.type = type;
        this.amount = amount;
        this.probability = probability;
    }

    /// <summary>
    /// Writes the keys the JSON constructor reads.
    /// </summary>
    public JsonData ToObject()
    {
        JsonData json = new JsonData();
        json["type"] = type;
        json["amount"] = amount;
        json["probability"] = (double)probability;
        return json;
    }

    /// <summary>
    /// Adds the amount (negative to take it away) to the tribe: currencies and resources to their
    /// counters, every other item to the backpack, where an entry that reaches 0 is removed.
    /// Recipes and skins are kept by DatabaseManager and are not handled here.
    /// </summary>
    public void addToTribe(TribalInfoObject tribe)
    {
        switch ((DatabaseManager.ItemType)type)
        {
            case DatabaseManager.ItemType.coin: tribe.coin += amount; return;
            case DatabaseManager.ItemType.soulGem: tribe.soulGem += amount; return;
            case DatabaseManager.ItemType.summonPoint: tribe.summonPoint += amount; return;
            case DatabaseManager.ItemType.friendlyPoint: tribe.friendlyPoint += amount; return;
            case DatabaseManager.ItemType.exp: tribe.tribalExp += amount; return;
            case DatabaseManager.ItemType.clover: tribe.clover += amount; return;
            case DatabaseManager.ItemType.summonGem: tribe.summonGem += amount; return;
            case DatabaseManager.ItemType.freebieToken: tribe.freebieToken += amount; return;
            case DatabaseManager.ItemType.hocPoint: tribe.hocPoint += amount; return;
            case DatabaseManager.ItemType.meat: tribe.meat += amount; return;
            case DatabaseManager.ItemType.grass: tribe.grass += amount; return;
            case DatabaseManager.ItemType.fish: tribe.fish += amount; return;
            case DatabaseManager.ItemType.shell: tribe.shell += amount; return;
            case DatabaseManager.ItemType.wood: tribe.wood += amount; return;
            case DatabaseManager.ItemType.stone: tribe.stone += amount; return;
            case DatabaseManager.ItemType.honey: tribe.honey += amount; return;
            case DatabaseManager.ItemType.rank: tribe.rank += amount; return;
            case DatabaseManager.ItemType.nationWarScore:
            case DatabaseManager.ItemType.dailyIncome:
                // kept by the server only
                return;
        }

        ItemInfoObject owned = tribe.backpack.Find(x => x.type == type);
        if (owned == null)
        {
            if (amount > 0)
                tribe.backpack.Add(new ItemInfoObject(type, amount));
            return;
        }
        owned.amount += amount;
        if (owned.amount <= 0)
            tribe.backpack.Remove(owned);
    }
}
