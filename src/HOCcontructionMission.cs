/*
 * Starts the chief's-house construction sequence once tribal level reaches the threshold, or when
 * the tribe has plus, as long as construction is not yet complete.
 */
using UnityEngine;
using System.Collections;

public class HOCcontructionMission : MissionState
{
	public HOCcontructionMission(MissionTutorialTutor executor, int taskId) : base(executor, taskId)
	{
		this.tutorProcess = bootup ();
	}

	public IEnumerator bootup()
	{
		GameObject manager = GameObject.Find ("Managers");
		if (manager != null) 
		{
			// The sequence runs on the house object's own coroutine, with the task's groupSort.
			// bootup yields one frame and then ends, so the mission completes without waiting for
			// that sequence.
			HOCconstruction hoc = manager.GetComponent<HouseManager> ().houseOfChiefs as HOCconstruction;
			hoc.StartCoroutine (hoc.mainSequence(this.dbManager.missionCenter.settings [taskId].groupSort));
		}
		yield return null;
	}
		
	public override bool isExecutable
	{
		get
		{			
			if (this.dbManager.tribeInfo.tribalLevel >= this.condition || this.dbManager.tribeInfo.plus) 
			{
				if (!this.dbManager.missionCenter.isHOCconstructionCompleted ()) 
				{					
					return true;
				}
			}
			return false;
		}
	}
}
