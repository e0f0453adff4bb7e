// Stand-in for the Unity engine: UnityEngine.UI.Graphic, the base of UI elements that draw (kept, not drawn).
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public Material material;
    }
}
