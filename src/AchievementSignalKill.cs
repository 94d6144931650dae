/*
 * Signal for kills. Its check returns true for every parameter list, so any kill meets the
 * conditions.
 */
using System.Collections.Generic;
using Achievements;
using UnityEngine;

public class AchievementSignalKill : AchievementSignalBase {
    public AchievementSignalKill() {
    }

    public override bool CheckConditions(List<AchievementSingalParameters> parameters) {
        foreach (AchievementSingalParameters param in parameters) {
        }
        return true;
    }
}
