using UnityEngine;

/// <summary>
/// A component on an object of its own, kept across scenes, for code that is not a MonoBehaviour
/// to run coroutines on.
/// </summary>
public class EmptyGameObject : MonoBehaviour {

	private static EmptyGameObject instance = null;

	/// <summary>
	/// Created on first use.
	/// </summary>
	public static EmptyGameObject Instance {
		get {
			if (instance == null) {
				GameObject go = new GameObject("EmptyGameObject");
				instance = go.AddComponent<EmptyGameObject>();
				DontDestroyOnLoad(go);
			}
			return instance;
		}
	}
}
