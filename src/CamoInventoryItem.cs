using UnityEngine;

/// <summary>
/// A camouflage: a texture laid over the ship's materials, or decals only when Decals is set.
/// </summary>
public class CamoInventoryItem : InventoryItem
{
    [Space(10)]
    public Texture Texture;
    public Texture Decals;
}
