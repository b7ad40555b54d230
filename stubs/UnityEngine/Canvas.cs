// Stands in for UnityEngine's UI support in the engine itself: Canvas (overrideSorting), ICanvasRaycastFilter,
// RectOffset and RectTransformUtility.ScreenPointToLocalPointInRectangle (plain geometry).
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public bool overrideSorting { get; set; }
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    [System.Serializable]
    public class RectOffset
    {
        [SerializeField] private int m_Left;
        [SerializeField] private int m_Right;
        [SerializeField] private int m_Top;
        [SerializeField] private int m_Bottom;

        public RectOffset()
        {
        }

        public RectOffset(int left, int right, int top, int bottom)
        {
            m_Left = left;
            m_Right = right;
            m_Top = top;
            m_Bottom = bottom;
        }

        public int right { get { return m_Right; } set { m_Right = value; } }
    }

    public static class RectTransformUtility
    {
        // The screen point's ray (from the camera, or straight into the screen without one) meets the
        // rect's plane; the point is given in the rect's local space. False when the ray misses the plane.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;

            Vector3 origin;
            Vector3 direction;
            if (cam == null)
            {
                origin = new Vector3(screenPoint.x, screenPoint.y, -100f);
                direction = Vector3.forward;
            }
            else
            {
                cam.ScreenRay(screenPoint, out origin, out direction);
            }

            Vector3 normal = rect.rotation * Vector3.back;
            float denominator = Vector3.Dot(direction, normal);
            if (Mathf.Approximately(denominator, 0f))
                return false;

            float distance = Vector3.Dot(rect.position - origin, normal) / denominator;
            if (distance < 0f)
                return false;

            Vector3 worldPoint = origin + direction * distance;
            localPoint = rect.InverseTransformPoint(worldPoint);
            return true;
        }
    }
}
