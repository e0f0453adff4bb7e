/*
 * Pairs an id with an exp value, set once through init from plain arguments or from the JSON keys
 * id and exp; the private setters keep the pair read-only outside the class.
 */
using System;
using LitJson;

[Serializable]
public class EventExpInfoObject
{
    public int id { get; private set; }
    public int exp { get; private set; }

    public EventExpInfoObject()
    {
    }

    public EventExpInfoObject(int id, int exp)
    {
        init(id, exp);
    }

    public EventExpInfoObject(JsonData json)
    {
        init(JsonToValue.Int(json, "id"), JsonToValue.Int(json, "exp"));
    }

    void init(int id, int exp)
    {
        this.id = id;
        this.exp = exp;
    }
}
