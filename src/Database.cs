/// <summary>
/// Fallback values used when server JSON lacks a key.
/// </summary>
public static class Database
{
    public const int INVALID = -1;
    public const float NORMAL_MULTIPLIER = 1f;
    public const bool NORMAL_BOOLEAN = false;
}
