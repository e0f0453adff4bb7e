/// <summary>
/// Buff categories; None (by its name) matches any buff.
/// </summary>
public enum enumBuffCategory
{
    None
}
