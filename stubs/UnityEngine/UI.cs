// Stand-in for the Unity engine's UI: texts and images keep what they are given; nothing is drawn.
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
    }
}
