/*
 * Touch control for an orthographic camera: one finger pans, and two fingers pan, rotate about the
 * view axis and zoom. oldTouchPositions holds the previous frame's touches, and a null second
 * entry marks one-finger mode. When the finger count changes, the positions are reseeded for that
 * frame instead of producing a jump. Movement is scaled by orthographicSize over pixel height, so
 * the world moves as far as the finger does on screen.
 */
using UnityEngine;

public class TouchCamera : MonoBehaviour
{
    private Vector2 oldTouchVector;
    private float oldTouchDistance;
    private Camera camera;

    void Start()
    {
        camera = GetComponent<Camera>();
    }

    /// <summary>
    /// Both entries null means no touch was held last frame.
    /// </summary>
    private Vector2?[] oldTouchPositions =
    {
     null,
     null
 };

    void Update()
    {
        {
            if (Input.touchCount == 0)
            {
                oldTouchPositions[0] = null;
                oldTouchPositions[1] = null;
            }
            else if (Input.touchCount == 1)
            {
                // Reseeds when coming from no touch or from two-finger mode, so the first frame
                // doesn't move the camera.
                if (oldTouchPositions[0] == null || oldTouchPositions[1] != null)
                {
                    oldTouchPositions[0] = Input.GetTouch(0).position;
                    oldTouchPositions[1] = null;
                }
                else
                {
                    Vector2 newTouchPosition = Input.GetTouch(0).position;
                    // Converts the pixel delta to world units; orthographicSize is half the view
                    // height. With size 5 and a 1000 pixel height, a 100 pixel drag moves 1 unit.
                    transform.position += transform.TransformDirection((Vector3)((oldTouchPositions[0]-newTouchPosition) * camera.orthographicSize / camera.pixelHeight*2));
                    oldTouchPositions[0] = newTouchPosition;
                }
            }
            else
            {
                if (oldTouchPositions[1] == null)
                {
                    oldTouchPositions[0] = Input.GetTouch(0).position;
                    oldTouchPositions[1] = Input.GetTouch(1).position;
                    this.oldTouchVector = (oldTouchPositions[0] - oldTouchPositions[1]).Value;
                    this.oldTouchDistance = oldTouchVector.magnitude;
                }
                else
                {
                    Vector2 screen = new Vector2(camera.pixelWidth, camera.pixelHeight);

                    Vector2[] newTouchPositions = {
                     Input.GetTouch(0).position,
                     Input.GetTouch(1).position
                 };
                    Vector2 newTouchVector = newTouchPositions[0] - newTouchPositions[1];
                    float newTouchDistance = newTouchVector.magnitude;

                    // (p0 + p1 - screen) is twice the midpoint's offset from the centre. Adding
                    // the old midpoint's offset here and subtracting the new one after the rotate
                    // and zoom keeps the world point under the fingers following them.
                    transform.position += transform.TransformDirection((Vector3)((oldTouchPositions[0] + oldTouchPositions[1] - screen) * camera.orthographicSize / screen.y));
                    // The 2D cross product over both lengths is sin of the turn angle; clamping
                    // keeps Asin defined under float error, and dividing by Deg2Rad converts
                    // radians to degrees.
                    transform.localRotation *= Quaternion.Euler(new Vector3(0, 0, Mathf.Asin(Mathf.Clamp((oldTouchVector.y * newTouchVector.x - oldTouchVector.x * newTouchVector.y) / oldTouchDistance / newTouchDistance, -1f, 1f)) / Mathf.Deg2Rad));
                    // Zoom by the ratio of finger spacings: going from 200 to 400 pixels apart
                    // halves the size, a 2x zoom in.
                    camera.orthographicSize *= oldTouchDistance / newTouchDistance;
                    transform.position -= transform.TransformDirection((Vector3)((newTouchPositions[0] + newTouchPositions[1] - screen) * camera.orthographicSize / screen.y));

                    oldTouchPositions[0] = newTouchPositions[0];
                    oldTouchPositions[1] = newTouchPositions[1];
                    oldTouchVector = newTouchVector;
                    oldTouchDistance = newTouchDistance;
                }
            }
        }
    }
}
