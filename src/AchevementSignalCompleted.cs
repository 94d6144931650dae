/*
 * Checks whether a completed achievement's type meets the "type" conditions in a parameter list,
 * using the type read from its template when the signal is built.
 */
using System.Collections.Generic;
using Achievements;
using UnityEngine;

public class AchevementSignalCompleted : AchievementSignalBase {
    private AchievementTemplate.AchType type;

    public AchevementSignalCompleted(AchievementBase achievement) {
        this.type = achievement.template.type;
    }

    public override bool CheckConditions(List<AchievementSingalParameters> parameters) {
        foreach (AchievementSingalParameters param in parameters) {
            // The test passes when the equality and the comparator agree. With equals, a value of
            // 3 fails unless the type is 3. With notEquals, more or less, it fails only when the
            // type is 3. Other parameter names are ignored.
            if (param.name.ToLower() == "type".ToLower() && (param.comparator == AchievementSingalParameters.Comparator.equals) != ((int)type == param.valueInt)) {
                return false;
            }
        }

        return true;
    }
}
