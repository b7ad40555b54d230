// Stands in for UnityEngine.GUILayer and GUIElement: a camera's GUILayer finds the GUI element under a
// screen point. An element covers the screen rectangle given by its transform in viewport units
// (position = centre, localScale = size); where several overlap, the one with the greatest z is on top.
namespace UnityEngine
{
    public class GUIElement : Behaviour
    {
        public Rect GetScreenRect()
        {
            Vector3 position = transform.position;
            Vector3 scale = transform.localScale;
            return new Rect(
                (position.x - scale.x * 0.5f) * Screen.width,
                (position.y - scale.y * 0.5f) * Screen.height,
                scale.x * Screen.width,
                scale.y * Screen.height);
        }

        public bool HitTest(Vector3 screenPosition)
        {
            return GetScreenRect().Contains(screenPosition);
        }
    }

    public class GUILayer : Behaviour
    {
        public GUIElement HitTest(Vector3 screenPosition)
        {
            GUIElement top = null;
            foreach (GUIElement element in FindObjectsOfType<GUIElement>())
            {
                if (!element.isActiveAndEnabled || !element.HitTest(screenPosition))
                    continue;
                if (top == null || element.transform.position.z > top.transform.position.z)
                    top = element;
            }
            return top;
        }
    }
}
