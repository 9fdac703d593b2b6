// Stand-in for the Unity engine: UnityEngine.CanvasRenderer, the drawing state of a UI element (colour and alpha held, nothing drawn).
namespace UnityEngine
{
    public class CanvasRenderer : Component
    {
        private Color m_Color = Color.white;

        public void SetAlpha(float alpha)
        {
            m_Color.a = alpha;
        }

        public Color GetColor()
        {
            return m_Color;
        }

        public void SetColor(Color color)
        {
            m_Color = color;
        }
    }
}
