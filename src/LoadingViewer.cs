/*
 * Holds a reference to a timer text, and its Start does nothing.
 */
using UnityEngine;
using UnityEngine.UI;


public class LoadingViewer : MonoBehaviour
{
    public Text TimerText;

    void Start() {

    }

}
