/*
 * Holds an inspector-set event listener and anchor transforms, with no logic.
 */
using UnityEngine;

public class Backdoor : MonoBehaviour
{
	public UIEventListener eventListener;
	public Transform[] anchors;
}
