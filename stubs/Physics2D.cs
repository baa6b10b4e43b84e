// Stand-in for Unity's 2D physics: a Rigidbody2D moves by its velocity each frame, and circle
// colliders that begin to overlap send OnTriggerEnter2D to the scripts on both objects.
namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    public class Collider2D : Behaviour
    {
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }
}
