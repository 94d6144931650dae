/*
 * Base signal that accepts every parameter list; subclasses override the check for their own
 * fields.
 */
using System.Collections.Generic;
using Achievements;
using UnityEngine;

[System.Serializable]
public class AchievementSignalBase {
    public AchievementSignalBase() {
    }

    public virtual bool CheckConditions(List<AchievementSingalParameters> parameters) {
        return true;
    }
}
