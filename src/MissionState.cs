/*
 * Base for tutorial mission states. It caches the managers and the task's threshold, and wraps the
 * subclass's tutorProcess coroutine in start and end steps. The threshold is the task setting's
 * maxCount, which subclasses compare with tribal level. OnExcuting enables the input blocker and
 * marks the mission as executing, runs tutorProcess to the end, then undoes both, resets
 * breakWindowWaiting and reports completion.
 */
using UnityEngine;
using System.Collections;

public abstract class MissionState
{
	bool _executing;

	protected IEnumerator tutorProcess;

	protected MissionState(MissionTutorialTutor executor, int taskId)
	{
		this.dbManager = DatabaseManager.getRuntime();		
		this.windowManager = WindowManager.getRuntime();
		this.executor = executor;
		this.taskId = taskId;
		// Throws if the mission center has no setting for this task ID.
		this.condition = this.dbManager.missionCenter.settings [taskId].maxCount;
	}

	protected DatabaseManager dbManager { get; private set; }

	protected WindowManager windowManager { get; private set; }

	protected MissionTutorialTutor executor { get; private set; }

	public bool isExecuting
	{
		get
		{
			return this._executing;
		}
	}

	protected int condition { get; private set; }

	public int taskId { get; private set; }
		
	protected bool isUIDialogShowing
	{
		get
		{
			return this.windowManager.isShowing ();
		}
	}

	protected bool isDinoLevelingDialogShowing
	{
		get
		{
			// True while the leveling dialog is not hidden. Several subclasses use this to start
			// even when that dialog is open.
			return !this.windowManager.dinoDialogs.dinoLevelingDialog.isHiding ();
		}
	}

	void missionStart(int taskId)
	{
		this.executor.enableBlocker (-7.9f);
		Debug.Log ("Tutorial Mission " + (MissionCenter.MissionGroup)taskId + " Start");
		this._executing = true;
	}

	public virtual IEnumerator OnExcuting(System.Action<bool> isCompleted)
	{
		// Reading isExecutable here re-runs the subclass check, which in several subclasses
		// re-selects their target fields.
		Debug.Log (((MissionCenter.MissionGroup)taskId).ToString () + " is OnExecuting :"+ this.isExecutable);

		this.missionStart (this.taskId);

		// Blocks until tutorProcess finishes, so the completion steps run only afterwards.
		yield return this.executor.StartCoroutine (tutorProcess);

		this.missionComplete (this.taskId);	  

		// Always reports true once the process ends.
		isCompleted.Invoke (true);

		yield return null;
	}

	void missionComplete(int taskId)
	{
		this.executor.disableBlocker ();
		this.executor.breakWindowWaiting.reset ();
		Debug.Log ("Tutorial Mission " + (MissionCenter.MissionGroup)taskId + " End");
		this._executing = false;
	}

	public abstract bool isExecutable { get; }

}
