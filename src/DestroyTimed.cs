using UnityEngine;

public class DestroyTimed : MonoBehaviour {

	public float time = 5;
        // Use this for initialization
	void Start () {
		// Delay counts from Start, not Awake; zero or negative removes the object at the end of
		// this frame.
		Destroy(gameObject, time);
	}
}
