/*
 * Moves this object toward the pointer at moveSpeed world units per second while a finger or the
 * left mouse button is held. Touch takes priority: only the first touch is read, and the mouse is
 * checked only when there is no touch.
 */
using UnityEngine;

public class CombatMovement : MonoBehaviour
{
    public float moveSpeed = 5f;
    private Vector3 targetPosition;
    private bool isTouching;
    private Camera mainCamera;

    void Start()
    {
        mainCamera = Camera.main;
        targetPosition = transform.position;
    }

    void Update()
    {
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);

            Vector3 touchWorldPosition = mainCamera.ScreenToWorldPoint(touch.position);
            // Zeroing z keeps the target on the z = 0 plane rather than at the camera's depth.
            touchWorldPosition.z = 0; 

            switch (touch.phase)
            {
                case TouchPhase.Began:
                case TouchPhase.Moved:
                case TouchPhase.Stationary:
                    targetPosition = touchWorldPosition;
                    isTouching = true;
                    break;
                case TouchPhase.Ended:
                case TouchPhase.Canceled:
                    isTouching = false;
                    break;
            }
        }
        else if (Input.GetMouseButton(0))
        {
            Vector3 mousePosition = mainCamera.ScreenToWorldPoint(Input.mousePosition);
            mousePosition.z = 0;
            targetPosition = mousePosition;
            isTouching = true;
        }
        else
        {
            isTouching = false;
        }

        if (isTouching)
        {
            // MoveTowards never overshoots, so the object settles exactly on the target; releasing
            // input leaves it where it is.
            transform.position = Vector3.MoveTowards(transform.position, targetPosition, moveSpeed * Time.deltaTime);
        }
    }
}
