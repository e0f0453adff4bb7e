/*
 * Offers the chief's-house tour when no dialog is open, the house is an HOCavatar, the tribe has
 * plus, and at least one dino passes the put-in-HOC filter.
 */
using UnityEngine;

public class HOCtourTutor : MissionState
{
	private HouseManager _houseManager;

	public HOCtourTutor(MissionTutorialTutor executor, int taskId) : base(executor, taskId)
	{
		this.tutorProcess = executor.hocTour (this);
	}

	public override bool isExecutable
	{
		get
		{	
			if (this.isUIDialogShowing)
			{
				return false;
			}

			HouseManager manager = this.getHouseManager ();
			if (manager != null && manager.houseOfChiefs is HOCavatar 
				&& this.dbManager.tribeInfo.plus && this.hasAvailableDino())
			{
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Caches the HouseManager from the object named "Managers". Unity's null comparison makes a
	/// destroyed component trigger a fresh lookup.
	/// </summary>
	HouseManager getHouseManager()
	{
		if (this._houseManager == null) 
		{
			GameObject manager = GameObject.Find ("Managers");
			if (manager != null) 
			{
				this._houseManager = manager.GetComponent<HouseManager> ();
			}
		}
		return this._houseManager;
	}

	bool hasAvailableDino()
	{
		DinoFilter filter = DinoFilter.filterForPutInHOC ();

		foreach (DinoDynamicInfoObject dino in this.dbManager.tribeInfo.dinos) {
			if (filter.test (dino)) 
			{
				return true;
			}
		}

		return false;
	}
}
