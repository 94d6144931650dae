/// <summary>
/// While active, heals an owner controlled on this client by half of power every half second of
/// active time, drawing down the counter that the base Update fills.
/// </summary>
public class AbilityHeal : Ability
{
    protected override void Update()
    {
        base.Update();

        if (active)
        {
            if (owner.photonView.isMine && currentActiveCounter > 0.5)
            {
                currentActiveCounter -= 0.5f;
                owner.AddSubHp((int)(power / 2));
            }
        }
    }
}
