/// <summary>
/// Default set of platform actions that GFManager uses when the platform is neither Android nor
/// iPhone. Every method is virtual and the void ones do nothing. Both queries return false, so
/// permission checks always fail and the binding page is never reported as needed.
/// </summary>
public class GFBaseAction
{
    public virtual void log(string log)
    {
    }
    public virtual void init(string gameId)
    {
    }
    public virtual void login()
    {
    }
    public virtual bool isShowBindingPage()
    {
        return false;
    }
    public virtual void checkBind()
    {
    }
    public virtual void bind()
    {
    }
    public virtual void getLastTokenStatus()
    {
    }
    public virtual void trackLogin()
    {
    }
	public virtual void trackPatchFinished(string versionCode)
	{
	}
	public virtual void trackCreateGameChar(string userId)
    {
    }
    public virtual void onMissionCompleted(string actionId)
    {
    }
    public virtual void getFBProfile()
    {
    }
    public virtual void getFBFriendList()
    {
    }
    public virtual void openFBInvite()
    {
    }
    public virtual bool checkPermission(string permission)
    {
        return false;
    }
}
