/*
 * Stores a callback, sets up the HouseBumper with this transform, and subscribes onPress to tap
 * and press-end events, so the callback runs only after initialize.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(UIEventListener))]
[RequireComponent(typeof(HouseBumper))]
public class UIGeneralHouse : MonoBehaviour {
	Action action;

	public virtual void initialize(Action action){
		this.action = action;
		GetComponent<HouseBumper>().initialize(transform);
		UIEventListener listener = GetComponent<UIEventListener>();
		listener.OnTapDelegateList += new VoidDelegate(onPress);
		listener.OnPressEndDelegateList += new VoidDelegate(onPress);
	}

	public void onPress(GameObject go){
		action();
	}
}
