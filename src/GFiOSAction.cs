/*
 * Gives GFBaseAction an iOS form. Native entry points are declared with DllImport("__Internal"),
 * which binds to code linked into the app binary itself, as iOS builds require. The overrides
 * return at once; isShowBindingPage reports false and checkPermission reports true for any
 * permission.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class GFiOSAction : GFBaseAction
{
    /// <summary>
    /// These signatures must match the native functions exactly, because marshalling follows them.
    /// </summary>
    [DllImport("__Internal")]
    private static extern void gfLog(string log);
  
    [DllImport("__Internal")]
    private static extern void gfInit(string gameId);
  
    [DllImport("__Internal")]
    private static extern void gfLogin();
  
    [DllImport("__Internal")]
    private static extern bool gfIsShowBindingPage();

    [DllImport("__Internal")]
    private static extern void gfCheckBind();

    [DllImport("__Internal")]
    private static extern void gfBind();

    [DllImport("__Internal")]
    private static extern void gfGetLastTokenStatus();

    [DllImport("__Internal")]
    private static extern void gfTrackLogin();

    [DllImport("__Internal")]
    private static extern void gfTrackPatchFinished(string versionCode);

    [DllImport("__Internal")]
    private static extern void gfTrackCreateGameChar(string userId);

    /// <summary>
    /// The native form takes a key as well as actionId, while the onMissionCompleted override
    /// receives only actionId.
    /// </summary>
    [DllImport("__Internal")]
    private static extern void gfOnMissionCompleted(string key, string actionId);

    [DllImport("__Internal")]
    private static extern void gfGetFBProfile();

    [DllImport("__Internal")]
    private static extern void gfGetFBFriendList();

      
    [DllImport("__Internal")]
    private static extern void gfOpenFBInvite();

    public override void log(string log)
    {
    }
  
    public override void init(string gameId)
    {
    }
  
    public override void login()
    {
    }
  
    public override bool isShowBindingPage()
    {
        return false;
    }

    public override void checkBind()
    {
    }

    public override void bind()
    {
    }

    public override void getLastTokenStatus()
    {
    }

    public override void trackLogin()
    {
    }

    public override void trackPatchFinished(string versionCode)
    {
    }

    public override void trackCreateGameChar(string userId)
    {
    }

    public override void onMissionCompleted(string actionId)
    {
    }

    public override void getFBProfile()
    {
    }

    public override void getFBFriendList()
    {
    }

    public override void openFBInvite()
    {
    }

    public override bool checkPermission(string permission)
    {
        return true;
    }
}
