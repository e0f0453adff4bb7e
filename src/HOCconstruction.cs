using UnityEngine;
using System.Collections;
using CoroutineUtility;

/// <summary>
/// The house of chiefs' building site. Each construction mission step (mainSequence) has the
/// builder Keen wait for the player, then runs: 1 the introduction, 2 collecting the materials,
/// 3 building, where the player drags materials into the site; the step's task is then closed.
/// </summary>
public class HOCconstruction : HouseOfChiefs
{
	public const int missionGroup = 513;

	public Trigger startMission = new Trigger();
	public Trigger readyToBuild = new Trigger();

	public HOCmaterial materialPanel;
	public HOCbuildingPanel buildingPanel;
	public Animator animator;
	/// <summary>
	/// Materials the player drags in to finish the building step.
	/// </summary>
	public int insertsToBuild = 3;

	/// <summary>
	/// True while a step waits for the player to start it (the event bar shows its button).
	/// </summary>
	public bool isActivating { get; private set; }

	static bool justCompleted = false;

	SLGpeople keen;
	int inserts;

	/// <summary>
	/// True once the last step has been built in this run of the game.
	/// </summary>
	public static bool wasJustCompleted()
	{
		return justCompleted;
	}

	public override void initialize(TribalManager tribalManager)
	{
		base.initialize(tribalManager);
		if (buildingPanel != null) {
			buildingPanel.hocConstruction = this;
			buildingPanel.gameObject.SetActive(false);
		}
	}

	public IEnumerator mainSequence(int groupSort)
	{
		DatabaseManager dbManager = DatabaseManager.getRuntime();
		int taskID = findTask(dbManager, groupSort);

		// The builder stays from one step to the next; a new one waits to be asked.
		AIhocKeen ai = keen != null ? keen.aiCtrl.getCurrentAI() as AIhocKeen : null;
		if (ai == null) {
			ai = spawnKeen(groupSort);
			startMission.reset();
			isActivating = true;
			yield return StartCoroutine(startMission.wait());
			isActivating = false;
			ai.startMission.turnOn();
		}

		switch (groupSort) {
		case 2:
			while (materialPanel != null && materialPanel.uncollected.Count > 0) {
				yield return null;
			}
			break;
		case 3:
			readyToBuild.reset();
			yield return StartCoroutine(readyToBuild.wait());
			inserts = 0;
			buildingPanel.gameObject.SetActive(true);
			buildingPanel.initialize();
			while (inserts < insertsToBuild) {
				yield return null;
			}
			buildingPanel.gameObject.SetActive(false);
			justCompleted = true;
			break;
		}

		// Keen's stage begins when he takes his startMission, and resets his nextStage: a step
		// that needs no waiting must not turn it on before that.
		while (ai.startMission.value) {
			yield return null;
		}
		ai.nextStage.turnOn();
		if (taskID > 0) {
			yield return StartCoroutine(dbManager.closeTeachingTask(taskID));
		}
	}

	/// <summary>
	/// Resumes the site's animation. Called by the panel's next button, and with no sender for
	/// each material dragged in.
	/// </summary>
	public void unpauseAnimator(GameObject go)
	{
		if (animator != null) {
			animator.speed = 1f;
		}
		if (go == null) {
			inserts++;
		}
	}

	/// <summary>
	/// The open task of this mission group whose step is groupSort, or -1.
	/// </summary>
	int findTask(DatabaseManager dbManager, int groupSort)
	{
		MissionCenter center = dbManager.missionCenter;
		foreach (MissionDynamicInfoObject mission in center.missions) {
			if (mission.groupID == missionGroup && !mission.finished
			    && center.settings.ContainsKey(mission.taskID)
			    && center.settings[mission.taskID].groupSort == groupSort) {
				return mission.taskID;
			}
		}
		return -1;
	}

	AIhocKeen spawnKeen(int groupSort)
	{
		SLGpeopleManager slgPeopleManager = tribalManager.GetComponent<SLGpeopleManager>();
		Vector3 pos = new Vector3(transform.position.x + 1.5f, tribalManager.ground, slgPeopleManager.currentZlayer);
		Transform root = Instantiate(Resources.Load<Transform>("Tribe/Keen"), pos, Quaternion.identity) as Transform;
		// The builder walks back to its parent, the site, before building.
		root.parent = transform;

		keen = root.Find("SLGPeople").GetComponent<SLGpeople>();
		keen.initialize(root.GetComponent<Villager>(), tribalManager);
		keen.aiCtrl.setAI("AIhocKeen", -1, this, groupSort);
		return keen.aiCtrl.getCurrentAI() as AIhocKeen;
	}
}
