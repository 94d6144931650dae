using UnityEngine;

/// <summary>
/// After a battle's results, shows the next of a list of main-menu windows (offers and the like),
/// one each time, in turn.
/// </summary>
public class WindowRotator : SingletonDontDestroy<WindowRotator>
{
    /// <summary>
    /// The names of the windows shown in turn.
    /// </summary>
    public string[] windowNames = new string[0];

    int next;

    public void ShowRotate()
    {
        if (windowNames.Length == 0 || SingletonObject<MainMenuWindowsBase>.Instance == null)
            return;

        SingletonObject<MainMenuWindowsBase>.Instance.OpenWindow(windowNames[next % windowNames.Length]);
        next = (next + 1) % windowNames.Length;
    }
}
