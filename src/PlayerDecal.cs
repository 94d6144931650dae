/*
 * Screen-space HUD marker for one network player: an icon, an HP bar with a slower trailing bar,
 * name and distance labels, a damage number and a corner frame around the camera's target. Draw
 * picks observer mode (a fixed HUD position) for the observed player and normal mode (the player's
 * projected world position) for everyone else. LerpHP compares HP between calls to delay and
 * animate tmpHpFill and to sum damage for the damage text. Normal mode hides the marker behind the
 * camera and limits fresh visibility checks to about one per second. It also fades the marker with
 * distance and zoom and shrinks it to an icon at range.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerDecal : MonoBehaviour
{
    public UnityEngine.UI.Image icon;
    public UnityEngine.UI.Image hpFill;
    public UnityEngine.UI.Image tmpHpFill;
    public UnityEngine.UI.Image hpFillBackground;
    public UnityEngine.UI.Text playerName;
    public UnityEngine.UI.Text shipName;
    public UnityEngine.UI.Text distanceText;
    public UnityEngine.UI.Image corner;

    public CanvasGroup canvasGroup;


    [Header("For Damage Deal Text")]
    public GameObject DamageDecal;
    public Text damageDecalText;

    /// <summary>
    /// int.MaxValue means no HP has been seen yet.
    /// </summary>
    private int OldHP = int.MaxValue;
    protected BaseNetworkPlayer player;
    protected GameObject obj;

    /// <summary>
    /// HP value the trailing bar is easing toward.
    /// </summary>
    private int NeedHP = 0;
    private bool startChange = false;
    private float FillDelayTimer = 0f;
    /// <summary>
    /// Seconds of unchanged HP before the trailing bar starts to move.
    /// </summary>
    const float DELAY_FILL = 0.75f;
    private bool showDecalFlag = false;
    private int DeltaDamage = 0;
    private int SummDamage = 0;
    private float DamageDecalFadeTimer = 0f;
    const float DAMAGE_DECAL_FADE_TIME_LIMIT = 0.75f;
    private bool SimpleIconFlag = false;

    /// <summary>
    /// Higher than RaycastInterval, so setting the timer to this forces a fresh visibility query on
    /// the next normal draw.
    /// </summary>
    private const float TeammatesCacheTime = 2f;
    private const float RaycastInterval = 1f;
    /// <summary>
    /// Outside sniper zoom, allies beyond NearDistance and enemies beyond FarDistance are drawn as
    /// a bare icon.
    /// </summary>
    private const float NearDistance = 1500f;
    private const float FarDistance = 4000f;

    [Header("Info settings")]
    public bool clampX = true;
    public bool clampY = false;
    public float clampBorder = 12f; //отступ визора от краев экрана
    public Vector2 offset;
    public Vector2 offsetYClamp;

    [Header("Corner settings")]
    public float cornerSize;
    public Vector2 cornerSizeClamp;
    public float cornerDrawDistance;
    public float CornerZoomSizeParam = 0.8f;

    private float VisibleCheckDelayTimer = 0f;

    private void setDecalVisible(bool visible)
    {
        icon.enabled = visible;
        hpFill.enabled = visible;
        hpFillBackground.enabled = visible;
        tmpHpFill.enabled = visible;
        playerName.enabled = visible;
        distanceText.enabled = visible;
        // The ship name is turned off in both cases, and the corner is only ever turned off here.
        shipName.enabled = false;
        if (!visible)
        {
            corner.enabled = visible;
        }
    }

    public void ShowDamageCount()
    {
        // The flag is consumed at the next delayed fill, so a request shows at most one damage
        // number.
        showDecalFlag = true;
    }

    private void ShowDamageDecal(int Damage)
    {
        // Only a net HP loss is shown, as a positive number: -350 shows "350"; healing shows
        // nothing.
        if (Damage < 0)
        {
            DamageDecal.SetActive(true);
            damageDecalText.text = (-Damage).ToString();
        }
    }

    private void LerpHP(BaseNetworkPlayer player)
    {
        // Computed after the first-frame reset, so on the very first call this delta is the HP
        // already lost from MaxHp; it only reaches SummDamage if HP differs from MaxHp on that frame.
        if (OldHP == int.MaxValue)
        {
            OldHP = player.MaxHp;
        }
        DeltaDamage = (int)player.CurrentHp - OldHP;

        // Every HP change restarts the delay, so steady damage keeps the trailing bar waiting
        // while losses keep adding up.
        if ((int)player.CurrentHp != OldHP)
        {
            startChange = true;
            FillDelayTimer = 0f;
            NeedHP = (int)player.CurrentHp;
        }

        OldHP = (int)player.CurrentHp;

        if (startChange)
        {
            DamageDecalFadeTimer = 0;
            FillDelayTimer += Time.deltaTime;
            // DeltaDamage is zero on frames without a change, so this sums only the real HP
            // differences since startChange was set.
            SummDamage += DeltaDamage;

            if (FillDelayTimer > DELAY_FILL)
            {
                if (showDecalFlag)
                {
                    ShowDamageDecal(SummDamage);
                }

                showDecalFlag = false;
                SummDamage = 0;

                // Eases by deltaTime*3 of the gap each frame; at 60 fps that is about 5% per
                // frame.
                tmpHpFill.fillAmount = Mathf.Lerp(tmpHpFill.fillAmount, ((float)NeedHP / (float)player.MaxHp), Time.deltaTime * 3);

                // Settles once the trailing bar is within 0.01 of hpFill, which the draw methods
                // set directly from current HP.
                if (Mathf.Abs(tmpHpFill.fillAmount - hpFill.fillAmount) < 0.01f)
                {
                    startChange = false;
                    FillDelayTimer = 0f;
                }
            }
        }
        else
        {
            // The damage number hides 0.75 s after the bar settles.
            DamageDecalFadeTimer += Time.deltaTime;

            if (DamageDecalFadeTimer >= DAMAGE_DECAL_FADE_TIME_LIMIT)
            {
                DamageDecalFadeTimer = 0;
                DamageDecal.SetActive(false);
            }
        }
    }

    public virtual void Draw(BaseNetworkPlayer player, Color color, bool isEnemy)
    {
        if(ObserverMode.Instance.StartObserve && ObserverMode.Instance.CurrentObservePlayer == player)
        {
            DrawObserverPlayerDecal(player, color, isEnemy);
        }
        else
        {
            DrawNormalMode(player, color, isEnemy);
        }
    }

    public void SetUpdateVisibleStatus()
    {
        // Makes the next normal draw do a fresh visibility check instead of reading the cache.
        VisibleCheckDelayTimer = TeammatesCacheTime;
    }

    public void DrawNormalMode(BaseNetworkPlayer player, Color color, bool isEnemy)
    {
        if (player == null)
            return;

        LerpHP(player);

        var name = player.PlayerName;
        gameObject.name = name;

        this.player = player;
        icon.color = color;
        hpFill.color = color;

        var worldPos = player.transform.position;
        // Plane through the camera facing its forward axis; GetSide is true for points in front of
        // the camera.
        Plane plane = new Plane(Camera.main.transform.forward, Camera.main.transform.position);
        var inFront = plane.GetSide(worldPos);
        if (!inFront)
        {
            gameObject.SwitchActive(false);
            return;
        }
        else
        {
            gameObject.SwitchActive(true);
        }

        //все скрывает при убийстве
        if (player.CurrentShip == null || !player.isLife)
        {
            setDecalVisible(false);

            // Set to the cache time so the first visible frame after respawn does a fresh check.
            VisibleCheckDelayTimer = TeammatesCacheTime;
            return;
        }
        VisibleCheckDelayTimer += Time.deltaTime;

        bool visible;
        // Fresh GetVisible at most about once per RaycastInterval; in between, the cached result
        // is used.
        if (VisibleCheckDelayTimer > RaycastInterval)
        {
            VisibleCheckDelayTimer = 0;
            visible = SingletonObject<VisionManager>.Instance.GetVisible(player, NetworkManager.Instance.LocalPlayer);
        }
        else
        {
            visible = SingletonObject<VisionManager>.Instance.GetVisibleFromCache(player);
        }

        var viewportPos = Camera.main.WorldToViewportPoint(worldPos);
        Vector2 screenPos = new Vector2(viewportPos.x * Screen.width, Screen.height * viewportPos.y);

        if (clampX)
            screenPos.x = Mathf.Clamp(screenPos.x, clampBorder, Screen.width - clampBorder);

        if (clampY)
            screenPos.y = Mathf.Clamp(screenPos.y, clampBorder, Screen.height - clampBorder);

        // Calc distance to player
        Vector3 MyPosition = NetworkManager.Instance.LocalPlayer.transform.position;
        // While observing, distance is measured from the observed target instead of the local
        // ship.
        if (ObserverMode.Instance.CurrentObserveTarget != null)
            MyPosition = ObserverMode.Instance.CurrentObserveTarget.position;

        Vector3 PlayerPosition = ObserverMode.Instance.StartObserve ? MyPosition : NetworkManager.Instance.LocalPlayer.transform.position;

        int dist = (int)Vector3.Distance(PlayerPosition, player.transform.position);

        if (visible)
        {
            // Сначала вычитем из макс дистанции текущее отдаление, чтобы увеличить просмотр, при отдалении
            // Зум камеры
            var distanceMeDecal = (2000f - dist * (Camera.main.fieldOfView / SingletonObject<SniperZoom>.Instance.baseFOV));

            // Рассчитываем прозрачность декали
            var distanceToHpText = (distanceMeDecal / 2000f + 1f) / 2f;
            if (distanceToHpText > 1)
                distanceToHpText = 1;
            else if (distanceToHpText < 0.65f)
                distanceToHpText = 0.65f;
            canvasGroup.alpha = distanceToHpText;

            // SimpleMode? Включить полосу вместо декали.
            bool simpleMode = false;
            if (!SingletonObject<SniperZoom>.Instance.ActiveState)
            {
                // Threshold example: an ally at 1600 m turns into a bare icon, while an enemy at
                // 1600 m keeps the full marker.
                if ((!isEnemy && dist > NearDistance) || (isEnemy && dist > FarDistance))
                {
                    // The 102-unit icon shift is applied once on entering simple mode;
                    // SimpleIconFlag makes sure it is undone exactly once.
                    if (!SimpleIconFlag)
                    {
                        icon.transform.localPosition += Vector3.right * 102;
                        SimpleIconFlag = true;
                    }

                    icon.enabled = true;
                    hpFill.enabled = false;
                    tmpHpFill.enabled = false;
                    distanceText.enabled = false;
                    playerName.enabled = false;
                    shipName.enabled = false;
                    hpFillBackground.enabled = false;
                    simpleMode = true;
                }
            }

            if (!simpleMode)
            {
                if (SimpleIconFlag)
                {
                    icon.transform.localPosition -= Vector3.right * 102;
                    SimpleIconFlag = false;
                }

                icon.enabled = true;
                hpFill.enabled = true;
                tmpHpFill.enabled = true;
                distanceText.enabled = true;

                distanceText.UpdateText(string.Format("{0} m", dist));

                playerName.enabled = true;
                shipName.enabled = false;
                hpFillBackground.enabled = true;

                playerName.UpdateText(name.ToUpper());
            }
        }
        else
        {
            setDecalVisible(false);
        }

        // The HP bar is updated even when the marker is hidden.
        hpFill.fillAmount = ((int)player.CurrentHp / (float)player.MaxHp);

        // CurrentShip is non-null here because of the early return for dead or shipless players.
        icon.UpdateSprite(SingletonObject<HudManager>.Instance.CachedShipTypeIcons[player.CurrentShip.classType]);

        int DistanceMax = 1000;
        // Positive under 1000 m and negative beyond; Clamp01 below turns every distance past 1000
        // m into 0.
        int DecalDistance = DistanceMax - dist;

        // 0 at a field of view of 60 or more, rising as it narrows: 30 gives 0.5.
        float ZoomScalePercent = 1 - Mathf.Clamp01(Camera.main.fieldOfView / 60);
        // Example: 500 m with offset.y 40 gives 20 before clamping; zoom then adds offset.y *
        // ZoomScalePercent / 2.
        float YOffset = Mathf.Clamp(Mathf.Clamp01(DecalDistance / 1000f) * offset.y, offsetYClamp.x, offsetYClamp.y);
        YOffset += offset.y * ZoomScalePercent / 2;
        transform.position = new Vector3(screenPos.x + offset.x, screenPos.y + YOffset, 0);

        //камера этого игрока
        if (SingletonObject<CameraControl>.Instance.TargetPlayer == player)
        {
            // The corner frames the camera's target only when it is within cornerDrawDistance or
            // the view is zoomed.
            if (dist <= cornerDrawDistance || ZoomScalePercent != 0)
            {
                corner.gameObject.SwitchActive(true);
                corner.enabled = true;
                corner.transform.position = new Vector3(screenPos.x, screenPos.y);

                // Grows as the target gets closer and gains cornerSize * ZoomScalePercent *
                // CornerZoomSizeParam when zoomed; height is half the width.
                float size = Mathf.Clamp(cornerSize * Mathf.Clamp01(DecalDistance / 1000f), cornerSizeClamp.x, cornerSizeClamp.y);
                float ZoomSiezPercent = cornerSize * ZoomScalePercent * CornerZoomSizeParam;
                size += ZoomSiezPercent;

                (corner.transform as RectTransform).sizeDelta = new Vector2(size, size / 2);
            }
            else
            {
                corner.gameObject.SwitchActive(false);
            }
        }
        else
        {
            corner.gameObject.SwitchActive(false);
        }
    }

    public void DrawObserverPlayerDecal(BaseNetworkPlayer player, Color color, bool isEnemy)
    {
        // The observer marker skips the in-front and visibility checks and is always shown.
        gameObject.SwitchActive(true);

        LerpHP(player);

        var name = player.PlayerName;
        gameObject.name = name;

        this.player = player;
        icon.color = color;
        hpFill.color = color;
        canvasGroup.alpha = 1;

        // Undoes the simple-mode icon shift so the observer layout starts from the normal
        // position.
        if(SimpleIconFlag)
        {
            icon.transform.localPosition -= Vector3.right * 102;
            SimpleIconFlag = false;
        }

        hpFill.enabled = true;
        tmpHpFill.enabled = true;
        distanceText.enabled = false;
        playerName.enabled = true;
        shipName.enabled = true;

        if(player.CurrentShip != null)
        {
            shipName.UpdateText(player.CurrentShip.DisplayName.ToUpper());
            icon.UpdateSprite(SingletonObject<HudManager>.Instance.CachedShipTypeIcons[player.CurrentShip.classType]);
        }

        hpFillBackground.enabled = true;

        playerName.UpdateText(name.ToUpper());

        hpFill.fillAmount = ((int)player.CurrentHp / (float)player.MaxHp);

        // Pinned to the HUD's anchor instead of the player's screen position.
        transform.position = SingletonObject<HudManager>.Instance.ObservedPlayerDecalPosition.position;
    }
}
