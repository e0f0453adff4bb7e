/*
 * Wraps a static Java class reached through Unity's Android bridge. Start loads the class, and
 * both request methods call into it only after it has loaded, so calls made before Start do
 * nothing. ConnectSuccess and ConnectFailure only log the message they receive.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FreeMyCard_SDK_Plugin : MonoBehaviour
{
    private AndroidJavaClass FreeMyCardSDKClass;
    private String send_showDebugger = string.Empty;
    public String MissionKey = string.Empty;
    public String SecurityKey = string.Empty;
    public bool showDebugger = true;

    void Start()
    {
        FreeMyCardSDKClass = new AndroidJavaClass("com.freemycard.FreeMyCard_Unity");
    }

    public void ConnectSuccess(string message)
    {
        Debug.Log("HELLO UNITY SUCCESS!! " + message);
    }

    public void ConnectFailure(string message)
    {
        Debug.Log("HELLO UNITY FAIL!! " + message);
    }

    public void TestConnection()
    {
        if (FreeMyCardSDKClass != null)
        {
            FreeMyCardSDKClass.CallStatic("testConnection");
        }
    }

    public void SubmitMissionComplete()
    {
        if (showDebugger)
        {
            send_showDebugger = "true";
        }
        else {
            send_showDebugger = "false";
        }
        Debug.LogFormat("SubmitMissionComplete showDebugger:{0}", send_showDebugger);
        if (FreeMyCardSDKClass != null)
        {
            // The debug flag goes across as the text "true" or "false". The last argument is this
            // class's type name, FreeMyCard_SDK_Plugin.
            FreeMyCardSDKClass.CallStatic("Unity_Connect_To_FreeMyCard", MissionKey, SecurityKey, send_showDebugger, GetType().ToString());
        }
    }
}
