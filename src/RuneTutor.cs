/*
 * Gates two rune tutorial tasks and picks the dino to receive a rune. The second task waits for
 * the first. Both need tribal level and a recipe of the matching level in the backpack. The first
 * also needs coins for the first rune crafting cost and two recipes. targetDino is the best zoo
 * dino with an empty rune slot.
 */
using UnityEngine;

public class RuneTutor : MissionState
{
	public const int TASK_ID_1 = 521;
	public const int TASK_ID_2 = 522;

	public RuneTutor(MissionTutorialTutor executor, int taskId) : base(executor, taskId)
	{
		if (taskId == TASK_ID_1)
		{
			this.tutorProcess = executor.runeTutor01 (this);
		}
		else if (taskId == TASK_ID_2)
		{
			this.tutorProcess = executor.runeTutor02 (this);
		}
	}

	public DinoDynamicInfoObject targetDino { get; private set; }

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

			if (this.taskId == TASK_ID_1 && this.dbManager.tribeInfo.coin < this.dbManager.runeCraftingCosts [1])
			{
				return false;
			}

			ItemInfoObject recipe = null;

			// check if there's recipe in bag 
			for (int i = 0; i < this.dbManager.tribeInfo.backpack.Count; i++) 
			{
				ItemInfoObject item = this.dbManager.tribeInfo.backpack [i];

				// Skips backpack items with no settings entry, since their type cannot be read.
				if (!this.dbManager.itemSettings.ContainsKey (item.type)) 
				{
					continue;
				}

				if (this.dbManager.itemSettings [item.type].type == 100) 
				{
					// Takes the first type-100 item whose level matches the task: level 1 for the
					// first task, level 2 for the second.
					if (this.dbManager.itemSettings [item.type].level == (this.taskId == TASK_ID_1 ? 1 : 2)) 
					{
						recipe = item;
						break;
					}
				}
			}

			if (recipe != null) 
			{
				// The first task needs at least two of the recipe; the second needs one.
				if (recipe.amount >= (this.taskId == TASK_ID_1 ? 2 : 1)) 
				{
					this.targetDino = null;

					for (int i = 0; i < this.dbManager.tribeInfo.dinos.Count; i++) 
					{
						DinoDynamicInfoObject dino = this.dbManager.tribeInfo.dinos [i];

						if (dino.dinoZooID >= 0 && dino.discoverId == -1) 
						{
							int runeIndex = this.getEquippableRunePosition (dino);
							if (runeIndex != -1) 
							{
								// Picks the highest star level among dinos in a zoo that are not
								// discovering. Ties keep the earlier dino.
								if (this.targetDino == null || 
								    this.dbManager.dinoSettings [dino.staticDataID].starLevel > this.dbManager.dinoSettings [this.targetDino.staticDataID].starLevel) 
								{
									this.targetDino = dino;
								}
							}
						}
					}

					if (this.targetDino != null) 
					{
						return true;
					}
				}
			}

			return false;
		}
	}


	/// <summary>
	/// Returns the first rune slot holding -1, or -1 when every slot is filled.
	/// </summary>
	public int getEquippableRunePosition(DinoDynamicInfoObject dino)
	{
		for (int i = 0; i < dino.runeID.Count; i++) {
			if (dino.runeID [i] == -1) {
				return i;
			}
		}
		return -1;
	}
}
