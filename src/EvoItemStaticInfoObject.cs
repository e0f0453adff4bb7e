/*
 * Holds the fixed settings for producing one item: how many units a run yields, the resource type
 * and cost paid, the tribal level required and the production time. The JSON keys match the
 * property names one to one, and init is the only writer of the private setters.
 */
using System;
using LitJson;

[Serializable]
public class EvoItemStaticInfoObject
{
    public int id { get; private set; }
    public int amountPerProduction { get; private set; }
    public int resourceType { get; private set; }
    public int cost { get; private set; }
    public int tribalLv { get; private set; }
    /// <summary>
    /// This is a long, like the other time values in these classes, while the counts stay int.
    /// </summary>
    public long productTime { get; private set; }

    public EvoItemStaticInfoObject()
    {
    }
    
    public EvoItemStaticInfoObject(int id, int amountPerProduction, int resourceType, int cost, int tribalLv, long productTime)
    {
        init(id, amountPerProduction, resourceType, cost, tribalLv, productTime);
    }
    
    public EvoItemStaticInfoObject(JsonData json)
    {
        init(JsonToValue.Int(json, "id"), 
             JsonToValue.Int(json, "amountPerProduction"), 
             JsonToValue.Int(json, "resourceType"), 
             JsonToValue.Int(json, "cost"), 
             JsonToValue.Int(json, "tribalLv"), 
             JsonToValue.Long(json, "productTime"));
    }
    
    void init(int id, int amountPerProduction, int resourceType, int cost, int tribalLv,
              long productTime)
    {
        this.id = id;
        this.amountPerProduction = amountPerProduction;
        this.resourceType = resourceType;
        this.cost = cost;
        this.tribalLv = tribalLv;
        this.productTime = productTime;
    }
}
