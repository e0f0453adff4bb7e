/*
 * Keeps one handler object alive across scenes and uses it to drive a companion plugin object that
 * sends mission-completion and connection-test requests. getRuntime finds or creates the handler.
 * init must run before the other two methods, because it finds or creates the plugin object and
 * copies the keys and the debug flag into it.
 */
using UnityEngine;
using UnityEngine.UI;

public class FreeMyCardHandler : MonoBehaviour
{
        
    private GameObject myCardInstance;
    private FreeMyCard_SDK_Plugin fmc;
    private string missionKey = "YOUR_MISSION_KEY";
    private string securityKey = "YOUR_SECURITY_KEY";
    
    /// <summary>
    /// The result is cached after the first lookup. If an object named FreeMyCardHandler already
    /// exists without this component, GetComponent returns null, the cache stays empty, and the
    /// next call searches again.
    /// </summary>
    private static FreeMyCardHandler currentRuntime = null;
    public static FreeMyCardHandler getRuntime()
    {
        if (currentRuntime == null)
        {
            GameObject GO = GameObject.Find("FreeMyCardHandler");
            if (GO == null)
            {
                GO = new GameObject();
                GO.name = "FreeMyCardHandler";
                GO.AddComponent<FreeMyCardHandler>();
                DontDestroyOnLoad(GO);
            }
            currentRuntime = GO.GetComponent<FreeMyCardHandler>();
        }
        return currentRuntime;
    }

	public void init()
    {
        Debug.LogFormat("missionKey:{0}", missionKey);

        myCardInstance = GameObject.Find("FreeMyCard_SDK_Plugin");
        if (myCardInstance == null)
        {
            myCardInstance = new GameObject();
            myCardInstance.name = "FreeMyCard_SDK_Plugin";
            myCardInstance.AddComponent<FreeMyCard_SDK_Plugin>();

            DontDestroyOnLoad(myCardInstance);
        }

        fmc = myCardInstance.GetComponent<FreeMyCard_SDK_Plugin>();
        fmc.MissionKey = missionKey;
        fmc.SecurityKey = securityKey;
        fmc.showDebugger = true;
    }

    public  void SubmitMissionComplete()
    {
        // Nothing is sent unless init has set fmc and GFManager reports both permissions as
        // granted.
        if (fmc != null && GFManager.Instance.checkPermission("android.permission.READ_PHONE_STATE") && GFManager.Instance.checkPermission("android.permission.WRITE_EXTERNAL_STORAGE") )
        {
            fmc.SubmitMissionComplete();
        } 
    }

    public void testConnection()
    {
        if (fmc != null)
        {
            fmc.TestConnection();
        }
    }
}
