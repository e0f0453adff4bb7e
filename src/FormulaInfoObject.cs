/*
 * Describes one formula: the product it makes, the ids of its ingredients, and the resource type
 * and cost to run it. The JSON constructor builds the product and the ingredient array first, then
 * hands everything to init, the only writer of the private setters.
 */
using System;
using LitJson;

[Serializable]
public class FormulaInfoObject
{
    public int formulaId { get; private set; }
    public ItemInfoObject product { get; private set; }
    public int[] ingredientsId { get; private set; }
    public int resourceType { get; private set; }
    public int cost { get; private set; }

    public FormulaInfoObject()
    {
    }
    
    public FormulaInfoObject(int formulaId, ItemInfoObject product, int[] ingredientsId, int resourceType, int cost)
    {
        init(formulaId, product, ingredientsId, resourceType, cost);
    }
    
    public FormulaInfoObject(JsonData json)
    {
        ItemInfoObject product = new ItemInfoObject();
        // Only itemId1 is checked. When it is absent, the product stays an empty ItemInfoObject
        // rather than null, and amount1 is read only when itemId1 exists.
        if (json.Contains("itemId1"))
        {
            product = new ItemInfoObject(JsonToValue.Int(json, "itemId1"), JsonToValue.Int(json, "amount1"),
                Consts.VALUE_ONE);
        }
        int[] ingredientsId = JsonToValue.IntArray(json, "ingredients");
        init(JsonToValue.Int(json, "id"), product, ingredientsId, JsonToValue.Int(json, "resourceType"),
            JsonToValue.Int(json, "cost"));
    }
    
    void init(int formulaId, ItemInfoObject product, int[] ingredientsId, int resourceType, int cost)
    {
        this.formulaId = formulaId;
        this.product = product;
        this.ingredientsId = ingredientsId;
        this.resourceType = resourceType;
        this.cost = cost;
    }
}
