/*
 * A custom signal that keeps a name given at construction. Its condition check fails any template
 * that lists a parameter called "name".
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AchevementSignalCustom : AchievementSignalBase
{
    private string name;

    public AchevementSignalCustom(string param_name)
    {
        name = param_name;
    }

    public string GetName()
    {
        return name;
    }

    public override bool CheckConditions(List<AchievementSingalParameters> parameters)
    {
        foreach (AchievementSingalParameters param in parameters)
        {
            // The comparison ignores letter case, so "Name" and "NAME" also fail the check. An
            // empty parameter list passes.
            if (param.name.ToLower() == "name".ToLower())
            {
                return false;
            }
        }

        return true;
    }
}
