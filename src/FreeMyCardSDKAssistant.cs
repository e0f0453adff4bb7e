/*
 * Static wrappers over two native functions bound with DllImport to "__Internal", the form used
 * for code statically linked into an iOS build. Each public method passes its arguments through
 * unchanged.
 */
using System.Runtime.InteropServices;

public class FreeMyCardSDKAssistant
{
	#region MyCardSDKFunctions
	// ios
	[DllImport("__Internal", EntryPoint = "_SubmitMissionComplete")]
	extern static private void _SubmitMissionComplete(string missionKey, string securityKey);

	[DllImport("__Internal", EntryPoint = "_print_log")]
	extern static private void _print_log(string logString);

	public static void SubmitMissionComplete(string missionKey, string securityKey)
	{
		_SubmitMissionComplete(missionKey, securityKey);
	}
		
	public static void print_log(string logString)
	{
		_print_log(logString);
	}
	#endregion
}
