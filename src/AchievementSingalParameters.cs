/*
 * One serializable condition: the field name a signal checks, a comparator, and typed values, of
 * which each signal reads one.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[System.Serializable]
public class AchievementSingalParameters {
    public string name;
    public ObscuredString op;

    public enum Comparator {
        equals,
        notEquals,
        more,
        less
    }

    public Comparator comparator = Comparator.equals;

    public double valueDouble = 0;
    public int valueInt = 0;
    public string valueString;
}
