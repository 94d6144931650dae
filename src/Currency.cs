using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// One wallet of CurrencyManager: its balance (the inspector value is a new player's balance), icon
/// and the hard currency paid for each missing unit when a price is topped up.
/// </summary>
[Serializable]
public class Currency
{
    public CurrencyType type;
    public ObscuredInt value;
    public Sprite icon;
    public float hardConvertCource;

    public ObscuredInt Value
    {
        get { return value; }
        set { this.value = value; }
    }
}
