// Stand-in for Unity's UI (not Unity's code): the members the game calls, holding their values.
namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Text : Component
    {
        public string text { get; set; } = "";
    }

    public class Button : Component
    {
        public bool interactable { get; set; } = true;
        public Image image => GetComponent<Image>();
    }

    public class CanvasGroup : Component { }
}
