/*
 * Runs ads through a lazily created, lock-guarded singleton whose constructor reads a
 * DatabaseManager from the scene object named Database. checkAd chooses the first ready IAdWrapper
 * and applies the play-count and interval limits stored in that DatabaseManager. playAd uses the
 * wrapper checkAd chose. The start and end handlers mute and restore audio, record the play, save
 * member data and raise the public events.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class AdManager {
	private DatabaseManager dbm;

	private bool isBGMopen = false;
	private bool isSFXopen = false;

	private AdManager(){
		init();
	}

	#region single
	private static AdManager adInstance;
	private static readonly object m_lock = new object();
	public static AdManager Instance {
		get{
			if(adInstance == null){
				lock (m_lock){
					if(adInstance == null){
						adInstance = new AdManager();
					}
				}
			}
			return adInstance;
		}
	}
	#endregion

    #region event
    public event Action onAdStartedEvent;
    public event Action onAdEndedEvent;
    #endregion

    public void init(){
        Debug.Log("adManager init()");
        dbm = GameObject.Find("Database").GetComponent<DatabaseManager>();

        wrappers.Clear();

        wrappers.ForEach(w => {
            w.init();
            w.onStartEvent += onStartedEvent;
            w.onEndedEvent += onEndedEvent;
        });
	}

	private List<IAdWrapper> wrappers = new List<IAdWrapper>();

	private int currentWrapperIndex = -1;
	public bool checkAd(){
		bool isReady = false;
		// Picks the first ready wrapper in list order and remembers its index for playAd. With
		// none ready, it returns false before reading any limits.
		for(int i = 0; i < wrappers.Count; i++){
			if(wrappers[i].isReady()){
				isReady = true;
				currentWrapperIndex = i;
				break;
			}
		}
		Debug.LogFormat("checkAd index:{0}", currentWrapperIndex);

		if(!isReady){
			return false;
		}

		bool isEnoughCount = false;
		bool isEnoughInterval = false;

		if(dbm.adPlayCount < dbm.adPlayCountLimit){
			isEnoughCount = true;
		}
		// Requires strictly more than adPlayInterval since the last play. For example, with now
		// 1000, timestamp 900 and interval 60 the gap is 100, so this passes. If the count is also
		// 2 against a limit of 3, checkAd returns true.
		if(DatabaseManager.now - dbm.adPlayTimestamp > dbm.adPlayInterval){
			isEnoughInterval = true;
		}

		Debug.LogFormat("isEnoughCount:{0}, isEnoughInterval:{1}", isEnoughCount, isEnoughInterval);

		return isEnoughCount && isEnoughInterval;
	}

	public void playAd(){
		if(currentWrapperIndex != -1){
			wrappers[currentWrapperIndex].playAd();
		}
	}

	private void updateAdPlayInfo(){
		dbm.updateMemberData();
	}

    #region delegate
    public void onStartedEvent() {
        Debug.Log("onAdStartedEvent");
        // Turns off only the settings that are on and flags them, so onEndedEvent restores just
        // those and leaves a setting the player had off untouched.
        if (dbm.gameSettings.bgm) {
            dbm.gameSettings.bgm = false;
            isBGMopen = true;
        }

        if (dbm.gameSettings.sfx) {
            dbm.gameSettings.sfx = false;
            isSFXopen = true;
        }

        if (onAdStartedEvent != null) {
            onAdStartedEvent();
        }
    }

    public void onEndedEvent() {
        Debug.Log("onEndedEvent");

        // Clearing the index makes playAd do nothing until checkAd runs again. The count and
        // timestamp set next feed checkAd's limits before updateAdPlayInfo saves them.
        currentWrapperIndex = -1;


        dbm.adPlayCount++;
        dbm.adPlayTimestamp = DatabaseManager.now;

        if (isBGMopen) {
            dbm.gameSettings.bgm = true;
            isBGMopen = false;
        }

        if (isSFXopen) {
            dbm.gameSettings.sfx = true;
            isSFXopen = false;
        }

        updateAdPlayInfo();

        if (onAdEndedEvent != null) {
            onAdEndedEvent();
        }
    }
    #endregion
}
