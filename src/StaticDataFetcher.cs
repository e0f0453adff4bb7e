/*
 * Bootstraps a session from a scene. It ensures a persistent Database object with a
 * DatabaseManager, then runs version check, server selection, member lookup, login and a static
 * data download in strict order, each step waiting for the previous coroutine. The callbacks
 * passed to these steps are empty, so results are read from dbm afterwards.
 */
using UnityEngine;
using System;
using System.Collections;

public class StaticDataFetcher : MonoBehaviour {
	private DatabaseManager dbm;

	void Start () {
		GameObject obj = GameObject.Find("Database");
		if(obj == null) {
			obj = new GameObject();
			obj.name = "Database";
			obj.AddComponent<DatabaseManager>();
			// Only a newly created Database object is kept across scene loads; an existing one is
			// reused as found.
			DontDestroyOnLoad(obj);
		}
		dbm = obj.GetComponent<DatabaseManager>();
		dbm.initialize();
		StartCoroutine(quickLogin());
	}

	private IEnumerator quickLogin() {
		DBCommandBase.serverURL = GlobalSettings.proxy;

		yield return StartCoroutine(DBCversionCheckExt.versionCheck(dbm, GlobalSettings.version, (a)=>{}, (b)=>{}));

		GameServerInfoObject selectServerInfo = null;
		yield return StartCoroutine(DBCreadGameServerInfoExt.readGameServerInfo(dbm));
		selectServerInfo = dbm.gameServerList.Find(x => x.showId == dbm.hostServerShowID);
		// Falls back to the first server when the saved show id matches none, which needs at least
		// one entry in gameServerList.
		selectServerInfo = selectServerInfo == null ? dbm.gameServerList[0] : selectServerInfo;
		dbm.hostServerShowID = selectServerInfo.showId;

		dbm.updateMemberData();

		yield return StartCoroutine(DBCcheckMemberIdExt.checkMemberId(dbm, dbm.id, (System.Action<int>)((c) => { }), (System.Action<ItemInfoObject[]>)((d) => { })));
		dbm.updateMemberData();

		// A missing account is only logged, and login is still attempted.
		if(dbm.id == -1) {
			Debug.LogError("You don't have account at current server! [" + DBCommandBase.serverURL + "]");
		}

		yield return StartCoroutine(login());
	}

	private IEnumerator login() {
		Debug.Log("Login ... ");
		yield return StartCoroutine(DBCloginExt.login(dbm));
		yield return null;
		Debug.Log("Downloading static data ...");
		yield return StartCoroutine(DBCreadStaticDataExt.readStaticData(dbm, 8));
		yield return null;
		// An empty GameObject named FetchStaticDataFinished marks in the scene that the download
		// has finished.
		new GameObject("FetchStaticDataFinished");
		Debug.Log("Done.");
	}
}
