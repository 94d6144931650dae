using UnityEngine;

/// <summary>
/// A ship's horn; its sound plays in the customise window and in battle.
/// </summary>
public class HornInventoryItem : InventoryItem
{
    [Space(10)]
    public AudioClip sound;
}
