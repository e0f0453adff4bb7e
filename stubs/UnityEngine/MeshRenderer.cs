// Stand-in for the Unity engine: MeshRenderer (draws a MeshFilter's mesh; here only kept).
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
