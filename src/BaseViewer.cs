using UnityEngine;

/// <summary>
/// A main-menu window's view: MainMenuWindowsBase calls OpenWindow each time its window opens.
/// </summary>
public class BaseViewer : MonoBehaviour
{
    /// <summary>
    /// Fills the window when it opens; views override it.
    /// </summary>
    public virtual void OpenWindow()
    {
    }
}
