/*
 * A test helper that activates a list of game objects: all at once in Start when auto is set, or
 * otherwise from on-screen buttons.
 */
using UnityEngine;

public class TestEnabler : MonoBehaviour {

    public GameObject[] objects;
    int index = 0;
    bool start = false;

    public bool auto = false;

    void OnGUI()
    {
        if (auto) return;

        // Checking the length first stops the button from indexing past the end once every object
        // has been enabled in turn.
        if (objects.Length > index && GUI.Button(new Rect(10, 10, 150, 100), "Enable " + objects[index].name))
        {
            objects[index].SwitchActive(true);
            index++;
        }

        // The "Start all" button is drawn every frame, but the flag makes it act only once; null
        // entries are skipped.
        if (GUI.Button(new Rect(10, 130, 150, 100), "Start all") && !start)
        {
            start = true;
            foreach (var go in objects) if (go != null) go.SwitchActive(true);
        }
    }

    void Start() {
        if (!auto) return;
        foreach (var go in objects) if (go != null) go.SwitchActive(true);
    }
}
