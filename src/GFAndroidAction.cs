/*
 * Android form of the action set. Each override gets the current activity from Unity's UnityPlayer
 * class and calls a Java method of the same name on it, passing any argument through unchanged.
 * isShowBindingPage and checkPermission return the activity's boolean result, and the other
 * methods return nothing to Unity. A new bridge class and a new activity reference are created on
 * every call, and nothing is cached between methods.
 */
using UnityEngine;

public class GFAndroidAction : GFBaseAction
{

    public override void log(string log)
    {
        Debug.Log("GFAndroidAction@log-->");
        // currentActivity is a static field of UnityPlayer. Call looks up a method named log that
        // takes one string on the activity object, so the activity class must define a method with
        // that name and signature.
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("log", log);
    }

    public override void init(string gameId)
    {
        Debug.Log("GFAndroidAction@init-->");
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        // gameId is forwarded as given. This class keeps no state, so calling init again simply
        // repeats the Java call.
        currentActivity.Call("init", gameId);
    }

    public override void login()
    {
        Debug.Log("GFAndroidAction@init-->");
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("login");
    }
    public override bool isShowBindingPage()
    {
        Debug.Log("GFAndroidAction@bind-->");
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        // The value comes straight from the activity. A Java exception raised by the call surfaces
        // here as an exception, not as a false result.
        return currentActivity.Call<bool>("isShowBindingPage");
    }

    public override void checkBind()
    {
        Debug.Log("GFAndroidAction@bind-->");
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("checkBind");
    }

    public override void bind()
    {
        Debug.Log("GFAndroidAction@bind-->");
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("bind");
    }

    public override void getLastTokenStatus()
    {
        Debug.Log("GFAndroidAction@getLastTokenStatus-->");
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("getLastTokenStatus");
    }

    public override void trackLogin()
    {
        Debug.Log("GFAndroidAction@bind-->");
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("trackLogin");
    }

	public override void trackPatchFinished(string versionCode)
	{
		Debug.Log("GFAndroidAction@bind-->");
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		currentActivity.Call("trackPatchFinished",versionCode);
	}

	public override void trackCreateGameChar(string userId)
    {
        Debug.Log("GFAndroidAction@bind-->");
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("trackCreateGameChar", userId);
    }

    public override void onMissionCompleted(string actionId)
    {
        // Two more bridge calls, made through checkPermission, run first. The mission is reported
        // only if both permissions are granted; otherwise the call is dropped with no log.
        if ( checkPermission("android.permission.READ_PHONE_STATE") == true && checkPermission("android.permission.WRITE_EXTERNAL_STORAGE") == true)
        {
            Debug.Log("onMissionCompleted@onMissionCompleted-->");
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            currentActivity.Call("onMissionCompleted", actionId);
        }
    }

    public override void getFBProfile()
    {
        Debug.Log("GFAndroidAction@getFBProfild-->");
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        // Returns nothing directly. GFManager.linkFB calls this method and getFBFriendList, then
        // waits for getFBProfileFinish and getFBFriendListFinish to raise its events.
        currentActivity.Call("getFBProfile");
    }

    public override void getFBFriendList()
    {
        Debug.Log("GFAndroidAction@getFBFriendList-->");
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("getFBFriendList");
    }

    public override void openFBInvite()
    {
        Debug.Log("GFAndroidAction@openFBInvite-->");
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("openFBInvite");
    }

    public override bool checkPermission(string permission)
    {
        Debug.Log("GFAndroidAction@checkPermission-->");
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        // Both GFManager.checkPermission and onMissionCompleted above rely on this method. The
        // permission is passed by its full Android name, for example
        // android.permission.READ_PHONE_STATE.
        return currentActivity.Call<bool>("checkPermission", permission );
    }
}
