using UnityEngine;

public class Rotate : MonoBehaviour {
    private Vector3 angle;
	// Use this for initialization
	void Start () {
        this.angle = transform.eulerAngles;
	}
	
	// Update is called once per frame
	void Update () {
        // Spins about Y at 100 degrees per second regardless of frame rate, from a locally kept
        // angle.
        this.angle.y += Time.deltaTime * 100;
        transform.eulerAngles = this.angle;
	}
}
