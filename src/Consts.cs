/// <summary>
/// Shared numeric constants.
/// </summary>
public static class Consts
{
    public const int VALUE_ONE = 1;
}
