/*
 * Serializable pair of a characteristic and its upgrade value per count.
 */
using System;

[System.Serializable]
public class UpgradeInfo
{
	public CharacteristicsEnum type;
	public float valuePerCount;
}
