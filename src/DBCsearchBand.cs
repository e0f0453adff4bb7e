/*
 * Searches for bands by short name and stores the matches through dbm.setSearchGuildList. The
 * extension queues the command and waits until it is completed. When a successful search finds
 * nothing, execute clears dbm.searchGuildList and shows a "not found" dialog itself.
 */
using System;
using System.Collections;

[APItype.RequestingData]
public static class DBCsearchBandExt {
    public static IEnumerator searchBand(this DatabaseManager dbm, string tagName) {
        DBCsearchBand searchBand = new DBCsearchBand(dbm, tagName);
        dbm.commandQueue.push(searchBand);

        while(searchBand.executing != DBCommandBase.Status.completed) {
            yield return null;
        }
    }
}

public class DBCsearchBand : DBCommandBase {
    /// <summary>
    /// Kept so the not-found dialog can show the searched text.
    /// </summary>
    private string tagName;

    public DBCsearchBand(DatabaseManager dbm, string tagName)
        :base(dbm) {
        priority = 100;
        targetAPI = "BandAction/searchBand";
        apiDebugCode = "SRBD";

        this.tagName = tagName;
        data["shortName"] = tagName;
    }

    public override IEnumerator execute() {
        executing = Status.executing;

        // request server
        yield return dbm.StartCoroutine(send());

        // handle result
        if (result.isSuccess) {
            // A present but empty "bandList" is treated the same as a missing one.
            if(((IDictionary)result.data).Contains("bandList") && result.data["bandList"].Count > 0){
               dbm.setSearchGuildList( result.data["bandList"] );
            }else{
                // Cleared so stale results are not shown beside the not-found message.
                dbm.searchGuildList.Clear();
                // The command stays executing until this dialog closes, so the caller's wait
                // includes it; the localized text is formatted with the search term.
                yield return dbm.StartCoroutine(SystemDialog.confirmDialog(string.Format( dbm.localeString("dialogs", "guildRecommand", "guildNoFound"), tagName), string.Empty));
            }
        }
        executing = Status.completed;
    }
}
