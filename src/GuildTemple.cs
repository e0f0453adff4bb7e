/*
 * Opens the guild dialogs at the altar entry with root and false, and hands root, not this
 * transform, to the HouseBumper.
 */
using UnityEngine;

public class GuildTemple : UIGeneralHouse
{
    public Transform root;
    void Start()
    {
        base.initialize(()=>{WindowManager.getRuntime().open("guildDialogs", GuildDialogs.GuildDialogEntry.altar, root, false);});
        GetComponent<HouseBumper>().initialize(root);
    }
}
