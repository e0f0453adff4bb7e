/*
 * A static call records the target scene and the scene being left, then switches to the "Loading"
 * scene. There, Start shows a hint from the database manager and runs a coroutine. That coroutine
 * first lets the asset bundle resources adjust for the previous/next scene pair, then loads the
 * target scene asynchronously and waits for it to finish. A second coroutine swaps the hint text
 * while loading runs. loadNextScene must set the static names before this scene starts, because
 * Start reads them.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class LoadingScreen : MonoBehaviour
{
	/////////////////////////////////////////////////////////
	// local variable
	/////////////////////////////////////////////////////////

	DatabaseManager dbm;
	
	/////////////////////////////////////////////////////////
	// Ui Component
	/////////////////////////////////////////////////////////

	// LoadingScreenMap로딩 할때 아래에 출력하는 힌트
	public UILabel loadingHintLabel;

	/////////////////////////////////////////////////////////
	
	// Async로 다음씬 가져 옴
	private AsyncOperation async = null;


	/////////////////////////////////////////////////////////
	// Scene Static variable
	public static string nxtScene { get; private set; }
	public static string prvScene { get; private set; }


	/////////////////////////////////////////////////////////
	// Trigger for next scene
	/////////////////////////////////////////////////////////
	public static void loadNextScene(string nxtSceneName, string curSceneName = "", string[] preloadAssetBundleNames = null)
	{
		// set scene name
		nxtScene = nxtSceneName;
		// When no current scene name is passed, the active scene at the time of the call is
		// recorded as the previous scene.
		if (string.IsNullOrEmpty(curSceneName))
		{
			prvScene = SceneManager.GetActiveScene().name;
		}
		else
		{
			prvScene = curSceneName;
		}

		// The "Loading" scene replaces the current one, and its LoadingScreen reads nxtScene and
		// prvScene in Start.
		SceneManager.LoadScene("Loading");
	}

	/////////////////////////////////////////////////////////
	// Function
	/////////////////////////////////////////////////////////

	float hintResetTime;

	void Start()
	{
		dbm = DatabaseManager.getRuntime();
		loadingHintLabel.text = dbm.getLoadingHint();
		StartCoroutine(update());
	}

	IEnumerator update()
	{
 		StartCoroutine(updateAnimation());

		// change asset bundle resources on loading
		yield return StartCoroutine(AssetBundleResources.getRuntime().resourcesControllOnLoadingScene(prvScene, nxtScene));

		// One extra frame passes between the resource step and the start of the async load.
		yield return null;

		async = SceneManager.LoadSceneAsync(nxtScene);
		// Polls once per frame until the async load reports done.
		while (!async.isDone)
		{
			yield return null;
		}

		StopCoroutine(updateAnimation());
		async.allowSceneActivation = true;
	}

	IEnumerator updateAnimation()
	{
		while (true)
		{
			// Frame times add up until they pass 3 seconds, then a new hint is fetched and the
			// counter restarts at zero; at 60 fps that is about every 180 frames.
			hintResetTime += Time.deltaTime;
			if (hintResetTime > 3f)
			{
				loadingHintLabel.text = dbm.getLoadingHint();
				hintResetTime = 0f;
			}

			yield return null;
		}
	}
}
