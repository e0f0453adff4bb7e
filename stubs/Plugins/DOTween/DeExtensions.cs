// Stand-in for DOTween's DG.DeExtensions namespace, which one game file imports; nothing in the game
// calls into it, so it holds no members.
namespace DG.DeExtensions
{
    public static class TransformExtensions
    {
    }
}
