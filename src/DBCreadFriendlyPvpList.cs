/*
 * Loads a friend's setup for a practice match. The extension queues the command, waits until it
 * completes and, on failure, shows the error and soft-restarts. On success execute replaces
 * dbm.pvpSetInfoObject, enemyTribeInfo and enemyGuildSummary from the reply, tagging the set as
 * practice and copying the friend's profile details onto it.
 */
using UnityEngine;
using System.Collections;

[APItype.RequestingData]
public static class DBCreadFriendlyPvpListExt{
    public static IEnumerator readFriendlyPvpList(this DatabaseManager dbm, long friendID){
        DBCreadFriendlyPvpList readFriendlyPvpList = new DBCreadFriendlyPvpList(dbm, friendID);
        dbm.commandQueue.push(readFriendlyPvpList);
        // execute sets completed whether the request succeeded or not, so this loop ends in both
        // cases.
        while(readFriendlyPvpList.executing != DBCommandBase.Status.completed){
            yield return null;
        }
        if (!readFriendlyPvpList.result.isSuccess) {
            yield return dbm.StartCoroutine(SystemDialog.confirmDialog (readFriendlyPvpList.getErrorMessage (), string.Empty));
            DatabaseManager.softRestart();
        }
    }
}

//Friend PvPOnly
//サーバー上の味方のPVPリストをすべて取得する．
//これでセットするのはpvpSetInfoObject
public class DBCreadFriendlyPvpList : DBCommandBase {

    //Tribaが表示すべき味方の情報
    long fridendMemberId;

    public DBCreadFriendlyPvpList(DatabaseManager dbm, long friendID) : base(dbm){
        priority = 100;
        targetAPI = "PvpAction/readFriendlyPvpList";
        apiDebugCode = "RDFP";
        data["memberId"] = friendID;
        // Stored so execute can look the friend up again once the reply arrives.
        fridendMemberId = friendID;
        
    }
    
    public override IEnumerator execute(){
        executing = Status.executing;
        yield return dbm.StartCoroutine(send());
        if(result.isSuccess){

            if(result.data.Contains("pvpSet")){//standard dino config
                dbm.pvpSetInfoObject = new  PvPSetInfoObject(result.data["pvpSet"]);
                dbm.pvpSetInfoObject.pvpMode = PvpModeSet.practice;
                // Friend details are only applied when the friend is found.
                FriendInfoObject friendInfoObject = dbm.socialHub.useShowIdGetFriend((int)fridendMemberId);
                if (friendInfoObject != null) {

                    string fbImage = friendInfoObject.fbImageURL;
                    dbm.pvpSetInfoObject.fbId = friendInfoObject.fbId;
                    dbm.pvpSetInfoObject.isFbFriend = friendInfoObject.isFbFriend;

                    // Only an image URL containing the https scheme replaces img; otherwise img
                    // keeps whatever the PvPSetInfoObject constructor set.
                    if (fbImage.Contains("https://"))
                    {
                        dbm.pvpSetInfoObject.img = fbImage;
                    }
                }
            }else{//恐竜回収の場合は取得できない
                dbm.pvpSetInfoObject=null; 
            }
            if(result.data.Contains("tribal")){//enemy tribe info.
                dbm.enemyTribeInfo = new TribalInfoObject(result.data["tribal"]);
            }else{
                dbm.enemyTribeInfo = null;
            }
            if(result.data.Contains("bandSummary")){//enemy band info
                dbm.enemyGuildSummary = new GuildSummaryInfoObject(result.data["bandSummary"]);
            }else{//操れる味方が見つからない場合
                // A missing bandSummary gives an empty summary rather than null.
                dbm.enemyGuildSummary = new GuildSummaryInfoObject();
            }
        }

        // No rewards are filled in for practice. On failure the three dbm fields keep their
        // previous values.
        executing = Status.completed;
        yield break;
    }
}
