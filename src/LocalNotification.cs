/*
 * Wraps an Android Java notification plugin in two static calls: one schedules a notification by
 * id, the other cancels ids 1 to 7.
 */
using UnityEngine;


class LocalNotification : MonoBehaviour {
	
	static string fullClassName = "net.agasper.unitynotification.UnityNotificationManager";
	static string unityClass = "com.lorrozo.gamefirstsdk.LorroZoActivity";
	
	public static void sendNotification(int id, long delay, string title, string message)
	{
		
		AndroidJavaClass notification = new AndroidJavaClass(fullClassName);
		
		if (notification != null)
		{
			// The delay is multiplied by 1000 before the call; Notifier passes it in seconds.
			notification.CallStatic("SetNotification",id, unityClass,delay*1000, title, message, message, 1, 1, 0, "app_icon", "gcm_logo", 0);
		}
		
	}
	
	public static void cancelAllNotification(){
		
		AndroidJavaClass notification = new AndroidJavaClass(fullClassName);
		
		if (notification != null)
		{
			for(int i=1; i<8; i++)
			{ 
				notification.CallStatic("CancelNotification", i);
			}
		}
		
	}
}
