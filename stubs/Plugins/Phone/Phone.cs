// Stand-in for the phone's side that the game reaches through AndroidJavaClass: the publisher SDK's
// activity (the sign-in service), the local notification scheduler and the offer wall.
// The host calls Phone.install() once at start to register them with the engine stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class Phone
{
    /// <summary>Every call the game made to the phone's side, e.g. "trackPatchFinished 1.0.2", in order.</summary>
    public static readonly List<string> calls = new List<string>();

    /// <summary>Local notifications scheduled and not cancelled, by id.</summary>
    public static readonly Dictionary<int, ScheduledNotification> notifications = new Dictionary<int, ScheduledNotification>();

    static string device;

    /// <summary>
    /// This device's id, kept in the file "device-id" under the data folder; a host may set another
    /// before sign-in to act as a different phone.
    /// </summary>
    public static string deviceId
    {
        get
        {
            if (device == null)
            {
                string path = Path.Combine(Application.persistentDataPath, "device-id");
                if (File.Exists(path))
                    device = File.ReadAllText(path).Trim();
                if (string.IsNullOrEmpty(device))
                {
                    device = Guid.NewGuid().ToString("N");
                    Directory.CreateDirectory(Application.persistentDataPath);
                    File.WriteAllText(path, device);
                }
            }
            return device;
        }
        set { device = value; }
    }

    /// <summary>The sign-in token made for this device, as the game sends it to its server.</summary>
    public static string token
    {
        get { return "device." + deviceId; }
    }

    public static void install()
    {
        AndroidJavaClass.register("com.unity3d.player.UnityPlayer", new UnityPlayer());
        AndroidJavaClass.register("net.agasper.unitynotification.UnityNotificationManager", new NotificationManager());
        AndroidJavaClass.register("com.freemycard.FreeMyCard_Unity", new OfferWall());
    }

    static void record(string method, object[] args)
    {
        calls.Add(args.Length == 0 ? method : method + " " + string.Join(" ", Array.ConvertAll(args, a => Convert.ToString(a))));
    }

    public class ScheduledNotification
    {
        public long delayMs;
        public string title, message;
    }

    abstract class JavaSide : IJavaSide
    {
        public abstract object call(string method, object[] args);
        public virtual object get(string field) { return null; }
        public virtual void set(string field, object value) { }
    }

    class UnityPlayer : JavaSide
    {
        readonly SdkActivity activity = new SdkActivity();

        public override object call(string method, object[] args) { return null; }

        public override object get(string field)
        {
            return field == "currentActivity" ? activity : null;
        }
    }

    /// <summary>
    /// The publisher SDK's activity: signs this device in as a guest with its token, answering on the
    /// GFUnity object's callbacks; offers no account binding and no Facebook link.
    /// </summary>
    class SdkActivity : JavaSide
    {
        const string callbacks = "GFUnity";

        public override object call(string method, object[] args)
        {
            record(method, args);
            switch (method)
            {
                case "login":
                    AndroidJavaClass.UnitySendMessage(callbacks, "loginCallback", "0|" + token);
                    return null;
                case "checkBind":
                    AndroidJavaClass.UnitySendMessage(callbacks, "checkBindCallback", "0");
                    return null;
                case "isShowBindingPage":
                    return false;
                case "bind":
                    // No binding page to show: it closes at once.
                    AndroidJavaClass.UnitySendMessage(callbacks, "exitBindCallback", string.Empty);
                    return null;
                case "getLastTokenStatus":
                    AndroidJavaClass.UnitySendMessage(callbacks, "getTokenInfoCallBack",
                        "{\"bind-status\":0,\"puid\":\"" + deviceId + "\",\"srcSrc\":\"GUEST\",\"srcSrcuid\":\"" + deviceId
                        + "\",\"targetSrc\":\"\",\"targetSrcuid\":\"\"}");
                    return null;
                case "getFBProfile":
                    AndroidJavaClass.UnitySendMessage(callbacks, "getFBProfileCallback", "{}");
                    return null;
                case "getFBFriendList":
                    AndroidJavaClass.UnitySendMessage(callbacks, "getFBFriendListCallback", "{}");
                    return null;
                case "checkPermission":
                    return true;
                default:
                    // init, log, the track calls, onMissionCompleted, openFBInvite: recorded only.
                    return null;
            }
        }
    }

    class NotificationManager : JavaSide
    {
        public override object call(string method, object[] args)
        {
            record(method, args);
            switch (method)
            {
                case "SetNotification":
                    // id, activity class, delay in ms, title, message, ...
                    notifications[Convert.ToInt32(args[0])] = new ScheduledNotification
                    {
                        delayMs = Convert.ToInt64(args[2]),
                        title = Convert.ToString(args[3]),
                        message = Convert.ToString(args[4]),
                    };
                    break;
                case "CancelNotification":
                    notifications.Remove(Convert.ToInt32(args[0]));
                    break;
            }
            return null;
        }
    }

    /// <summary>The offer wall: reachable, with no offers, so no mission is ever credited.</summary>
    class OfferWall : JavaSide
    {
        public override object call(string method, object[] args)
        {
            record(method, args);
            switch (method)
            {
                case "testConnection":
                    AndroidJavaClass.UnitySendMessage("FreeMyCard_SDK_Plugin", "ConnectSuccess", "connected");
                    break;
                case "Unity_Connect_To_FreeMyCard":
                    // mission key, security key, debugger flag, the answering object's name
                    AndroidJavaClass.UnitySendMessage(Convert.ToString(args[3]), "ConnectFailure", "no offers");
                    break;
            }
            return null;
        }
    }
}
