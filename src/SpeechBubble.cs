/*
 * Puts the given text into the Info label under the SpeechBubble child.
 */
using UnityEngine;

public class SpeechBubble : MonoBehaviour {
	
	//初始化
	public void initialize(string content) {
		//显示出一套话
		transform.Find("SpeechBubble").Find("Info").GetComponent<TextMeshEx>().setText(content);
	}
}
