/*
 * On start, resets the camera found under "CameraPivot" and returns screen sleep to the system
 * setting. It then shows a localized confirmation dialog and, once that dialog coroutine
 * completes, loads the "Title" scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class LogoutScreen : MonoBehaviour
{
	/// //////////////////////////////////////////////////////////////////////////
	/// 함수
	/// //////////////////////////////////////////////////////////////////////////

	void Start()
	{
		// 카메라 초기화
		GameObject.Find("CameraPivot").GetComponent<CameraControl>().initialize();

		// 타이틀 화면으로 갈지 진행
		StartCoroutine(update());
	}

	IEnumerator update()
	{
		DatabaseManager dbManager = DatabaseManager.getRuntime();

		// Screen dimming follows the device's own setting again from here on.
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		
		// 로그인 화면으로 갈건지 메시지 보여준다.
		yield return StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "logoutSreen", "notification"), dbManager.localeString("dialogs", "logoutSreen", "backTovilliage")));

		// 로그인 화면으로 이동
		SceneManager.LoadScene("Title");
	}
}
