/*
 * Decides whether one of two item-equipping tutorial tasks can start, and records which dino and
 * which empty item slot the executor's coroutine should use. The constructor picks the coroutine
 * by task ID. isExecutable then checks the UI, the preceding task, tribal level, dino capacity
 * and, for the first task, coins, and fills targetDino and freeSlot.
 */
using UnityEngine;

public class EquipItemTutor : MissionState
{
	public const int TASK_ID_1 = 523;
	public const int TASK_ID_2 = 524;

	/// <summary>
	/// Any task ID other than the two constants leaves tutorProcess null.
	/// </summary>
	public EquipItemTutor(MissionTutorialTutor executor, int taskId) : base(executor, taskId)
	{
		if (taskId == TASK_ID_1)
		{
			this.tutorProcess = executor.equipItemTutor01 (this);
		}
		else if (taskId == TASK_ID_2)
		{
			this.tutorProcess = executor.equipItemTutor02 (this);
		}
	}

	public DinoDynamicInfoObject targetDino { get; private set; }

	public int freeSlot { get; private set;}

	public override bool isExecutable
	{
		get
		{
			if (WindowManager.getRuntime ().isShowing ())
			{
				return false;
			}				

			if (this.taskId == TASK_ID_2) 
			{
				// The second task waits for the task with the preceding ID. If no such record
				// exists, this check passes.
				MissionDynamicInfoObject mission = this.dbManager.missionCenter.missions.Find(x => x.taskID == this.taskId - 1);

				if (mission != null && !mission.finished)
				{
					return false;
				}
			}

			if (this.dbManager.tribeInfo.tribalLevel < this.condition)
			{
				return false;
			}

			if (this.dbManager.tribeInfo.dinos.Count >= this.dbManager.tribeInfo.dinoLimit)
			{
				return false;
			}

			// Both outputs are cleared on each full check, so a failed search leaves no stale
			// target.
			bool retval = false;
			this.targetDino = null;
			this.freeSlot = -1;

			for (int i = 0; i < this.dbManager.tribeInfo.dinos.Count; i++) 
			{
				DinoDynamicInfoObject dino = this.dbManager.tribeInfo.dinos [i];

				if (dino.dinoZooID >= 0 && dino.discoverId == -1) 
				{
					int itemIndex = this.getEquippableItemPosition (dino);
					if (itemIndex != -1) 
					{
						// The highest star level wins among dinos that are in a zoo, not
						// discovering, and have an empty slot. On equal stars, the earlier dino in
						// the list stays chosen.
						if (this.targetDino == null || 
							this.dbManager.dinoSettings [dino.staticDataID].starLevel > this.dbManager.dinoSettings [this.targetDino.staticDataID].starLevel) 
						{
							this.targetDino = dino;
							this.freeSlot = itemIndex;
						}
					}
				}
			}

			retval = this.targetDino != null;

			if (this.taskId == TASK_ID_1)
			{
				DrawData egg = null;
				foreach (DrawData draw in this.dbManager.drawSettings.Values) 
				{
					if (draw.resourceType == (int)DatabaseManager.ItemType.coin)
					{
						egg = draw;
						break;
					}
				}

				// Needs coins for twice the cost of the first coin-priced draw found. With no such
				// draw, the task cannot start.
				if (egg == null || this.dbManager.tribeInfo.coin < egg.cost * 2) 
				{
					retval = false;
				}
			}

			return retval;
		}
	}

	/// <summary>
	/// An entry of -1 marks an empty slot. Returns the first such index, or -1 when the list is
	/// full or empty.
	/// </summary>
	public int getEquippableItemPosition(DinoDynamicInfoObject dino)
	{
		for (int i = 0; i < dino.battleItems.Count; i++) 
		{
			if (dino.battleItems [i] == -1) 
			{
				return i;
			}
		}
		return -1;
	}
}
