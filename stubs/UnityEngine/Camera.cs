// Stands in for UnityEngine.Camera and Screen: a 1920 x 1080 screen and the camera's projection as plain
// math from its transform (perspective with fieldOfView, or orthographic with orthographicSize).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width
        {
            get { return 1920; }
        }

        public static int height
        {
            get { return 1080; }
        }
    }

    public class Camera : Behaviour
    {
        // The first enabled camera tagged "MainCamera" on an active object.
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera.isActiveAndEnabled && camera.CompareTag("MainCamera"))
                        return camera;
                }
                return null;
            }
        }

        // Vertical angle of view in degrees.
        public float fieldOfView { get; set; } = 60f;

        public bool orthographic { get; set; }

        // Half the view's height in world units.
        public float orthographicSize { get; set; } = 5f;

        public float nearClipPlane { get; set; } = 0.3f;

        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        // Half the view's width and height at the given depth.
        private Vector2 HalfExtents(float depth)
        {
            float halfHeight = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * depth;
            return new Vector2(halfHeight * aspect, halfHeight);
        }

        // Pixels from the screen's bottom-left corner; z is the depth in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfExtents(local.z);
            return new Vector3(
                (local.x / half.x * 0.5f + 0.5f) * Screen.width,
                (local.y / half.y * 0.5f + 0.5f) * Screen.height,
                local.z);
        }

        // The point at the screen position, position.z in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfExtents(position.z);
            Vector3 local = new Vector3(
                (position.x / Screen.width * 2f - 1f) * half.x,
                (position.y / Screen.height * 2f - 1f) * half.y,
                position.z);
            return transform.position + transform.rotation * local;
        }

        // From the near plane, through the screen point, away from the camera.
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin;
            Vector3 direction;
            ScreenRay(position, out origin, out direction);
            return new Ray(origin, direction);
        }

        internal void ScreenRay(Vector3 position, out Vector3 origin, out Vector3 direction)
        {
            origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            direction = orthographic ? transform.forward : (origin - transform.position).normalized;
        }
    }
}
