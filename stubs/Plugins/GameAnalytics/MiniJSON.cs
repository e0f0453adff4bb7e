// Stand-in for the analytics SDK's JSON helper namespace, which the SDK's files in src/ import;
// nothing in the game calls into it, so it holds no members.
namespace GameAnalyticsSDK.MiniJSON
{
    public static class Json
    {
    }
}
