/*
 * Each LateUpdate moves the camera a smoothSpeed fraction of the way toward the followed transform
 * plus offset; without a transform it destroys itself.
 */
using UnityEngine;

public class CamFollow : MonoBehaviour
{
    public Transform player;
    public Vector3 offset = new Vector3(0f, 0f, -10f);
    public float smoothSpeed = 0.125f;

    [SerializeField] private bool autoFind;
    void Start()
    {
        if (autoFind)
        {
            player = GameObject.FindWithTag("Player").transform;
        }
    }

    void LateUpdate()
    {
        if (player != null)
        {
            Vector3 desiredPosition = player.position + offset;
            // A fixed factor per frame makes the catch-up speed depend on frame rate.
            Vector3 smoothedPosition = Vector3.Lerp(transform.position, desiredPosition, smoothSpeed);
            transform.position = smoothedPosition;
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
