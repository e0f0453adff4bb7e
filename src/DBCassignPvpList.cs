/*
 * Fetches the opponent setup for a versus-friend match. The constructor puts the friend's member
 * id in the request. After sending, execute rebuilds dbm.pvpSetInfoObject, enemyTribeInfo and
 * enemyGuildSummary from whichever keys the reply holds, so readers of dbm see all three replaced
 * together on each success.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

//サーバー上の味方のPVPリストをすべて取得する．
public class DBCassignPvpList : DBCommandBase {

    //Tribaが表示すべき味方の情報
    long fridendMemberId;

    public DBCassignPvpList(DatabaseManager dbm, long friendID) : base(dbm){
        priority = 100;
        targetAPI = "PvpAction/assignPvpList";
        apiDebugCode = "PAPL";
        //Friendタップ時のみ
        data["memberId"] = friendID;
        // Kept separately because execute needs the id again to look up the friend once the reply
        // arrives.
        fridendMemberId = friendID;

    }
    
    public override IEnumerator execute(){
        executing = Status.executing;
        yield return dbm.StartCoroutine(send());
        if(result.isSuccess){
            if(result.data.Contains("pvpSet")){//標準機能キャラを使う場合の設定
                dbm.pvpSetInfoObject = new  PvPSetInfoObject(result.data["pvpSet"]);
                dbm.pvpSetInfoObject.pvpMode = PvpModeSet.vsfriend;


                //FriendInfoObjectからインスタンス取得
                FriendInfoObject friendInfoObject = dbm.socialHub.useShowIdGetFriend((int)fridendMemberId);
                // The lookup casts the id to int. When no friend matches, the set keeps whatever
                // fbId and isFbFriend its constructor gave it.
                if (friendInfoObject != null) {
                    dbm.pvpSetInfoObject.fbId = friendInfoObject.fbId;
                    dbm.pvpSetInfoObject.isFbFriend = friendInfoObject.isFbFriend;
                }
            }else{//恐竜回収の場合は取得できない
                dbm.pvpSetInfoObject=null; 
            }
            if(result.data.Contains("tribal")){//敵部族情報の取得
                dbm.enemyTribeInfo = new TribalInfoObject(result.data["tribal"]);
            }else{
                dbm.enemyTribeInfo = null;
            }
            if(result.data.Contains("bandSummary")){//敵ギルド情報の取得
                dbm.enemyGuildSummary = new GuildSummaryInfoObject(result.data["bandSummary"]);
            }else{//操れる味方が見つからない場合
                // An absent bandSummary yields an empty summary object rather than null, so
                // readers of enemyGuildSummary need no null check.
                dbm.enemyGuildSummary = new GuildSummaryInfoObject();
            }
            // Rewards are filled and standings points zeroed only when both the set and the enemy
            // tribe arrived, so this mode reports 0 for both standings changes.
            if (dbm.pvpSetInfoObject!=null&&dbm.enemyTribeInfo != null) {
                PvPSetInfoObject.fillinRewards(dbm.pvpSetInfoObject);
                dbm.pvpSetInfoObject.winStandingsPoint=0;
                dbm.pvpSetInfoObject.loseStandingsPoint=0;
            }
        }else{
            // On failure none of the three dbm fields are touched; only the mailbox's defence
            // report is cleared.
            dbm.mailbox.clearDefenceReport();
        }

        executing = Status.completed;
        yield break;
    }
}
