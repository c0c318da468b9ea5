// Stand-in for TextMeshPro: a text component holding its text.
namespace TMPro
{
    public class TMP_Text : UnityEngine.MonoBehaviour
    {
        public string text { get; set; }
    }
}
