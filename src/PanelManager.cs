using System;
using UnityEngine;

/// <summary>
/// Tabs or pages of a window: OpenPanel shows the panels set for that index and hides the others.
/// </summary>
public class PanelManager : MonoBehaviour
{
    [Serializable]
    public class PanelInfo
    {
        /// <summary>
        /// The index the views pass (a category value, so it may be negative).
        /// </summary>
        public int index;
        public GameObject panel;
    }

    public PanelInfo[] panels;

    public void OpenPanel(int index)
    {
        foreach (var info in panels)
        {
            info.panel.SwitchActive(info.index == index);
        }
    }
}
