/// <summary>
/// Modes of the villager status dialog; None is the plain mode, in which equipment may change.
/// </summary>
public static class enumVillagerStatusDialogType
{
    public const VillagerStatusDialog.PeopleStatus None = VillagerStatusDialog.PeopleStatus.idle;
}
