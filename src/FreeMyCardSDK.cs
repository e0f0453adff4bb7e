using UnityEngine;

public class FreeMyCardSDK : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// Native callback, reached by method name, so the name must stay as it is.
	/// </summary>
	void FreeMyCardGetSubmitMissionCompleteResult(string result)
	{
		FreeMyCardSDKAssistant.print_log(result);
	}

	void FreeMyCardGetErrorMessageWithSubmitMissionCompleteFailure(string errorMessage)
	{
		FreeMyCardSDKAssistant.print_log(errorMessage);
	}
}
