using System.Collections;
using UnityEngine;

/// <summary>
/// Two-button prompt. open() polls every frame until one of the buttons sets a result.
/// </summary>
public class GuildAltarDrawCardAction : UIDialog
{
	/// <summary>
	/// 確認按鈕
	/// </summary>
	public UIButton btnConfirm;

	/// <summary>
	/// 取消按鈕
	/// </summary>
	public UIButton btnCancel;

	/// <summary>
	/// 結果代換碼
	/// </summary>
	private int result;

	/// <summary>
	/// 初始化設置
	/// </summary>
	public override void initialize()
	{
		//初始化按鈕設置
		UIEventListener listener = btnConfirm.GetComponent<UIEventListener>();
		listener.OnTapDelegateList += onGotoGacha;
		listener.OnPressEndDelegateList += onGotoGacha;

		listener = btnCancel.GetComponent<UIEventListener>();
		listener.OnTapDelegateList += onExit;
		listener.OnPressEndDelegateList += onExit;
		hide();
	}

	/// <summary>
	/// 進入寶箱
	/// </summary>
	/// <param name="animated"></param>
	/// <param name="status"></param>
	/// <returns></returns>
	public IEnumerator open(bool animated, System.Action<int> status)
	{
		show();
		// Reset after show(), so a result from an earlier session cannot end the wait at once.
		result = -1;

		//等待選擇結果
		while (true) {
			if (result == (int)ResponseResult.Cancel || result == (int)ResponseResult.Confirm) {
				break;
			}
			yield return null;
		}

		//回傳結果,關閉視窗
		status(result);
		close();
	}

	/// <summary>
	/// 關閉對話方塊
	/// </summary>
	public void close()
	{
		hide();
	}

	/// <summary>
	/// 按下確認按鈕
	/// </summary>
	/// <param name="go"></param>
	public void onGotoGacha(GameObject go)
	{
		result = (int)ResponseResult.Confirm;
	}

	/// <summary>
	/// 按下取消按鈕
	/// </summary>
	/// <param name="go"></param>
	public void onExit(GameObject go)
	{
		result = (int)ResponseResult.Cancel;
	}
}
