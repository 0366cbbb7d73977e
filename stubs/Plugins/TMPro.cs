// Stand-in for TextMesh Pro's UI text: only its text (nothing is drawn).
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = string.Empty;
    }
}
