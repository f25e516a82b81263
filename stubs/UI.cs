// Stand-in for UnityEngine.UI: graphics that hold a colour, text, a fill amount and shadow values.
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public float fillAmount = 1;
    }

    public class Shadow : Behaviour
    {
        public Vector2 effectDistance = new Vector2(1, -1);
        public Color effectColor = new Color(0, 0, 0, 0.5f);
    }
}
