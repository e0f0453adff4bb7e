// Stand-in for the Unity engine: UnityEngine.SocialPlatforms.TimeScope (the game names the namespace).
namespace UnityEngine.SocialPlatforms
{
    public enum TimeScope
    {
        Today = 0,
        Week = 1,
        AllTime = 2
    }
}
