// Stand-in for the Unity engine: UnityEngine.UI.Image, a UI sprite (kept, not drawn).
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
        public bool preserveAspect;
    }
}
