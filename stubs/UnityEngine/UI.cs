// Engine stand-in: plain replacement of the engine's UI text and image components (not the real engine).
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        [field: SerializeField]
        public string text { get; set; } = string.Empty;
    }

    public class Image : Behaviour
    {
        [field: SerializeField]
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
        [field: SerializeField]
        public float fillAmount { get; set; } = 1f;
    }
}
