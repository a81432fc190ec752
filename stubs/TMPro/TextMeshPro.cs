// Stand-in for TextMesh Pro's 3D text component: it holds its text, font size and colour and draws nothing.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
        public string text;
        public float fontSize = 36f;
        public Color color = Color.white;
    }
}
