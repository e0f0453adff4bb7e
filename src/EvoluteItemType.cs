/// <summary>
/// The relic kinds an evolution needs (item types 11-15); enumMax is their count.
/// </summary>
public enum EvoluteItemType
{
    enumMax = 5
}
