using UnityEngine;

/// <summary>
/// Torpedo tubes: a shot sends one torpedo a tube along the tubes' heading, fanned out by the
/// dispersion; each runs until it hits or has covered the firing range.
/// </summary>
public class TorpedoLauncher : Weapon
{
    public TorpedoBullet torpedo;

    public override bool IsRequireSelection => true;

    public override void Shoot(BaseNetworkPlayer owner)
    {
        base.Shoot(owner);
        if (!owner.photonView.isMine)
            return;

        float range = CachedCharacteristics[CharacteristicsEnum.FiringRange];
        float dispersion = CachedCharacteristics.ContainsKey(CharacteristicsEnum.Dispersion) ? CachedCharacteristics[CharacteristicsEnum.Dispersion] : 0f;
        // Angle between neighbouring torpedoes: Dispersion units apart at full range.
        float spread = Mathf.Atan(dispersion / range) * Mathf.Rad2Deg;

        ownerEquipmentController.NetworkLaunch(this, transform.rotation, 0f, spread);
    }

    public override void Launch(Quaternion rotation, float angle, float maxDispersion, BaseNetworkPlayer owner)
    {
        float speed = CachedCharacteristics[CharacteristicsEnum.ShellSpeed];
        float shellDamage = CachedCharacteristics[CharacteristicsEnum.ShellDamage];
        float liveTime = CachedCharacteristics[CharacteristicsEnum.FiringRange] / speed;
        for (int i = 0; i < barrels; i++)
        {
            Transform firepoint = firepoints[i % firepoints.Count];
            var heading = Quaternion.Euler(0f, rotation.eulerAngles.y, 0f);
            var shot = torpedo.gameObject.Spawn<TorpedoBullet>(firepoint.position, heading);
            shot.Init(owner, this, speed, shellDamage, angle + (i - (barrels - 1) / 2f) * maxDispersion, liveTime);
        }
    }
}
