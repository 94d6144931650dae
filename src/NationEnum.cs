using System;
using UnityEngine;

/// <summary>
/// Nation a ship belongs to; its flag is shown on the fleet tiles and slots.
/// </summary>
public enum NationEnum
{
    Britain = 0,
    Germany = 1,
    Japan = 2,
    USA = 3,
}

/// <summary>
/// The flag icon of one nation (InventoryManager.nations).
/// </summary>
[Serializable]
public class NationInfo
{
    public NationEnum nation;
    public Sprite icon;
}
