/*
 * Checks an upgrade's name against the "upgradeName" conditions. The name comes from a game object
 * or from plain text, and it is compared without regard to case.
 */
using System.Collections.Generic;
using Achievements;
using UnityEngine;

public class AchevementSignalUpgrade : AchievementSignalBase {
    private string upgradeName;

    public AchevementSignalUpgrade(GameObject upgrade) {
        // Unity adds "(Clone)" to the names of instantiated objects, so a spawned "Shield(Clone)"
        // compares as "Shield".
        this.upgradeName = upgrade.name.Replace("(Clone)", string.Empty);
    }

    public AchevementSignalUpgrade(string name) {
        upgradeName = name;
    }

    public override bool CheckConditions(List<AchievementSingalParameters> parameters) {
        foreach (AchievementSingalParameters param in parameters) {
            // Like the type check: with equals, names must match; with any other comparator, a
            // match fails the condition.
            if (param.name.ToLower() == "upgradeName".ToLower() && (param.comparator == AchievementSingalParameters.Comparator.equals) != upgradeName.ToLower().Equals(param.valueString.ToLower())) {
                return false;
            }
        }

        return true;
    }
}
