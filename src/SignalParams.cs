/*
 * Defines event payloads for the game event system and a reflection-based matcher against
 * achievement conditions. Each subclass pairs a static GetSignal, usable without an instance, with
 * a GetSignalLoc override that returns the same event type through a base reference.
 * CheckConditions compares the payload's public fields with condition parameters of the same name.
 * It succeeds only if all matched conditions hold.
 */
using System.Reflection;
using System.Collections.Generic;

public class SignalDieParams : SignalParams
{
	public bool suicide;
	public string shipId;
	public string enemyShipId;

	public int killerId;
	public string killerName;

	public static GameEventTypeEnum GetSignal()
	{
		return GameEventTypeEnum.LocalPlayerDie;
	}

	public override GameEventTypeEnum GetSignalLoc ()
	{
		return GetSignal ();
	}
}

public class SignalSwitchWeaponParams : SignalParams
{
	public WeaponEquipmentSlot slot;

	public static GameEventTypeEnum GetSignal()
	{
		return GameEventTypeEnum.LocalPlayerSwitchWeaponMode;
	}

	public override GameEventTypeEnum GetSignalLoc ()
	{
		return GetSignal ();
	}
}

public class SignalAchievementCompleteParams : SignalParams
{
    public Achievements.AchievementTemplate achievementTemplate;

    public static GameEventTypeEnum GetSignal()
    {
        return GameEventTypeEnum.AchievementComplete;
    }

    public override GameEventTypeEnum GetSignalLoc()
    {
        return GetSignal();
    }
}

public class SignalUpgradeCompleteParams : SignalParams
{
	public enum UpgradeType
	{
		subsystem,
		shipLevel,
		weapon
	}

	public UpgradeType upgradeType;
	public int level;
	public bool topLevel;

	public static GameEventTypeEnum GetSignal()
	{
		return GameEventTypeEnum.UpgradeComplete;
	}

	public override GameEventTypeEnum GetSignalLoc ()
	{
		return GetSignal ();
	}
}

public class SignalBuffUsedParams : SignalParams
{
	public string buffId;

	public static GameEventTypeEnum GetSignal()
	{
		return GameEventTypeEnum.BuffUsed;
	}

	public override GameEventTypeEnum GetSignalLoc ()
	{
		return GetSignal ();
	}
}

/// <summary>
/// The base type reports LocalPlayerSpawn and declares no fields, so CheckConditions on a base
/// instance returns true.
/// </summary>
public class SignalParams
{
	public virtual GameEventTypeEnum GetSignalLoc()
	{
		return GameEventTypeEnum.LocalPlayerSpawn;
	}

	public virtual bool CheckConditions(List<AchievementSingalParameters> parameters)
	{
		bool result = true;

		// Fields with no parameter of the same case-sensitive name are skipped. So are parameters
		// naming no field, and fields of types other than string, enum, bool, int and double.
		var fields = this.GetType ().GetFields();
		foreach ( FieldInfo field in fields )
		{
			var parameter = parameters.Find ( x => x.name.Equals(field.Name));
			if (parameter == null)
				continue;

			var value = field.GetValue (this);
			// Strings compare case-insensitively. The equals comparator requires a match and any
			// other comparator requires a mismatch; a null field never matches.
			if ( field.FieldType == typeof(string) )
			{
				result = result && ( (parameter.comparator == AchievementSingalParameters.Comparator.equals)  == (value != null && ((string)value).ToLower().Equals(parameter.valueString.ToLower())));
			}
			else if ( field.FieldType.IsEnum )
			{
				// Enums compare their integer value with valueInt, using the same equals-or-not
				// rule.
				result = result && ( (parameter.comparator == AchievementSingalParameters.Comparator.equals) == ((int)value == parameter.valueInt));
			}
			else if ( field.FieldType == typeof(bool) )
			{
				// Booleans ignore the comparator: valueInt 1 requires true, and any other value
				// requires false.
				result = result && ( (bool)value == ( parameter.valueInt == 1 ));
			}
			else if ( field.FieldType == typeof(int) )
			{
				// For example, level 3 with comparator less and valueInt 5 passes, since 3 < 5. A
				// comparator outside the four handled ones leaves the result unchanged.
				if ( parameter.comparator == AchievementSingalParameters.Comparator.equals )
				{
					result = result && ( (int)value == parameter.valueInt );
				}
				else if ( parameter.comparator == AchievementSingalParameters.Comparator.notEquals )
				{
					result = result && !( (int)value == parameter.valueInt );
				}
				else if ( parameter.comparator == AchievementSingalParameters.Comparator.less )
				{
					result = result && ( (int)value < parameter.valueInt );
				}
				else if ( parameter.comparator == AchievementSingalParameters.Comparator.more )
				{
					result = result && ( (int)value > parameter.valueInt );
				}
			}
			else if ( field.FieldType == typeof(double) )
			{
				if ( parameter.comparator == AchievementSingalParameters.Comparator.equals )
				{
					result = result && ( (double)value == parameter.valueDouble );
				}
				else if ( parameter.comparator == AchievementSingalParameters.Comparator.notEquals )
				{
					result = result && !( (double)value == parameter.valueDouble );
				}
				else if ( parameter.comparator == AchievementSingalParameters.Comparator.less )
				{
					result = result && ( (double)value < parameter.valueDouble );
				}
				else if ( parameter.comparator == AchievementSingalParameters.Comparator.more )
				{
					result = result && ( (double)value > parameter.valueDouble );
				}
			}

			// The first failed condition ends the check.
			if ( result == false )
				return false;
		}

		return true;
	}
}
