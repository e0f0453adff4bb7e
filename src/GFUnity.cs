/*
 * Receives string results from native code on a MonoBehaviour, parses them and stores the values
 * on the GFManager singleton. It then calls the matching GFManager finish method. Login results
 * arrive as pipe-separated text, while token info and Facebook data arrive as JSON. The Facebook
 * handlers swallow JSON parse errors and still report.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using LitJson;

public class GFUnity : MonoBehaviour {
    /// <summary>
    /// These values match the first field of a login result: 0 success, 1 fail, 2 cancel.
    /// </summary>
    private enum status{
        success = 0,
        fail,
        cancel,
    }

    // callback
    public void loginCallback(string result) {
        Debug.Log("GFUnity@loginCallback: " + result);
        // Expects "status|token"; for example, "0|abc" stores token abc and reports 0. For a
        // non-zero status only the first field is read, so the token part may be absent.
        string[] vals = result.Split('|');
        int resultStatus = int.Parse(vals[0]);
        if(resultStatus == (int)status.success){
            GFManager.Instance.token = vals[1];
        }
        GFManager.Instance.loginFinish(resultStatus);
    }

    public void exitBindCallback(string result){
        Debug.Log("GFUnity@exitBindCallback");
        GFManager.Instance.exitBindFinish();
    }

    public void checkBindCallback(string result){
        // Only the exact string "1" counts as success; anything else, including an empty string,
        // reports false.
        bool isSuccess = (result.Equals("1"));
        Debug.Log("GFUnity@checkBindCallback");
        GFManager.Instance.checkBindFinish(isSuccess);
    }

    public void getTokenInfoCallBack(string status){
        JsonData jd = JsonMapper.ToObject(status);
        GFManager.Instance.bindStatus = jd.Int("bind-status", -1);
        GFManager.Instance.puid = jd.String("puid", string.Empty);
        GFManager.Instance.srcSrc = jd.String("srcSrc", string.Empty);
        GFManager.Instance.srcSrcuid = jd.String("srcSrcuid", string.Empty);
        GFManager.Instance.targetSrc = jd.String("targetSrc", string.Empty);
        GFManager.Instance.targetSrcuid= jd.String("targetSrcuid", string.Empty);
        Debug.LogFormat("puid:{0}", GFManager.Instance.puid);
        Debug.LogFormat("bindStatus:{0}", GFManager.Instance.bindStatus);
        Debug.LogFormat("srcSrc:{0}", GFManager.Instance.srcSrc);
        Debug.LogFormat("srcSrcuid:{0}", GFManager.Instance.srcSrcuid);
        Debug.LogFormat("targetSrc:{0}", GFManager.Instance.targetSrc);
        Debug.LogFormat("targetSrcuid:{0}", GFManager.Instance.targetSrcuid);
        // Runs only after all six fields are stored, so the finish handler sees the complete token
        // info.
        GFManager.Instance.getTokenInfoFinish();
    }

    public void getFBProfileCallback(string jsonStr){
        string id = string.Empty;
        string userName = string.Empty;
        string imgUrl = string.Empty;
        try{
            JsonData jd = JsonMapper.ToObject(jsonStr);
            // The IDictionary cast lets Contains test for the key. Without "datas", or on a parse
            // error, the profile is built from empty strings.
            if(((IDictionary)jd).Contains("datas")){
                id = jd["datas"].String("id", string.Empty);
                userName = jd["datas"].String("name", string.Empty);
                imgUrl = jd["datas"].String("imgUrl", string.Empty);
            }
        }catch(JsonException) {
        }

        FBInfoObject fbInfo = new FBInfoObject(id, userName, imgUrl);
        GFManager.Instance.getFBProfileFinish(fbInfo);
    }

    public void getFBFriendListCallback(string jsonStr){
        List<FBInfoObject> fbList = new List<FBInfoObject>();
        try{
            JsonData jd = JsonMapper.ToObject(jsonStr);
            if(((IDictionary)jd).Contains("datas")){
                int amount = jd["datas"].Count;
                // Each element of the datas array becomes one FBInfoObject, in order. If parsing
                // throws partway through, the entries already added are still reported.
                for(int i = 0; i < amount; i++){
                    FBInfoObject fbInfo = new FBInfoObject(jd["datas"][i].String("id", string.Empty)
                                                            , jd["datas"][i].String("name", string.Empty)
                                                            , jd["datas"][i].String("imgUrl", string.Empty));
                    fbList.Add(fbInfo);
                }
            }
        }catch(JsonException) {
        }
        GFManager.Instance.getFBFriendListFinish(fbList);
    }
}
