/*
 * Moves the owner's ship between the surface and a depth of DIVE_DEPTH while the ability is
 * active, easing speed toward a fast or slow rate. It also tracks an oxygen supply capped at
 * power. Under water, oxygen drains one unit per second; at zero it forces deactivation, and the
 * local player sees an emergency ascent message. At or near the surface the supply refills at
 * OxygenAddSpeed. Everything runs only in battle scenes, and the oxygen bar is driven only for the
 * local player.
 */
using Bralavik;
using I2.Loc;
using UnityEngine;

public class AbilityDive : Ability
{
    public const int DIVE_DEPTH = 15;
    public const float DIVE_SPEED = 5f;
    public const float MIN_DIVE_SPEED = 1f;

    private float CurrentDepth = 0;
    private float NeedDepth = 0;
    float CurrentOxygenSupplies = 0;

    private float CurrentDiveSpeed = 0;
    private float OxygenAddSpeed = 1.5f;


    protected override void Start()
    {
        if (SceneManager.Instance.IsBattle)
        {
            // The supply starts full; power is also the cap used by the clamp in Update.
            CurrentOxygenSupplies = power;
        }
    }

    protected override void Update()
    {
        if (!SceneManager.Instance.IsBattle)
        {
            return;
        }

        // The base Update may destroy the ability on owner death, so Destroyed is checked right
        // after it.
        base.Update();

        if (Destroyed)
            return;

        if (owner != null)
        {
            owner.IsUnderWater = IsUnderWater();
        }
        else return;

        if (owner.CurrentShip == null || !owner.isLife) return;


        float dir = 0f;
        if (active)
        {
            // The target depth is -15 while active and 0 otherwise, and dir holds the sign of the
            // motion.
            NeedDepth = -DIVE_DEPTH;
            dir = -1;
        }
        else
        {
            NeedDepth = 0;
            dir = 1;
        }

        float diff = Mathf.Abs(NeedDepth - CurrentDepth);
        // Within 0.1 of the target the ship stops moving and the speed resets, so the next dive
        // eases up from zero.
        if (diff > 0.1f)
        {
            if (dir == -1)
            {
                // -CurrentDepth * 2 < DIVE_DEPTH means shallower than half depth (7.5). A descent
                // runs fast in the upper half and slows in the lower half. Lerp by deltaTime eases
                // the speed gradually rather than jumping.
                if (-CurrentDepth * 2 < DIVE_DEPTH) CurrentDiveSpeed = Mathf.Lerp(CurrentDiveSpeed, DIVE_SPEED, Time.deltaTime);
                else CurrentDiveSpeed = Mathf.Lerp(CurrentDiveSpeed, MIN_DIVE_SPEED, Time.deltaTime);
            }
            if (dir == 1)
            {
                // An ascent is the mirror image: fast from deep water, slowing near the surface.
                if (-CurrentDepth * 2 < DIVE_DEPTH) CurrentDiveSpeed = Mathf.Lerp(CurrentDiveSpeed, MIN_DIVE_SPEED, Time.deltaTime);
                else CurrentDiveSpeed = Mathf.Lerp(CurrentDiveSpeed, DIVE_SPEED, Time.deltaTime);
            }

            CurrentDepth += dir * CurrentDiveSpeed * Time.deltaTime;
            // The clamp keeps depth within [-15, 0], so an overshoot on a long frame cannot leave
            // that range.
            CurrentDepth = Mathf.Clamp(CurrentDepth, -DIVE_DEPTH, 0);

            owner.moveAnimation.SetVerticalOffset(CurrentDepth);
        }
        else
        {
            CurrentDiveSpeed = 0;
        }

        if (!IsUnderWater())
        {
            if (CurrentOxygenSupplies < power)
            {
                CurrentOxygenSupplies += Time.deltaTime * OxygenAddSpeed;
                if (owner == SingletonObject<NetworkManager>.Instance.LocalPlayer)
                {
                    SingletonObject<SpecialUIElementsManager>.Instance.OxygenBar.SetActive(true);
                }
            }
            else
            {
                if (owner == SingletonObject<NetworkManager>.Instance.LocalPlayer)
                {
                    SingletonObject<SpecialUIElementsManager>.Instance.OxygenBar.SetActive(false);
                }
            }
        }
        else
        {
            if (CurrentOxygenSupplies <= 0)
            {
                // Out of oxygen forces ascent through Deactivate, which removes the buffs and starts
                // the reload.
                if (active) Deactivate();
                if (owner == SingletonObject<NetworkManager>.Instance.LocalPlayer)
                {
                    SingletonObject<StartMatchController>.Instance.InfoText.text = ScriptLocalization.Get("EmergencyAscent").ToUpper();
                    SingletonObject<StartMatchController>.Instance.InfoText.enabled = true;
                    StartCoroutine(SingletonObject<StartMatchController>.Instance.WaitAndHideInfoText(7));
                }
            }
            else
            {
                // Oxygen drains at one unit per second of game time while submerged.
                CurrentOxygenSupplies -= Time.deltaTime;
            }

            if (owner == SingletonObject<NetworkManager>.Instance.LocalPlayer)
            {
                SingletonObject<SpecialUIElementsManager>.Instance.OxygenBar.SetActive(true);
            }
        }

        // The clamp undoes any overshoot from the refill step, and fillAmount then stays in [0,
        // 1].
        CurrentOxygenSupplies = Mathf.Clamp(CurrentOxygenSupplies, 0, power);
        if (owner == SingletonObject<NetworkManager>.Instance.LocalPlayer)
        {
            SingletonObject<SpecialUIElementsManager>.Instance.OxygenBarFill.fillAmount = CurrentOxygenSupplies / power;
        }
    }

    public bool IsUnderWater()
    {
        // DIVE_DEPTH / 10 is integer division: 15 / 10 gives 1, so the ship counts as under water
        // from depth -1 downward.
        return CurrentDepth <= -DIVE_DEPTH / 10;
    }

    protected override void Destroy()
    {
        base.Destroy();

        if (owner == SingletonObject<NetworkManager>.Instance.LocalPlayer)
        {
            SingletonObject<SpecialUIElementsManager>.Instance.OxygenBar.SetActive(false);
            SingletonObject<StartMatchController>.Instance.InfoText.enabled = false;
        }

        if (owner != null)
        {
            owner.IsUnderWater = false;
        }
        // Removes the whole game object; this is the engine's Destroy taking an object, not the
        // parameterless override above.
        Destroy(gameObject);
    }
}
