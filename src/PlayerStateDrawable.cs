/*
 * Writes one player stat into a child Text named "Value" each time the object is enabled. The stat
 * is shown either as a float or truncated to an integer.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class PlayerStateDrawable : MonoBehaviour
{
    public PlayerStatsEnum stat;
    public bool isFloat;

    protected Text value;

    protected virtual void OnEnable()
    {
        if (value == null)
        {
            // The child text is looked up once and cached. If it is missing, or PlayerInfo has no
            // instance, nothing is drawn.
            value = transform.Find("Value")?.GetComponent<Text>();
        }
        if (SingletonObject<PlayerInfo>.Instance == null || value == null)
            return;

        if (isFloat)
            value.text = SingletonObject<PlayerInfo>.Instance.GetPlayerStat(stat).ToString();

        else
            value.text = ((int)SingletonObject<PlayerInfo>.Instance.GetPlayerStat(stat)).ToString();
    }
}
