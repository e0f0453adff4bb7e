// What a scene file or prefab would hold: objects, their components and the fields set in the
// editor. Builders use these; none of them runs the game's logic.
using UnityEngine;

namespace Player
{
    /// <summary>
    /// Helpers that assemble objects and their components in code; most of them start from obj and
    /// give the object art through art, and each returns the component the caller needs.
    /// </summary>
    public static class Build
    {
        /// <summary>
        /// With a parent, the position is local to that parent; without one, the object sits at the
        /// root and the position is a world position.
        /// </summary>
        public static GameObject obj(string name, Transform parent = null, float x = 0f, float y = 0f, float z = 0f)
        {
            GameObject go = new GameObject(name);
            // Passing false keeps the local values as they are, so the localPosition set next is
            // measured from the parent.
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(x, y, z);
            return go;
        }

        // Art of w by h world units.
        public static Sprite sprite(string name, float w, float h)
        {
            // The texture is 100 pixels per world unit, truncated to whole pixels, to match the
            // 100 pixels per unit given below; for example, 4 by 1 units gives a 400 by 100
            // texture.
            Texture2D tex = new Texture2D((int)(w * 100f), (int)(h * 100f));
            tex.name = name;
            // The pivot is the centre (0.5, 0.5), so the art is centred on its object's position.
            Sprite s = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f), 100f);
            s.name = name;
            return s;
        }

        public static SpriteRenderer art(GameObject go, float w, float h)
        {
            SpriteRenderer r = go.AddComponent<SpriteRenderer>();
            r.sprite = sprite(go.name, w, h);
            return r;
        }

        // A touchable sprite: art, a box collider of its size and a UIEventListener.
        public static T touchable<T>(string name, Transform parent, float x, float y, float w, float h, float z = 0f) where T : Component
        {
            GameObject go = obj(name, parent, x, y, z);
            art(go, w, h);
            // The collider has the art's size, so the touch area covers the whole sprite.
            go.AddComponent<BoxCollider2D>().size = new Vector2(w, h);
            go.AddComponent<UIEventListener>();
            // T is added last, after its art, collider and listener are already on the object.
            return go.AddComponent<T>();
        }

        /// <summary>
        /// Like touchable, but with no collider or listener, and z is always 0.
        /// </summary>
        public static T icon<T>(string name, Transform parent, float x = 0f, float y = 0f, float w = 1f, float h = 1f) where T : Component
        {
            GameObject go = obj(name, parent, x, y);
            art(go, w, h);
            return go.AddComponent<T>();
        }

        public static TextMeshEx textEx(string name, Transform parent, float x = 0f, float y = 0f)
        {
            GameObject go = obj(name, parent, x, y);
            go.AddComponent<MeshRenderer>();
            TextMeshEx ex = go.AddComponent<TextMeshEx>();
            // The TextMeshEx's textMesh field is set here to the TextMesh added on the same
            // object.
            ex.textMesh = go.AddComponent<TextMesh>();
            return ex;
        }

        public static UILabel label(string name, Transform parent, float x = 0f, float y = 0f)
        {
            GameObject go = obj(name, parent, x, y);
            go.AddComponent<MeshRenderer>();
            go.AddComponent<TextMesh>();
            // The UILabel is added with a TextMesh beside it, but no field links the two here.
            return go.AddComponent<UILabel>();
        }

        // A bar with its fill and end caps.
        public static HealthBar bar(string name, Transform parent, float x = 0f, float y = 0f)
        {
            GameObject go = obj(name, parent, x, y);
            // The fill is 4 units wide and centred, so its ends are at -2 and 2, where the
            // 0.1-wide caps sit.
            art(obj("Health", go.transform), 4f, 0.2f);
            art(obj("HealthLeft", go.transform, -2f), 0.1f, 0.2f);
            art(obj("HealthRight", go.transform, 2f), 0.1f, 0.2f);
            return go.AddComponent<HealthBar>();
        }

        public static LoadingProgressBar progressBar(Transform parent, float x = 0f, float y = 0f)
        {
            // The background is 4 by 0.3 units, with the bar at its centre and the text 0.3 units
            // above.
            LoadingProgressBar p = icon<LoadingProgressBar>("LoadingProgressBar", parent, x, y, 4f, 0.3f);
            p.progressBar = bar("ProgressBar", p.transform);
            p.label = textEx("Label", p.transform, 0f, 0.3f);
            return p;
        }

        public static SkeletonAnimation skeleton(string name, Transform parent, float x = 0f, float y = 0f)
        {
            GameObject go = obj(name, parent, x, y);
            go.AddComponent<MeshRenderer>();
            return go.AddComponent<SkeletonAnimation>();
        }

        // The BGM player: two sources to cross-fade between.
        public static BGMspeaker speaker(GameObject go)
        {
            // Both AudioSources are added to the object before the BGMspeaker.
            go.AddComponent<AudioSource>();
            go.AddComponent<AudioSource>();
            return go.AddComponent<BGMspeaker>();
        }
    }
}
