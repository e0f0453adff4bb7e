/*
 * A lazily created singleton that sends game calls to a platform action chosen once at
 * construction and turns incoming results into C# events. Outgoing methods pass straight through
 * to that action. The Finish methods raise their matching event only when it has subscribers.
 * Building the instance also ensures a persistent GFUnity object exists.
 */
using System.Collections.Generic;
using UnityEngine;

public class GFManager
{
    private static GFManager _instance;
    public delegate void loginFinishDelegate(int status);
    public delegate void checkBindFinishDelegate(bool isShowBind);
    public delegate void exitBindFinishDelegate();
    public delegate void getFBFriendListDelegate(List<FBInfoObject> list);
    public delegate void getFBProfileDelegate(FBInfoObject fbInfoObject);
    public delegate void getTokenInfoFinishDelegate();
    public delegate void linkFBDelegate(FBInfoObject fbInfoObject, List<FBInfoObject> list);
    public event loginFinishDelegate loginFinishEvent;
    public event checkBindFinishDelegate checkBindFinishEvent;
    public event exitBindFinishDelegate exitBindFinishEvent;
    public event getTokenInfoFinishDelegate getTokenInfoFinishEvent;
    public event getFBProfileDelegate getFBProfileEvent;
    public event getFBFriendListDelegate getFBFriendListEvent;
    public event linkFBDelegate linkFBEvent;
    /// <summary>
    /// Fixed for the life of the singleton: GFAndroidAction on Android, GFiOSAction on iPhone, and
    /// the no-op base class on other platforms.
    /// </summary>
    private GFBaseAction action;
    public string token;
    public int bindStatus;
    public string pushToken = string.Empty;
    public string country = string.Empty;
    public string puid = string.Empty;
    public string srcSrc = string.Empty;
    public string srcSrcuid = string.Empty;
    public string targetSrc = string.Empty;
    public string targetSrcuid = string.Empty;
    private FBInfoObject fbInfo;
    /// <summary>
    /// Collects friends for linkFB. It is cleared when a new profile arrives, and the same list
    /// object is passed to linkFBEvent each time.
    /// </summary>
    private List<FBInfoObject> fbInfoList = new List<FBInfoObject>();

    private GFManager()
    {
        // Runs once, on the first read of Instance. The object is kept across scene loads, so
        // later lookups find it instead of creating another.
        GameObject obj = GameObject.Find("GFUnity");
        if (obj == null)
        {
            obj = new GameObject();
            obj.name = "GFUnity";
            obj.AddComponent<GFUnity>();
            GameObject.DontDestroyOnLoad(obj);
        }

        if (Application.platform == RuntimePlatform.Android)
        {
            action = new GFAndroidAction();
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            action = new GFiOSAction();
        }
        else
        {
            action = new GFBaseAction();
        }
    }
    private static object m_lock = new object();
    public static GFManager Instance
    {
        get
        {
            // The check runs outside the lock and again inside it. Only the first caller to take
            // the lock builds the instance, and later reads skip the lock entirely.
            if (_instance == null)
            {
                lock (m_lock)
                {
                    if (_instance == null)
                    {
                        _instance = new GFManager();
                    }
                }
            }

            return _instance;
        }
    }

    public void log(string log)
    {
        action.log(log);
    }

    public void init(string gameId)
    {
        action.init(gameId);
    }

    public void login()
    {
        action.login();
    }

    public bool isShowBindingPage()
    {
        return action.isShowBindingPage();
    }

    public void checkBind()
    {
        action.checkBind();
    }

    public void bind()
    {
        action.bind();
    }
    public void getLastTokenStatus()
    {
        action.getLastTokenStatus();
    }

    public void trackLogin()
    {
        action.trackLogin();
    }

	public void trackPatchFinished(string versionCode)
	{
		action.trackPatchFinished(versionCode);
	}

	public void trackCreateGameChar(string userId)
    {
        action.trackCreateGameChar(userId);
    }

    public void onMissionCompleted(string actionId)
    {
        action.onMissionCompleted(actionId);
    }

    public void getFBProfile()
    {
        action.getFBProfile();
    }

    public void getFBFriendList()
    {
        action.getFBFriendList();
    }

    public void openFBInvite()
    {
        action.openFBInvite();
    }

    public bool checkPermission(string permission)
    {
        return action.checkPermission(permission);
    }

    public void loginFinish(int status )
    {
        // With no subscribers, raising the event would throw a NullReferenceException; the other
        // Finish methods guard against this the same way.
        if (loginFinishEvent != null)
        {
            loginFinishEvent(status);
        }
    }

    public void checkBindFinish( bool isShowBind )
    {
        if (checkBindFinishEvent != null)
        {
           checkBindFinishEvent(isShowBind);
        }
    }

    public void exitBindFinish()
    {
        if (exitBindFinishEvent != null)
        {
            exitBindFinishEvent();
        }
    }

    public void getTokenInfoFinish()
    {
        if (getTokenInfoFinishEvent != null)
        {
            getTokenInfoFinishEvent();
        }
    }

    public void getFBProfileFinish( FBInfoObject info)
    {
        if (getFBProfileEvent != null)
        {
            getFBProfileEvent(info);
        }
    }

    public void getFBFriendListFinish(List<FBInfoObject> list)
    {
        if (getFBFriendListEvent != null)
        {
            getFBFriendListEvent(list);
        }
    }

    public void linkFB()
    {
        // The chain runs in order: subscribe, then request the profile. getFBProfileFinish
        // triggers getFBProfileAfterLink, which requests friends. getFBFriendListFinish then
        // triggers getFBFriendListAfterLink, which raises linkFBEvent.
        getFBProfileEvent += getFBProfileAfterLink;
        getFBProfile();
    }

    public void getFBProfileAfterLink(FBInfoObject fbInfo)
    {
        // Unsubscribing during the raise does not disturb the current invocation, which runs over
        // the delegate list as it stood when raised. It keeps later profile results from
        // restarting the chain.
        getFBProfileEvent -= getFBProfileAfterLink;

        this.fbInfo = fbInfo;
        fbInfoList.Clear();
        getFBFriendListEvent += getFBFriendListAfterLink;
        getFBFriendList();
    }

    public void getFBFriendListAfterLink(List<FBInfoObject> fbInfoList)
    {
        getFBFriendListEvent -= getFBFriendListAfterLink;

        // Appends to the field that was just cleared, not to the parameter of the same name.
        // linkFBEvent receives the stored profile together with this field.
        this.fbInfoList.AddRange(fbInfoList);

        if ( linkFBEvent != null )
        {
            linkFBEvent(fbInfo , this.fbInfoList );
        }
    }
}
