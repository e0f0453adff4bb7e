// Stand-in for the HOTween tween plug-in's namespaces, which one game file imports; nothing in the
// game calls into them, so they hold no members.
namespace Holoville.HOTween
{
    public static class HOTween
    {
    }
}

namespace Holoville.HOTween.Core
{
    public abstract class ABSTweenComponent
    {
    }
}

namespace Holoville.HOTween.Plugins
{
    public abstract class ABSTweenPlugin
    {
    }
}
