// Stand-in for TextMesh Pro (TMPro): a text component that keeps its text and draws nothing.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
        public string text;
    }
}
