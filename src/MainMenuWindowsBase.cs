using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The main menu's windows: one shows at a time, the main one when none is open; the windows
/// opened before the current one are remembered so that Back returns to them.
/// </summary>
public class MainMenuWindowsBase : SingletonObject<MainMenuWindowsBase>
{
    [Serializable]
    public class WindowInfo
    {
        /// <summary>
        /// The window's object; its name is the name OpenWindow takes.
        /// </summary>
        public GameObject Panel;
        public bool isMain;

        public bool IsMainPanel()
        {
            return isMain;
        }
    }

    public WindowInfo[] windows;

    [Header("Buy windows")]
    /// <summary>
    /// The window OpenBuySoft, OpenBuyHard and OpenBuyPremium open, on their tab of buyPanels.
    /// </summary>
    public string buyWindowName = "Shop";
    public PanelManager buyPanels;
    public int buySoftTab = 0;
    public int buyHardTab = 1;
    public int buyPremiumTab = 2;

    /// <summary>
    /// Raised when the player closes the last open window.
    /// </summary>
    public event Action OnAllWindowsClosed;

    readonly List<WindowInfo> history = new List<WindowInfo>();
    WindowInfo current;
    bool forgetCurrent;

    /// <summary>
    /// Hides the other windows a frame after the scene starts, once the viewers in them have run their Start.
    /// </summary>
    protected virtual IEnumerator Start()
    {
        yield return null;
        if (current == null) Show(MainWindow);
    }

    WindowInfo MainWindow
    {
        get { return windows.FirstOrDefault(w => w.IsMainPanel()); }
    }

    /// <summary>
    /// The window shown now (the main one when none is open).
    /// </summary>
    public WindowInfo GetCurrentPanel()
    {
        return current ?? MainWindow;
    }

    /// <summary>
    /// Shows the window of that name and calls OpenWindow on its views. A window already in the
    /// history is gone back to.
    /// </summary>
    public virtual void OpenWindow(string name)
    {
        var window = windows.FirstOrDefault(w => w.Panel.name == name);
        if (window == null)
        {
            Debug.LogError("No main menu window " + name);
            return;
        }

        int index = history.IndexOf(window);
        if (index >= 0)
            history.RemoveRange(index, history.Count - index);
        else if (current != null && current != window && !current.IsMainPanel() && !forgetCurrent)
            history.Add(current);

        Show(window);
    }

    /// <summary>
    /// Back to the window opened before the current one, or to the main menu.
    /// </summary>
    public virtual void Back()
    {
        if (history.Count == 0)
        {
            GoMain(false);
            return;
        }
        var window = history[history.Count - 1];
        history.RemoveAt(history.Count - 1);
        Show(window);
    }

    /// <summary>
    /// Closes every window and shows the main menu; unless quiet (as when code moves on to another
    /// window), OnAllWindowsClosed is raised.
    /// </summary>
    public virtual void GoMain(bool quiet = true)
    {
        history.Clear();
        Show(MainWindow);
        if (!quiet && OnAllWindowsClosed != null) OnAllWindowsClosed();
    }

    /// <summary>
    /// The current window is not remembered: Back will not return to it.
    /// </summary>
    public void ForgetLast()
    {
        forgetCurrent = true;
    }

    public void OpenBuySoft()
    {
        OpenBuy(buySoftTab);
    }

    public void OpenBuyHard()
    {
        OpenBuy(buyHardTab);
    }

    public void OpenBuyPremium()
    {
        OpenBuy(buyPremiumTab);
    }

    void OpenBuy(int tab)
    {
        OpenWindow(buyWindowName);
        if (buyPanels) buyPanels.OpenPanel(tab);
    }

    void Show(WindowInfo window)
    {
        current = window;
        forgetCurrent = false;
        foreach (var w in windows)
        {
            if (w != window) w.Panel.SwitchActive(false);
        }
        if (window == null) return;

        window.Panel.SwitchActive(true);
        foreach (var viewer in window.Panel.GetComponentsInChildren<BaseViewer>(true))
        {
            viewer.OpenWindow();
        }
    }
}
