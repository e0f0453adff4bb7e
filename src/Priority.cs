/// <summary>
/// Command priorities. The queue runs the lowest number first; below 100 a command starts at
/// once, below DBCommandBase.loginOptPriority its errors are handled as pre-login ones.
/// </summary>
public static class Priority
{
    public const int versionCheck = DBCommandBase.connectOptPriority;
    public const int authentication = 1;
    public const int update = 2;
    public const int login = 5;
    public const int logout = DBCommandBase.loginOptPriority;
    public const int updateName = DBCommandBase.loginOptPriority;
    public const int High = 50;
    public const int materialChange = DBCommandBase.tribalOptPriority;
    public const int senBlackMarketInfo = DBCommandBase.tribalOptPriority;
}
