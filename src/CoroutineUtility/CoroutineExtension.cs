/*
 * One-shot flag for coroutines: turnOn sets it, isOn returns it and clears it, and wait yields
 * once per frame until it is set.
 */
using UnityEngine;
using System.Collections;

namespace CoroutineUtility
{
	public class Trigger
	{
		private bool triggered = false;

		public bool value
		{
			get
			{
				return triggered;
			}
		}

		public bool isOn()
		{
			if(triggered)
			{
				triggered = false;
				return true;
			}
			return false;
		}

		public void reset()
		{
			triggered = false;
		}

		public void turnOn()
		{
			triggered = true;
		}

		/// <summary>
		/// These overloads ignore their arguments and only set the flag.
		/// </summary>
		public void turnOn(GameObject go)
		{
			turnOn();
		}

		public void turnOn(GameObject go, float delta)
		{
			turnOn();
		}
		
		public void turnOn(GameObject go, Vector2 delta)
		{
			turnOn();
		}

		/// <summary>
		/// Ends by consuming the flag, so a second waiter needs another turnOn.
		/// </summary>
		public IEnumerator wait()
		{
			while (!isOn())
			{
				yield return null;
			}
		}
	}

	public static class MonoBehaviourEX
	{
		public static void StartCoroutineEx(this MonoBehaviour obj)
		{
		}
	}
}
