/*
 * Gives its UIGeneralHouse base an action that opens the guild dialogs at the recruit entry.
 */
using UnityEngine;

public class GuildRecruitCenter : UIGeneralHouse
{
    void Start()
    {
        base.initialize(()=>{WindowManager.getRuntime().open("guildDialogs", GuildDialogs.GuildDialogEntry.recruit, transform);});
    }
}
