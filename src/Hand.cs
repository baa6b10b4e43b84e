using UnityEngine;

/// <summary>
/// Rotates the hand toward the joystick direction.
/// </summary>
public class Hand : MonoBehaviour
{
    void Update()
    {
        Vector2 stickDir = new Vector2(
        Terresquall.VirtualJoystick.GetAxis("Horizontal", 1),
        Terresquall.VirtualJoystick.GetAxis("Vertical", 1)
        );
        // Below the threshold the last rotation is kept, so the hand does not snap back when the
        // stick is released.
        if (stickDir.sqrMagnitude > 0.001f) //조이스틱 입력있을 때만 실행 ~1번
        {
            float angle = Mathf.Atan2(stickDir.y, stickDir.x) * Mathf.Rad2Deg; //조이스틱 입력 벡터 구하기
            //0.001보다 크면 실행, 아니면 실행X
            transform.rotation = Quaternion.Euler(0, 0, angle - 90); //조이스틱 벡터 방향에 따라 축 회전
        }
    }
}
