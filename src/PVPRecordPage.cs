/*
 * Wraps a combat record scroll list: initialize prepares the adder, and setPvPLog loads entries
 * and then refreshes the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class PvPRecordPage : UIIcon
{
	public CombatRecordScrollAdder combatRecordScrollAdder;
	
	public void initialize(CombatRecordDialog combatRecordDialog)
	{
		combatRecordScrollAdder.initializingAdder(combatRecordDialog);
	}
	
	public void setPvPLog(List<PvPlogSummaryInfoObject> pvpLogList)
	{
		combatRecordScrollAdder.setLog(pvpLogList);
		combatRecordScrollAdder.updateInfo();
	}

	public void resetScrollAdder()
	{
		combatRecordScrollAdder.resetContent();
	}
}
