/*
 * Pairs a dinoId with an amount, taken from arguments or from JSON keys of the same names; it has
 * no parameterless constructor and is not marked Serializable.
 */
using LitJson;

public class GuildCloseBoxItemInfoObjec
{
    public int dinoId;
    public int amount;

    public GuildCloseBoxItemInfoObjec(int dinoId, int amount)
    {
        init(dinoId, amount);
    }
    
    public GuildCloseBoxItemInfoObjec(JsonData json)
    {
        init(JsonToValue.Int(json, "dinoId"), JsonToValue.Int(json, "amount"));
    }
    
    void init(int dinoId, int amount)
    {
        this.dinoId = dinoId;
        this.amount = amount;
    }
}
