/*
 * Sends GameAnalytics events from static methods. Tutorial start and completion are progression
 * events under "Tutorial" with the id as text. Every other method sends a design event whose id
 * joins a fixed category and its arguments with colons, e.g. gachaEvent("a", "b") sends
 * "Gacha:a:b".
 */
using GameAnalyticsSDK;

public class AnalyticsManager {
	public AnalyticsManager () {
	    
	}

	public static void startTutorialEvent(int tutorialId){
		GameAnalytics.NewProgressionEvent (GA_Progression.GAProgressionStatus.GAProgressionStatusStart, "Tutorial", tutorialId.ToString ());
	}

	public static void endTutorialEvent(int tutorialId){
		GameAnalytics.NewProgressionEvent (GA_Progression.GAProgressionStatus.GAProgressionStatusComplete, "Tutorial", tutorialId.ToString ());
	}

	public static void gachaEvent(string type, string subType){
		GameAnalytics.NewDesignEvent (string.Format("Gacha:{0}:{1}", type, subType));
	}

	public static void facebookEvent(string type){
		GameAnalytics.NewDesignEvent (string.Format("Facebook:{0}", type));
	}

	public static void depositEvent(string id){
		GameAnalytics.NewDesignEvent (string.Format("Deposit:{0}", id));
	}

	/// <summary>
	/// The two-argument overload adds a second part, so "Deposit:x" and "Deposit:x:y" are reported
	/// as different event ids.
	/// </summary>
	public static void depositEvent(string id, string type){
		GameAnalytics.NewDesignEvent (string.Format("Deposit:{0}:{1}", id, type));
	}

	public static void battleEvent(string type, string result){
		GameAnalytics.NewDesignEvent (string.Format("Battle:{0}:{1}", type, result));
	}

	public static void clickEvent(string type){
		GameAnalytics.NewDesignEvent (string.Format("Click:{0}", type));
	}

	public static void clickEvent(string type, string subType){
		GameAnalytics.NewDesignEvent (string.Format("Click:{0}:{1}", type, subType));
	}

	public static void levelUpEvent(string level){
		GameAnalytics.NewDesignEvent (string.Format("LevelUp:{0}", level));
	}
}
