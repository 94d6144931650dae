/*
 * Gives scenes a public method that shuts the application down.
 */
using UnityEngine;

public class ExampleScene : MonoBehaviour {
    public void quit()
    {
        // Ignored in the Unity editor; only built players quit.
        Application.Quit();
    }
}
