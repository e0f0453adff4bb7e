/*
 * Platform enums; only GAPlatform reserves zero for None, so its iOS is one.
 */
namespace GameAnalyticsSDK
{
	public enum GAPlatform
	{
		None = 0,
		iOS,
		Android,
	}

	public enum GAPlatformSignUp
	{
		iOS = 0,
		Android,
	}
}
