/*
 * Moves this object by the main camera's horizontal movement each frame, scaled by Scale, keeping
 * its own height; LateUpdate runs after the camera has moved.
 */
using UnityEngine;

public class FollowCamera : MonoBehaviour
{
    public float Scale = 1;
    private Transform mTrans;
    private Vector3 prevPos;

    void Awake()
    {
        mTrans = transform;
    }

    // Использование LateUpdate для устранения дрожания
    void LateUpdate()
    {
        float lastY = mTrans.position.y;
        // prevPos starts at zero, so the first frame shifts by the camera's whole position times
        // Scale.
        Vector3 delta = (Camera.main.transform.position - prevPos) * Scale;
        mTrans.position = new Vector3(mTrans.position.x + delta.x, lastY, mTrans.position.z + delta.z);
        prevPos = Camera.main.transform.position;
    }
}
