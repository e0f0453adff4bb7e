/// <summary>
/// House profit types beyond DatabaseManager.ProfitType (1-7); counterattack houses get no
/// minimap icon.
/// </summary>
public enum HouseProfitType
{
    COUNTERATTACK = 8
}
