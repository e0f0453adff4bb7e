/*
 * Tracks the production state of one item by id: whether it is producing and when production
 * began. ToObject writes the same keys that the JSON constructor reads, so an object can
 * round-trip through JSON. Unlike most neighbouring classes, its fields are public and writable.
 */
using System;
using System.Collections.Generic;
using LitJson;

[Serializable]
public class EvoItemProductionInfo
{
    public int id;
    public bool isInProduction;
    public long startProductionTime;

    public EvoItemProductionInfo()
    {
    }
    
    public EvoItemProductionInfo(int id, bool isInProduction, long startProductionTime)
    {
        init(id, isInProduction, startProductionTime);
    }
    
    public EvoItemProductionInfo(JsonData json)
    {
        init(JsonToValue.Int(json, "id"), JsonToValue.Bool(json, "producting"), JsonToValue.Long(json, "startTime"));
    }
    
    void init(int id, bool isInProduction, long startProductionTime)
    {
        this.id = id;
        this.isInProduction = isInProduction;
        this.startProductionTime = startProductionTime;
    }
    
    public JsonData ToObject()
    {
        Dictionary<string, object> obj = new Dictionary<string, object>();
        obj.Add("id", id);
        obj.Add("producting", isInProduction);
        obj.Add("startTime", startProductionTime);
        // Serializes the dictionary to a JSON string and parses that string again to get a
        // JsonData tree.
        return JsonMapper.ToObject(new JsonReader(JsonMapper.ToJson(obj)));
    }
}
