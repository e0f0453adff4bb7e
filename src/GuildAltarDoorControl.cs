/*
 * Animates one altar door made of a top and a bottom panel. The panels slide vertically between a
 * closed pose (y 0.7 and -1.3) and an open pose (y 1.0 and -1.7), together with smoke particles
 * and skeleton smoke. Start records each panel's starting x so open can restore it. open is a
 * coroutine the dialog starts. close either snaps shut or tweens shut. hide only hides the smoke
 * and leaves the door positions as they are.
 */
using System.Collections;
using UnityEngine;

public class GuildAltarDoorControl : MonoBehaviour
{
	/// <summary>
	/// 上方門
	/// </summary>
	public Transform topDoor;

	/// <summary>
	/// 下方門
	/// </summary>
	public Transform bottomDoor;

	/// <summary>
	/// 左邊的煙霧
	/// </summary>
	public SkeletonAnimation leftSmoke;
	
	/// <summary>
	/// 右邊的煙霧
	/// </summary>
	public SkeletonAnimation rightSmoke;

	/// <summary>
	/// 左邊的煙霧特效
	/// </summary>
	public ParticleSystem openSmokeLeft;
	
	/// <summary>
	/// 右邊的煙霧特效
	/// </summary>
	public ParticleSystem openSmokeRight;

	private float initPosTop_x;

	private float initPosBottom_x;

	
	/// <summary>
	/// 設置初始位置
	/// </summary>
	void Start()
	{
		initPosTop_x = topDoor.transform.localPosition.x;
		initPosBottom_x = bottomDoor.transform.localPosition.x;
		// The smoke skeletons start fully transparent until open reveals them.
		leftSmoke.skeleton.A = 0;
		rightSmoke.skeleton.A = 0;
	}

	/// <summary>
	/// 打開祭壇門
	/// </summary>
	/// <param name="time">秒</param>
	/// <returns></returns>
	public IEnumerator open(float time = 0)
	{
		openSmokeLeft.gameObject.SetActive(true);
		openSmokeRight.gameObject.SetActive(true);

		// Running tweens are stopped and the doors snapped shut, so every opening starts from the
		// closed pose even in the middle of an animation.
		iTween.Stop(topDoor.gameObject);
		iTween.Stop(bottomDoor.gameObject);
		close();

		topDoor.localPosition = new Vector3(initPosTop_x, topDoor.localPosition.y, topDoor.localPosition.z);
		bottomDoor.localPosition = new Vector3(initPosBottom_x, bottomDoor.localPosition.y, bottomDoor.localPosition.z);

		float shakeTime = 0.3f;
		// The opening motion begins only after this pause.
		yield return new WaitForSeconds(shakeTime);

		openSmokeLeft.Play();
		openSmokeRight.Play();
		leftSmoke.skeleton.A = 1;
		rightSmoke.skeleton.A = 1;
		
		// The tween lasts time minus the 0.3-second pause. With time 1 the doors move for 0.7
		// seconds and the whole opening takes one second.
		iTween.MoveTo(topDoor.gameObject, iTween.Hash("y", 1.0f, "islocal", true, "time", time - shakeTime, "easetype", iTween.EaseType.easeInOutQuart));
        iTween.MoveTo(bottomDoor.gameObject, iTween.Hash("y", -1.7f, "islocal", true, "time", time - shakeTime, "easetype", iTween.EaseType.easeInOutQuart));
		// The smoke animations start 0.5 seconds into the door movement.
		yield return new WaitForSeconds(0.5f);

		leftSmoke.GetComponent<MeshRenderer>().enabled = true;
		leftSmoke.state.SetAnimation(0, "dino_dead_01", false);
		rightSmoke.GetComponent<MeshRenderer>().enabled = true;
		rightSmoke.state.SetAnimation(0, "dino_dead_01", false);
	}

	/// <summary>
	/// 關閉祭壇門
	/// </summary>
	/// <param name="time"></param>
	public void close(float time = 0)
	{
		// A time of zero snaps the doors shut instantly. Any other value tweens them with a bounce
		// over that many seconds.
		if (time == 0) {
			Vector3 pos = topDoor.localPosition;
			pos.y = 0.7f;
			topDoor.localPosition = pos;

			pos = bottomDoor.localPosition;
			pos.y = -1.3f;
			bottomDoor.localPosition = pos;
		}else {
            iTween.MoveTo(topDoor.gameObject, iTween.Hash("y", 0.7f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutBounce));
            iTween.MoveTo(bottomDoor.gameObject, iTween.Hash("y", -1.3f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutBounce));
		}
	}


	/// <summary>
	/// 隱藏門與煙霧
	/// </summary>
	public void hide()
	{
		openSmokeLeft.gameObject.SetActive(false);
		openSmokeRight.gameObject.SetActive(false);
		leftSmoke.skeleton.A = 0;
		rightSmoke.skeleton.A = 0;
	}
}
