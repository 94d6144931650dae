/// <summary>
/// Sorts characteristics for display. IsWeapon picks out seven weapon stats and IsPercent picks out
/// three percentage stats. GetFormat checks for percent first, then ReloadTime and ActiveTime for
/// secondsD10, and gives normal for everything else.
/// </summary>
internal static class CharacteristicsEnumExtensions
{
	public static bool IsWeapon (this CharacteristicsEnum characteristic)
	{
		return characteristic == CharacteristicsEnum.Dispersion 
			|| characteristic == CharacteristicsEnum.DispersionCoef
			|| characteristic == CharacteristicsEnum.FiringRange
			|| characteristic == CharacteristicsEnum.ReloadTime
			|| characteristic == CharacteristicsEnum.RotationSpeed
			|| characteristic == CharacteristicsEnum.ShellDamage
			|| characteristic == CharacteristicsEnum.ShellSpeed
			;
	}

	public static bool IsPercent (this CharacteristicsEnum characteristic)
	{
		return characteristic == CharacteristicsEnum.NonCritDamage
			|| characteristic == CharacteristicsEnum.CritDamage
			|| characteristic == CharacteristicsEnum.DetectRadiusBoost
			;
	}

	public static CaharacteristicsFormat GetFormat (this CharacteristicsEnum characteristic)
	{
		if (IsPercent(characteristic))
			return CaharacteristicsFormat.percent;
		// ReloadTime is both a weapon stat and a secondsD10 stat; it reaches this check because
		// IsPercent leaves it out.
		if (characteristic == CharacteristicsEnum.ReloadTime 
			|| characteristic == CharacteristicsEnum.ActiveTime)
		{
			return CaharacteristicsFormat.secondsD10;
		}
		return CaharacteristicsFormat.normal;
	}
}
