/*
 * A single MonoBehaviour, created on demand on a GameObject that survives scene loads, owns the
 * list of running actions. The static methods start actions, which calls startWithTarget before
 * listing them, or stop and query them by target, instance or tag. Each frame, Update steps every
 * action with real or scaled time and stops and removes those that are done or whose target has
 * been destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CocosAction : MonoBehaviour
{

	/// <summary>
	/// Lets a coroutine wait for an action: the appended callback clears playing, and the loop
	/// yields one frame at a time until then.
	/// </summary>
	public static IEnumerator RunCoroutineAction(GameObject target, CCActionInterval action)
	{
		bool playing = true;
		RunAction(target, CCSequence.Create(action, CCCallFunc.Create(()=>{ playing = false; })));

		while (playing)
		{
			yield return null;
		}
	}

	private ArrayList actionsList;
	/// <summary>
	/// The realtimeSinceStartup reading from the last Update, used to give ignoreTimeScale actions
	/// an unscaled delta.
	/// </summary>
	private float realTimeStamp;

	CocosAction() {
		this.actionsList = new ArrayList();
		this.realTimeStamp = Time.realtimeSinceStartup;
	}
 
	private static CocosAction instance = null;
 
	/// <summary>
	/// Null targets and null actions are ignored. The action is started before it is listed, so its
	/// first step happens in a later Update.
	/// </summary>
	public static void RunAction(GameObject target, CCAction action) {
		if (target == null || action == null) {
			return;
		}

		action.startWithTarget(target);
		Instance().actionsList.Add(action);
	}

	public static void StopAllActions(GameObject target) {
		if (target == null) {
			return;
		}

		// Each removal is followed by i--, so the element that shifts into slot i is still
		// checked.
		for (int i = 0; i < Instance().actionsList.Count; i++) {
			CCAction tmpAction = (CCAction)Instance().actionsList[i];
			if (tmpAction.target == target) {
				tmpAction.stop();
				Instance().actionsList.RemoveAt(i);
				i--;
			} 
		}
	}
    
	public static void StopAction(GameObject target, CCAction action) {
		if (action == null) {
			return;
		}

		// Compares by reference and removes every occurrence of this exact instance.
		for (int i = 0; i < Instance().actionsList.Count; i++) {
			if (action == Instance().actionsList[i]) {
				action.stop();
				Instance().actionsList.RemoveAt(i);
				i--;
			}
		}
	}

	public static void StopActionByTag(GameObject target, int tag) {
		if (target == null) {
			return;
		}

		for (int i = 0; i < Instance().actionsList.Count; i++) {
			CCAction tmpAction = (CCAction)Instance().actionsList[i];
			if (tmpAction.target == target && tmpAction.tag == tag) {
				tmpAction.stop();
				Instance().actionsList.RemoveAt(i);
				i--;
			}
		}
	}

	public static CCAction GetActionByTag(GameObject target, int tag) {
		if (target == null) {
			return null;
		}

		for (int i = 0; i < Instance().actionsList.Count; i++) {
			CCAction tmpAction = (CCAction)Instance().actionsList[i];
			if (tmpAction.target == target && tmpAction.tag == tag) {
				return tmpAction;
			}
		}

		return null;
	}

	public static int NumberOfRunningActions(GameObject target) {
		if (target == null) {
			return 0;
		}

		int count = 0;
		for (int i = 0; i < Instance().actionsList.Count; i++) {
			CCAction tmpAction = (CCAction)Instance().actionsList[i];
			if (tmpAction.target == target) {
				count++;
			}
		}
			
		return count;
	}

	/// <summary>
	/// Lazily creates the holder object. DontDestroyOnLoad keeps the running list alive across
	/// scene changes.
	/// </summary>
	public static CocosAction Instance() { 
		if (instance == null) {
			GameObject go = new GameObject("_CocosAction"); 
			instance = go.AddComponent<CocosAction>();
            
			DontDestroyOnLoad(go);
		}
		return instance; 
	}

	void Update () {
		// Measured with realtimeSinceStartup, so it ignores Time.timeScale. At timeScale 0,
		// Time.deltaTime is 0 and scaled actions freeze, while ignoreTimeScale actions still
		// advance.
		float realDelta = (Time.realtimeSinceStartup - realTimeStamp);
		realTimeStamp = Time.realtimeSinceStartup;

		for (int i = 0; i < actionsList.Count; i++) {
			CCAction action = (CCAction)actionsList[i];
			// A destroyed target compares equal to null in Unity, so its actions are stopped and
			// dropped here instead of being stepped.
			if (action.target == null) {
				action.stop();
				actionsList.Remove(action);
				i--;
				continue;
			}

			action.step(action.ignoreTimeScale ? realDelta : Time.deltaTime);
			if (action.isDone()) {
				action.stop();
				actionsList.Remove(action);
				i--;
			}
		}

	}
}
