// Stand-in for UnityEngine.UI graphics (Graphic, Text, Image, Mask), Canvas, CanvasGroup, RectTransformUtility, TextMesh and TMPro text: holders of their values.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TextAlignment { Left, Center, Right }

    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1f;
        /// <summary>
        /// This is an empty body. Unity's version forces pending layout and graphic updates of
        /// every canvas at once.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
    }

    public static class RectTransformUtility
    {
        // Screen-space overlay: the rect placed at the transform's position, scaled by its lossy scale.
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            if (rect == null) return false;
            Rect r = rect.rect;
            Vector3 p = rect.position;
            Vector3 s = rect.lossyScale;
            // Rotation is ignored here, whereas Unity maps the point onto the rect's rotated
            // plane.
            float x = (screenPoint.x - p.x) / (s.x == 0 ? 1 : s.x), y = (screenPoint.y - p.y) / (s.y == 0 ? 1 : s.y);
            return x >= r.xMin && x <= r.xMax && y >= r.yMin && y <= r.yMax;
        }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; }
        public Color color { get; set; } = Color.white;
        public TextAlignment alignment { get; set; }
        public TextAnchor anchor { get; set; }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string m_Text = "";
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class Mask : UIBehaviour { }
}

namespace TMPro
{
    public abstract class TMP_Text : UnityEngine.UI.MaskableGraphic
    {
        string m_Text = "";
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
