// Stand-in for Unity's Input, Touch and Camera. No screen or finger here: the host sets the touches,
// the mouse and the screen's size, and the orthographic camera turns screen points into world points.
namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        /// <summary>Set by the host each frame.</summary>
        public static Touch[] touches = new Touch[0];
        public static bool[] mouseButtons = new bool[3];
        public static Vector3 mousePosition;

        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetMouseButton(int button) => mouseButtons[button];
    }

    /// <summary>An orthographic camera whose view is centred on its position.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public float nearClipPlane = 0.3f;
        public int pixelWidth = 1080;
        public int pixelHeight = 1920;

        public static Camera main => GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>();

        private Vector3 ViewSize => new Vector3(orthographicSize * 2 * pixelWidth / pixelHeight, orthographicSize * 2);

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 p = transform.position;
            return new Vector3(p.x + (v.x - 0.5f) * ViewSize.x, p.y + (v.y - 0.5f) * ViewSize.y, p.z + v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z));

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 p = transform.position;
            return new Vector3(((w.x - p.x) / ViewSize.x + 0.5f) * pixelWidth, ((w.y - p.y) / ViewSize.y + 0.5f) * pixelHeight, w.z - p.z);
        }
    }
}
