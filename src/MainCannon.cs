using UnityEngine;

/// <summary>
/// Main guns: a shot raises the barrels for the distance to the aim point and sends the salvo to
/// every client, where each barrel fires a shell from the pool with the gun's dispersion. In AP
/// mode the shells hit with other damage multipliers.
/// </summary>
public class MainCannon : Weapon
{
    /// <summary>
    /// Drop of a shell's flight path: CannonBullet bends it down by atan(30·dt / speed) a frame,
    /// so a shell lands at 2·speed²/30 · sin(elevation).
    /// </summary>
    public const float SHELL_DROP = 30f;

    public CannonBullet bullet;

    /// <summary>Chances that a hit sets the target on fire or floods it.</summary>
    public float flameChance = 0.05f;
    public float submersionChance = 0.02f;

    protected float baseDamageMult = 1f;
    protected float critDamageMult = 1f;

    public void SetAPMode(bool on, float baseDamageMult, float critDamageMult)
    {
        this.baseDamageMult = on ? baseDamageMult : 1f;
        this.critDamageMult = on ? critDamageMult : 1f;
    }

    public override void Shoot(BaseNetworkPlayer owner)
    {
        base.Shoot(owner);
        // Every client stamps the reload; only the owner's client sends the shells.
        if (!owner.photonView.isMine)
            return;

        float range = CachedCharacteristics[CharacteristicsEnum.FiringRange];
        float speed = CachedCharacteristics[CharacteristicsEnum.ShellSpeed];
        Vector3 toTarget = TargetPos - transform.position;
        toTarget.y = 0f;
        float distance = Mathf.Min(toTarget.magnitude, range);
        float elevation = Mathf.Asin(Mathf.Clamp01(distance * SHELL_DROP / (2f * speed * speed))) * Mathf.Rad2Deg;

        // The spread grows with distance: Dispersion units at full range.
        float dispersion = CachedCharacteristics.ContainsKey(CharacteristicsEnum.Dispersion) ? CachedCharacteristics[CharacteristicsEnum.Dispersion] : 0f;
        float maxDispersion = Mathf.Atan(dispersion / range) * Mathf.Rad2Deg;

        ownerEquipmentController.NetworkLaunch(this, transform.rotation, elevation, maxDispersion);
    }

    public override void Launch(Quaternion rotation, float angle, float maxDispersion, BaseNetworkPlayer owner)
    {
        float speed = CachedCharacteristics[CharacteristicsEnum.ShellSpeed];
        float shellDamage = CachedCharacteristics[CharacteristicsEnum.ShellDamage];
        for (int i = 0; i < barrels; i++)
        {
            Transform firepoint = firepoints[i % firepoints.Count];
            var yaw = Quaternion.Euler(0f, rotation.eulerAngles.y + Random.Range(-maxDispersion, maxDispersion), 0f);
            var shell = bullet.gameObject.Spawn<CannonBullet>(firepoint.position, yaw);
            shell.Init(owner, this, speed, shellDamage, angle, 20f, baseDamageMult, critDamageMult, flameChance, submersionChance);
        }
    }
}
