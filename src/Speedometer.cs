/*
 * Drives a vertical speed gauge with two markers, one for the selected throttle step and one for
 * actual speed. Start reads the bar's world corners, and the gearbox mark's starting height
 * becomes the zero line. Draw moves each marker toward the top for forward values and toward the
 * bottom for reverse ones.
 */
using UnityEngine;
using UnityEngine.UI;

public class Speedometer : SingletonObject<Speedometer> {

    public float minY;
    public float maxY;
    public float zeroY;
    public RectTransform bar;
    public Transform gearboxMark;
    public Transform currentSpeedMark;
    public Text currentSpeedText;
    public AudioClip changeGearSound;
    private float gearboxX;
    private float currentSpeedX;
    void Start () {
        Vector3[] v = new Vector3[4];

        bar.GetWorldCorners(v);

        // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so index 0 gives
        // the bottom and index 1 the top. This overwrites any inspector values.
        this.minY = v[0].y;
        this.maxY = v[1].y;

        this.zeroY = gearboxMark.position.y;
        this.gearboxX = gearboxMark.position.x;
        this.currentSpeedX = currentSpeedMark.position.x;
    }

    internal void Draw(float step, float realSpeed, float maxSpeedForward, float maxSpeedBackward){
        if (step == 0) {
            gearboxMark.position = new Vector3(gearboxX, zeroY);
        } else if (step > 0) {
            // Lerp clamps its fraction to 0..1, so step 0.5 sits halfway to the top and steps
            // above 1 pin there.
            gearboxMark.position = new Vector3(gearboxX, Mathf.Lerp(zeroY, maxY, step));
        } else if (step < 0) {
            gearboxMark.position = new Vector3(gearboxX, Mathf.Lerp(zeroY, minY, -step));
        }

        if (realSpeed == 0) {
            currentSpeedMark.position = new Vector3(currentSpeedX, zeroY);
        } else if (realSpeed > 0) {
            // Speed is normalised by the forward maximum: 10 of 20 puts the mark halfway between
            // zero and the top.
            currentSpeedMark.position = new Vector3(currentSpeedX, Mathf.Lerp(zeroY, maxY, realSpeed / maxSpeedForward));
        } else if (realSpeed < 0){
            currentSpeedMark.position = new Vector3(currentSpeedX, Mathf.Lerp(zeroY, minY, -realSpeed / maxSpeedBackward ));
        }

        // The cast truncates toward zero, so -3.7 displays as -3.
        currentSpeedText.text = ((int)realSpeed).ToString();

    }
}
