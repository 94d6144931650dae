/*
 * Applies damage over time to one player. Init copies the lifetime and damage percent from the
 * BuffsManager prefab for the given type and records the victim and the damage owner. Update then
 * deals damage about once per second and, when the lifetime ends, asks the victim to drop this
 * object from its list.
 */
using UnityEngine;


public class DotObject : MonoBehaviour
{
    public BaseNetworkPlayer.DotStatus DotType;

    private float LiveTime;
    private float DamagePercent;
    private BaseNetworkPlayer Victim;
    private bool StartFlag;
    private BaseNetworkPlayer damageOwner;

    void Update()
    {
        if (StartFlag)
        {
            LiveTime -= Time.deltaTime;
            secondTimer += Time.deltaTime;
            // Expiry is checked before damage, so no tick is dealt on the frame the effect ends.
            if (LiveTime < 0)
            {
                StartFlag = false;
                Victim.RemoveDotFromList(this);
                return;
            }
            // The timer resets to zero rather than subtracting one, so any overshoot is dropped
            // and ticks land slightly more than a second apart.
            if (secondTimer > 1)
            {
                secondTimer = 0;
                // Damage is a negative share of max HP truncated toward zero. For example, 5% of
                // 1130 is -56.5, which applies -56.
                Victim.AddSubHp((int)(-DamagePercent * Victim.MaxHp / 100), damageOwner, null);
                Debug.Log("Player: " + Victim.PlayerName + " take Dot Damage by : " + damageOwner.PlayerName);
            }
        }
    }

    public void Init(int ownerID, BaseNetworkPlayer victim, BaseNetworkPlayer.DotStatus dotType)
    {
        // The owner is looked up from the Photon id so the damage is credited to that player.
        damageOwner = NetworkManager.Instance.GetPlayerFromPhoton(ownerID);
        DotItem dotItem = null;
        // Only fire and submersion choose a source prefab.
        switch (dotType)
        {
            case BaseNetworkPlayer.DotStatus.fire:
                dotItem = BuffsManager.Instance.FireDotPref.GetComponent<DotItem>();
                break;
            case BaseNetworkPlayer.DotStatus.submersion:
                dotItem = BuffsManager.Instance.SubmDotPref.GetComponent<DotItem>();
                break;
        }
        DotType = dotType;
        LiveTime = dotItem.LiveTime;
        DamagePercent = dotItem.DamagePercent;
        Victim = victim;
        StartFlag = true;
    }

    private float secondTimer = 0;
}
