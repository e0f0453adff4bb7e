/*
 * Makes a bubble sprite and its child sprites rise at speed units per second while losing one unit
 * of alpha per second, then clears the owning SLGtalker once the root sprite's alpha reaches zero,
 * about a second from full opacity.
 */
using UnityEngine;

//游戏状态气泡淡化效果
[RequireComponent(typeof(SpriteRenderer))]
public class DialogBubbleFadeout : MonoBehaviour {
	
	//数据来源
	private SLGtalker slgTalker; //SLG对话角色

	//控制数据
	public readonly float speed = 0.3f;
	
	//初始化，SLGtalker
	public void initialize(SLGtalker slgTalker) {
		this.slgTalker = slgTalker;
	}
	
	//Update，气泡消失
	private void Update() {
		//上浮、淡出
		transform.position += Vector3.up * speed * Time.deltaTime;
		GetComponent<SpriteRenderer>().color -= new Color(0, 0, 0, 1) * Time.deltaTime;
		//子对象一同淡出
		foreach(Transform t in transform) {
			SpriteRenderer r = t.GetComponent<SpriteRenderer>();
			if (r != null)
				r.color -= new Color(0, 0, 0, 1) * Time.deltaTime;
		}
		//如果已经透明了，清除对话
		if (GetComponent<SpriteRenderer>().color.a <= 0)
			slgTalker.clear();
	}
}
