/*
 * Builds tutorial mission states from the mission center's records and runs them one at a time
 * through the executor's coroutines. AddAllMissions fills a dictionary keyed by task ID.
 * ExecuteTutorialMissions walks that dictionary, runs each mission whose isExecutable is true, and
 * drops a mission once its callback reports completion. currentMission is non-null while a mission
 * runs, so a second call made during that time returns at once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class MissionFSM
{
	DatabaseManager dbManager;
	MissionTutorialTutor executor;

	public MissionState currentMission;

	public MissionFSM(MissionTutorialTutor executor)
	{
		this.dbManager = DatabaseManager.getRuntime ();

		this.currentMission = null;
		// Keyed by task ID, so each task has at most one state.
		this.missionsQueue = new Dictionary<int, MissionState> ();

		this.executor = executor;
	}

	Dictionary<int, MissionState> missionsQueue { get; set; }

	public void AddAllMissions()
	{
		this.missionsQueue.Clear ();

		foreach(MissionDynamicInfoObject mission in this.dbManager.missionCenter.missions)
		{
			// Only unfinished records with task IDs above 500 get a state. Groups without a case
			// are ignored, and a repeated task ID makes Dictionary.Add throw.
			if (mission.taskID > 500 && mission.finished == false)
			{
				switch ((MissionCenter.MissionGroup)mission.groupID )
				{
				case MissionCenter.MissionGroup.raidTutor:
					this.missionsQueue.Add (mission.taskID, new RaidTutor (this.executor, mission.taskID));
					break;
				case MissionCenter.MissionGroup.reportTutor:
					this.missionsQueue.Add (mission.taskID, new ReportTutor (this.executor, mission.taskID));
					break;
				case MissionCenter.MissionGroup.rankTutor:
					this.missionsQueue.Add (mission.taskID, new RankTutor (this.executor, mission.taskID));
					break;
				case MissionCenter.MissionGroup.rankingTutor:
					this.missionsQueue.Add (mission.taskID, new RankingTutor (this.executor, mission.taskID));
					break;
				case MissionCenter.MissionGroup.guildTutor:
					this.missionsQueue.Add (mission.taskID, new GuildTutor (this.executor, mission.taskID));
					break;
				case MissionCenter.MissionGroup.exploreTutor:
					this.missionsQueue.Add (mission.taskID, new ExploreTutor (this.executor, mission.taskID));
					break;
				case MissionCenter.MissionGroup.growingTutor:
					this.missionsQueue.Add (mission.taskID, new GrowingTutor (this.executor, mission.taskID));
					break;
				// Three groups share SoulEquipTutor, which picks its coroutine by task ID.
				case MissionCenter.MissionGroup.dinoFGTutor:
					this.missionsQueue.Add (mission.taskID, new SoulEquipTutor (this.executor, mission.taskID));
					break;
				case MissionCenter.MissionGroup.dinoFGTradeTutor:
					this.missionsQueue.Add (mission.taskID, new SoulEquipTutor (this.executor, mission.taskID));
					break;
				case MissionCenter.MissionGroup.soulEquipTutor:
					this.missionsQueue.Add (mission.taskID, new SoulEquipTutor (this.executor, mission.taskID));
					break;
				case MissionCenter.MissionGroup.evoItemMakingTutor:
					this.missionsQueue.Add (mission.taskID, new EvoItemMakeingTutor (this.executor, mission.taskID));
					break;
				case MissionCenter.MissionGroup.HOCconstruction:
					this.missionsQueue.Add (mission.taskID, new HOCcontructionMission (this.executor, mission.taskID));
					break;
				case MissionCenter.MissionGroup.HOCtour:
					this.missionsQueue.Add (mission.taskID, new HOCtourTutor (this.executor, mission.taskID));
					break;
				case MissionCenter.MissionGroup.exchangeTutor:
					this.missionsQueue.Add (mission.taskID, new ExchangeTutor (this.executor, mission.taskID));
					break;
				case MissionCenter.MissionGroup.healingShrineTutor:
					this.missionsQueue.Add (mission.taskID, new HealingShrineTutor (this.executor, mission.taskID));
					break;
				case MissionCenter.MissionGroup.runeTutor:
					this.missionsQueue.Add (mission.taskID, new RuneTutor (this.executor, mission.taskID));
					break;
				case MissionCenter.MissionGroup.equipItemTutor:
					this.missionsQueue.Add (mission.taskID, new EquipItemTutor (this.executor, mission.taskID));
					break;
				default:
					break;
				}
			}
		}
	}

	public IEnumerator ExecuteTutorialMissions()
	{
		// if there's no mission
		if (this.missionsQueue.Count == 0 || this.currentMission != null)
		{
			yield break;
		}

		if (this.currentMission == null)
		{
			int[] missionKeys = new int[this.missionsQueue.Count];

			// Iterates over a copy of the keys so that Remove inside the loop does not break
			// enumeration.
			this.missionsQueue.Keys.CopyTo (missionKeys, 0);

			foreach (int key in missionKeys)
			{
				MissionState mission = this.missionsQueue [key];

				// isExecutable is checked just before each run, so it sees changes made by
				// missions that ran earlier in the same pass.
				if (mission.isExecutable) 
				{
					this.currentMission = mission;
					bool isCompleted=false;
					yield return this.executor.StartCoroutine (this.currentMission.OnExcuting ((x) => {
						isCompleted = x;	
					}));
					// A mission stays queued unless its callback passed true, and is then retried
					// on a later call.
					if (isCompleted)
					{
						this.missionsQueue.Remove (key);
					}
				}
			}
		}

		// Cleared only after the whole pass, which lets the next call start a new pass.
		this.currentMission = null;
	}
}
