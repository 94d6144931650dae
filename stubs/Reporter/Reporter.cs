// Stand-in for Unity Logs Viewer's Reporter component (global namespace; asset not rebuilt): draws
// nothing; it only counts the OnGUI passes that ReporterGUI forwards to it.
using UnityEngine;

public class Reporter : MonoBehaviour
{
    public int DrawCount { get; private set; }

    public void OnGUIDraw() { DrawCount++; }
}
