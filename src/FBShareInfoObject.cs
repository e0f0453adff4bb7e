/*
 * Holds a type and an amount read from the JSON keys of the same names; unlike most of its
 * neighbours, it is not marked Serializable.
 */
using LitJson;

public class FBShareInfoObject
{
    public int type;
    public int amount;

    public FBShareInfoObject()
    {
    }

    public FBShareInfoObject(int type, int amount)
    {
        init(type, amount);
    }

    public FBShareInfoObject(JsonData json)
    {
        init(JsonToValue.Int(json, "type"), JsonToValue.Int(json, "amount"));
    }

    void init(int type, int amount)
    {
        this.type = type;
        this.amount = amount;
    }
}
