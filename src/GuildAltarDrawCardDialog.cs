/*
 * Shows the close box list and holds the calling coroutine until the player leaves through
 * ButtonCancel or ButtonBack. Both buttons report Cancel.
 */
using System.Collections;
using UnityEngine;

public class GuildAltarDrawCardDialog : UIDialog
{
	private int result;

	
	/// <summary>
	/// 進入寶箱清單
	/// </summary>
	public override void initialize()
	{
		// Child UI components are collected only if none have been gathered yet.
		if (children.Count == 0) {
			getUICompontChild();
		}
		UIEventListener listener;
		listener = transform.Find("ButtonCancel").GetComponent<UIEventListener>();
		listener.OnTapDelegateList += onExit;
		listener.OnPressEndDelegateList += onExit;
		listener = transform.Find("ButtonBack").GetComponent<UIEventListener>();
		listener.OnTapDelegateList += onExit;
		listener.OnPressEndDelegateList += onExit;
		hide();
	}

	/// <summary>
	/// 進入寶箱清單
	/// </summary>
	/// <param name="animated">是否有動畫</param>
	/// <param name="status">狀態串</param>
	/// <returns></returns>
	public IEnumerator open(bool animated, System.Action<int> status)
	{
		show();

		if (animated) {
			this.gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
			SFXspeaker.play(this.gameObject, "SE_Fuse", 0.5f);
		}
		result = -1;
		// The result is polled once per frame. Only Cancel ends the wait, and it is the only value
		// onExit sets.
		while (true) {
			if (result == (int)ResponseResult.Cancel) {
				break;
			}
			yield return null;
		}
		// The caller therefore always receives Cancel.
		status(result);
		close();
	}

	/// <summary>
	/// 關閉對話方塊
	/// </summary>
	private void close()
	{
		hide();
	}

	/// <summary>
	/// 結束
	/// </summary>
	/// <param name="go"></param>
	private void onExit(GameObject go)
	{
		result = (int)ResponseResult.Cancel;
	}
}
