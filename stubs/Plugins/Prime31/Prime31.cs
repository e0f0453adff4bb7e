// Stand-in for the Prime31 plug-in namespace, which two game files import; nothing in the game calls
// into it, so it holds no members.
namespace Prime31
{
    public static class Utils
    {
    }
}
