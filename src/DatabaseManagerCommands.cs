using UnityEngine;

/// <summary>
/// DatabaseManager members used by callers beside the ones in DatabaseManager.cs.
/// </summary>
public partial class DatabaseManager
{
    /// <summary>
    /// How a purchase is paid; the numbers are the resourceType the server commands take.
    /// </summary>
    public enum PayType {
        Coin = 1,
        Soulgem = 2
    }

    /// <summary>
    /// Gives the member a fresh social hub (friends, Facebook data) after login, replacing any left
    /// from an earlier member.
    /// </summary>
    public void createSocialHub() {
        if(socialHub != null) {
            Destroy(socialHub);
        }
        socialHub = gameObject.AddComponent<SocialHub>();
        socialHub.initialize();
    }
}
