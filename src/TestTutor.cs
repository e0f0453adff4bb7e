/*
 * Test mission whose readiness comes from a static trigger shared by all instances.
 * checkExecutable switches the trigger on, and constructing any instance switches it off again.
 */
using UnityEngine;

public class TestTutor : MissionState
{
	static CoroutineUtility.Trigger launchFlag = new CoroutineUtility.Trigger();

	public TestTutor(MissionTutorialTutor executor, int taskId) : base(executor, taskId)
	{
		// Resetting the shared trigger also clears a request made earlier for other instances.
		TestTutor.launchFlag.reset ();
	}
				
	public override bool isExecutable
	{
		get{
			return launchFlag.isOn ();
		}
	}

	public static void checkExecutable()
	{
		bool flag = true;

		if (flag == true)
		{
			launchFlag.turnOn ();
		}	
	}

}
