using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// End-of-battle result: the win or lose banner, then the fighter, reward and star panels. The
/// banner is the PvE one when the result carries stars.
/// </summary>
public class BattleResultDialog : UIDialog
{
	public ResultTitlePanel titlePanel;
	public ResultInfoPanel infoPanel;

	public override void initialize()
	{
		if (titlePanel == null) titlePanel = GetComponentInChildren<ResultTitlePanel>();
		if (infoPanel == null) infoPanel = GetComponentInChildren<ResultInfoPanel>();
		titlePanel.initialize();
		infoPanel.initialize();
		hide();
	}

	public void setResultInfo(GameResultInfo resultInfo, List<ItemInfoObject> passGiftList, List<ItemInfoObject> firstTimeGiftList, List<ItemInfoObject> plusGiftList, bool isPlasGiftBlackShow)
	{
		infoPanel.setResultInfo(resultInfo, passGiftList, firstTimeGiftList, plusGiftList, isPlasGiftBlackShow);
		ResultTitlePanel.ShowType showType = resultInfo.pveStarNumber >= 0 ? ResultTitlePanel.ShowType.PVE : ResultTitlePanel.ShowType.PVP;
		show();
		StartCoroutine(showResult(resultInfo.gameResult, showType));
	}

	IEnumerator showResult(bool isWin, ResultTitlePanel.ShowType showType)
	{
		yield return StartCoroutine(titlePanel.show(isWin, showType));
		yield return StartCoroutine(infoPanel.show());
	}

	public void closeResult()
	{
		StopAllCoroutines();
		titlePanel.hide();
		infoPanel.hide();
		hide();
	}
}
