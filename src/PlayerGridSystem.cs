using UnityEngine;

/// <summary>
/// Map movement: moves the player one cell at a time along the stronger axis of the joystick, at
/// most one step every stepDelay seconds.
/// </summary>
public class PlayerGridSystem : MonoBehaviour
{
    [SerializeField] private float stepDelay = 0.2f;
    private float stepCount;

    void Update()
    {
        stepCount -= Time.deltaTime;
        Vector2 stickDir = new Vector2(
        Terresquall.VirtualJoystick.GetAxis("Horizontal", 1),
        Terresquall.VirtualJoystick.GetAxis("Vertical", 1)
        );
        if (stepCount > 0 || stickDir.sqrMagnitude <= 0.001f) return;

        if (Mathf.Abs(stickDir.x) >= Mathf.Abs(stickDir.y))
        {
            transform.position += new Vector3(Mathf.Sign(stickDir.x), 0);
        }
        else
        {
            transform.position += new Vector3(0, Mathf.Sign(stickDir.y));
        }
        stepCount = stepDelay;
    }
}
