/*
 * Drives a Unity camera that follows a ship. Every LateUpdate picks one mode: a chase view with
 * optional target lock and a zoomed sniper view once the game has begun, an orbit around the local
 * player before that, or an eased top-down view while strategic mode is on. Within the chase view
 * the order matters: UpdateLock chooses or drops the lock, UpdateRotation turns input into yaw and
 * pitch, SaveCamParam records the normal-mode ground hit, UpdatePosition places the camera and
 * UpdateZoom narrows the field of view. Update runs first each frame to switch the close-up offset
 * and raycast the aim point. The steps share state through fields: yaw and pitch in x and y, the
 * lock correction in offset, lockTarget and TargetPlayer, and first-frame flags that reset sniper
 * height and pitch on mode changes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CameraControl : SingletonObject<CameraControl>
{
    public Transform target;
    /// <summary>
    /// Chase offset in camera-local space. It is scaled by shipSize, and its z is negated, so a
    /// positive z places the camera behind the target. CameraSpeedEffect keeps easing it toward
    /// BaseCameraOffset or newCameraOffset.
    /// </summary>
    public Vector3 cameraOffset;
    /// <summary>
    /// x scales yaw input and y scales pitch input. While sniper zoom is active, UpdateZoom
    /// rebuilds it every frame from baseSpeedCamera.
    /// </summary>
    public Vector3 cameraSpeed;
    Vector3 baseSpeedCamera;
    /// <summary>
    /// Lerp rates for unlocked rotation: x for yaw, y for pitch.
    /// </summary>
    public Vector3 smoothSpeed;
    /// <summary>
    /// Sniper offset: x and z are scaled by shipSize, z also by 2.65, and y is replaced by the
    /// computed sniper height.
    /// </summary>
    public Vector3 ZoomCameraOffset;
    public Transform lockTarget;
    /// <summary>
    /// Upper range for auto-lock candidates. It also caps sniper height through FinalOffset and
    /// drives the aimDistMax indicator.
    /// </summary>
    public float maxLockDistance;

    [Header("strategic Mode")]
    public Transform centerPoint;
    public Vector3 strategicOffset;
    [Space(10)]bool strategicMode = false;

    /// <summary>
    /// Pitch limits in degrees as (min, max). KillCamModeEnabled shifts the minimum.
    /// </summary>
    public Vector2 verticalAngeClamp = new Vector2(5, 50);
    /// <summary>
    /// Start feeds startAngle.x into pitch (y) and startAngle.y into yaw (x).
    /// </summary>
    public Vector2 startAngle = new Vector2(0, 0);
    [Space(10)]
    public bool enabledLock = true;
    public float minLockDistance = 100;
    public GameObject SeaPoint { get; private set; }

    /// <summary>
    /// The sniper clamp replaces the inspector clamp only while sniper zoom is active.
    /// </summary>
    public Vector2 VerticalAngleClamp => SingletonObject<SniperZoom>.Instance.ActiveState ?
        SingletonObject<SniperZoom>.Instance.verticalAngleClamp : verticalAngeClamp;


    /// <summary>
    /// Accumulated yaw (x) and pitch (y) in degrees. They are the rotation targets when there is no
    /// lock, and they are resynced from the transform while locked.
    /// </summary>
    float x = 0f;
    float y = 0f;
    EquipmentController EC;
    /// <summary>
    /// While true, the lock is ignored for rotation and sniper height. Turning it off drops the
    /// lock in UpdateLock.
    /// </summary>
    public bool TorpedoModActive;

    private float shipSize = 1f;

    /// <summary>
    /// The size is divided by 150, so 300 doubles every scaled offset and 75 halves them. It also
    /// lowers the sniper minimum height from 30 to 20.
    /// </summary>
    public void SetTargetShip(int size, float range)
    {
        shipSize = size / 150f;
        maxLockDistance = range;
        minCameraY = 20f;
    }

    /// <summary>
    /// Copies the target's rotation and resyncs x and y, so the unlocked smoothing does not lerp
    /// the camera back to its old angles.
    /// </summary>
    public void SetForward()
    {
        if (target != null)
        {
            transform.rotation = target.rotation;
            x = target.eulerAngles.y;
            y = target.eulerAngles.x;
        }
        else
            Debug.Log("Camera target == null");
    }

    public void Start()
    {
        GameObject PointCenter = GameObject.Find("Center");
        if (PointCenter == null)
        {
            PointCenter = GameObject.Find("Map");
        }

        centerPoint =
            PointCenter
            .transform;


        // Snapshot taken before UpdateZoom starts overwriting cameraSpeed in sniper mode.
        baseSpeedCamera = cameraSpeed;

        x = startAngle.y;
        y = startAngle.x;

        // SeaPoint is a child at the camera's origin and is handed to the Ocean singleton once.
        if (SeaPoint == null)
        {
            SeaPoint = new GameObject("SeaPoint");
            SeaPoint.transform.parent = transform;
            SeaPoint.transform.localPosition = Vector3.zero;

            Ocean.Singleton.AssignFolowTarget(SeaPoint.transform);
        }

        // BaseCameraOffset is the reference used by the speed effect, the shot cam and the kill
        // cam. newCameraOffset is the target of mode transitions.
        newCameraOffset = cameraOffset;
        BaseCameraOffset = cameraOffset;
            // 2·tan(FOV/2)·1000 is the view span at 1000 units. With a 60° base FOV this gives
            // about 1154.7, which UpdateZoom divides by the aim distance.
            ZoomSizeConstant = Mathf.Tan(SingletonObject<SniperZoom>.Instance.SniperBaseFOV * Mathf.Deg2Rad / 2) * 2 * 1000f;
            ZoomSizeConstant2 = Mathf.Tan(SingletonObject<SniperZoom>.Instance.SniperBaseFOV * Mathf.Deg2Rad) * 1000f;
    }

    private float ZoomSizeConstant;
    private float ZoomSizeConstant2;

    public void SetStrategicMode(bool mode)
    {
        strategicMode = mode;
    }

    /// <summary>
    /// Runs after Update, so UpdateZoom sees this frame's AimingDistance.
    /// </summary>
    public void LateUpdate()
    {
        if (!strategicMode && target != null)
        {
            if (NetworkObjectManager.instance.GameHasBegun)
            {
                // Once the game has begun, FirstFrame is cleared, so the pre-start snap can never
                // run later.
                FirstFrame = false;
                CameraSpeedEffect();
                UpdateLock();

                UpdateRotation();
                    // SaveCamParam must run before UpdatePosition, because it reads the camera
                    // pose that sniper height is derived from on entry.
                    SaveCamParam();
                UpdatePosition();
                UpdateZoom();


            }
            else
            {
                // On the first pre-start frame the camera jumps 500 units above the target and the
                // HUD switches to PreStart. After that, UpdateCloseUp eases it into the orbit.
                if(FirstFrame)
                {
                    transform.position = target.transform.position + Vector3.up * 500;
                    FirstFrame = false;
                    SingletonObject<HudManager>.Instance.SwitchHudMode(BattleHudTypeEnum.PreStart);
                }
                UpdateCloseUp();
            }

        }
        // Strategic mode runs even with a null target.
        if (strategicMode)
            UpdateStrategicMode();

        SingletonObject<HudManager>.Instance.UpdateHud();
    }

    /// <summary>
    /// Holds last frame's TorpedoModActive, so UpdateLock can detect it turning off.
    /// </summary>
    bool OldTorpedoModFlag = false;

    public bool CachedTargetVisibleForLocalPlayer;
    /// <summary>
    /// Skipped in sniper mode, so the values stay frozen from the last normal frame for
    /// SniperZoomUpdatePosition to use on entry.
    /// </summary>
    private void SaveCamParam()
    {
        if (!SingletonObject<SniperZoom>.Instance.ActiveState)
        {
            // Horizontal distance at which the forward ray meets y = 0, computed as height·tan(90°
            // − pitch). Height 100 at pitch 45° gives 100; at pitch 30° it gives 173.2.
            NoSniperDist = transform.position.y * Mathf.Tan((90f - transform.eulerAngles.x) * Mathf.Deg2Rad);
            CameraYZeroPosition = new Vector3(transform.position.x, 0f, transform.position.z);
        }
    }

    /// <summary>
    /// Unlocked sniper height, kept between minCameraY and FinalOffset.
    /// </summary>
    private float SniperYOffset = 0f;
    /// <summary>
    /// Height the player has added on top of the lock-derived sniper height.
    /// </summary>
    private float PlayerMadeOffset = 0f;
    /// <summary>
    /// getLockFirstTimeFlag marks that the lock path has already aligned the height.
    /// reserFirstTimeFlag marks that the unlock path must reset that state when it resumes.
    /// </summary>
    bool getLockFirstTimeFlag = false;
    bool reserFirstTimeFlag = false;
    /// <summary>
    /// Last sniper height from either path, so switching between lock and no lock keeps the camera
    /// at the same height.
    /// </summary>
    float oldOffset = 0f;
    #region STRATEGIC VIEW MODE
    protected void UpdateStrategicMode()
    {
        // Moves a fixed fraction of the remaining gap each frame. With a speed of 10 at 60 fps
        // that is about 16%, easing toward a view straight down (pitch 90).
        transform.position = Vector3.Lerp(transform.position, centerPoint.position + strategicOffset, Time.deltaTime * strategicMoveSpeed);
        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(new Vector3(90, 0, 0)), Time.deltaTime * strategicMoveSpeed);
    }
    #endregion
    #region POSITION LOGIC

    /// <summary>
    /// Sets the FOV to atan(ZoomSizeConstant / AimingDistance). With a 60° base, 1000 m gives 49.1°
    /// and 5000 m gives 13°. When AimingDistance is 0 the ratio is infinite and the angle is 90°.
    /// </summary>
    protected void UpdateZoom()
    {
        if (SingletonObject<SniperZoom>.Instance.ActiveState)
        {
            float AimingAngle = 6f;

            float AimingDistance = this.AimingDistance;
            float ValueDegree = SingletonObject<SniperZoom>.Instance.SniperBaseFOV / (Mathf.Rad2Deg * Mathf.Atan(ZoomSizeConstant / AimingDistance));
            AimingAngle = Mathf.Rad2Deg * Mathf.Atan(ZoomSizeConstant / AimingDistance);
            // Yaw speed is scaled by angle/base·0.2, so at 13° against a 60° base it drops to
            // about 4.3% of base. Finer fields of view turn more slowly.
            cameraSpeed.x = baseSpeedCamera.x * (0.2f / ValueDegree);

            cameraSpeed.y = baseSpeedCamera.y;
            cameraSpeed = cameraSpeed + cameraSpeed * SensetivityCoef();
            Camera MainCamera = Camera.main;
            MainCamera.fieldOfView = Mathf.Lerp(MainCamera.fieldOfView, AimingAngle, Time.deltaTime * FOVLerpSpeed);
        }
    }

    private float SensetivityCoef()
    {
        // Callers use v + v·coef, a factor of 1 + coef. A setting of 5 is neutral, 10 gives 1.5×
        // and 0 gives 0.5×.
        return (SingletonObject<Settings>.Instance.Sensetivity - 5) / 10f;
    }
    /// <summary>
    /// True when the sniper height sits exactly at minCameraY after clamping.
    /// </summary>
    private bool MinYPositionFlag;
    /// <summary>
    /// While true, vertical input leaves sniper height alone. UpdateRotationNoLockTarget resets it
    /// to false in normal mode.
    /// </summary>
    private bool ZoomAngleChangeMod;
    private float NoSniperDist;
    private bool TransformLerpFlag;

    /// <summary>
    /// In sniper mode pitch is fixed at SniperModDefaultAngle, so vertical input changes height
    /// instead. FinalOffset = maxLockDistance·tan(5°); for 10000 that is 874.9, the height from
    /// which a 5° ray reaches the sea at maxLockDistance.
    /// </summary>
    private void SniperZoomUpdatePosition()
    {
        float NewYOffset = 0f;
        float ResultOffset = 0;
        float FinalOffset = maxLockDistance / Mathf.Tan((90f - SniperModDefaultAngle) * Mathf.Deg2Rad);
        if (lockTarget == null || TorpedoModActive)
        {
            // Coming back from the lock path: the lock bookkeeping is cleared and the last
            // lock-path height is restored for continuity.
            if (reserFirstTimeFlag)
            {
                reserFirstTimeFlag = false;
                getLockFirstTimeFlag = false;
                PlayerMadeOffset = 0;
                SniperYOffset = oldOffset;
            }

            float initValue = 0;

            // On sniper entry the camera height is chosen so a 5° ray lands where the normal view
            // did. With NoSniperDist 400 and DX 100, Y is 300 and the height is 300/11.43 = 26.2,
            // which the clamp then raises to minCameraY.
            if (FirstSniperModeFrame)
            {
                FirstSniperModeFrame = false;
                float DX = Vector3.Distance(target.transform.position, CameraYZeroPosition);
                float Y = NoSniperDist - DX;
                float value = Y / Mathf.Tan((90f - SniperModDefaultAngle) * Mathf.Deg2Rad);
                initValue = value;
                SniperYOffset = initValue;
            }

            // The unlocked path uses CameraZoomYSpeedCoef.x and the locked path uses .y.
            float Offset = AimValueY * cameraSpeed.y * (CameraZoomYSpeedCoef.x);
            if(!ZoomAngleChangeMod)
            {
                SniperYOffset += Offset;
            }


            // The stored value itself is clamped, so held input cannot build up past the limits.
            SniperYOffset =
                Mathf.Clamp(SniperYOffset
                , minCameraY, FinalOffset);
            NewYOffset =
                SniperYOffset;
            oldOffset = NewYOffset;
        }
        else
        {
            if (!ZoomAngleChangeMod)
            {
                PlayerMadeOffset += AimValueY * cameraSpeed.y * (CameraZoomYSpeedCoef.y);
            }
            // Height from which a 5° ray reaches the lock target's range: a target 5000 away gives
            // 437.4, plus the player's adjustment.
            float lockHeight = Vector3.Distance(transform.position, lockTarget.position) / Mathf.Tan((90f - SniperModDefaultAngle) * Mathf.Deg2Rad);
            NewYOffset = lockHeight + PlayerMadeOffset;
            // On the first locked frame the difference is moved into PlayerMadeOffset so the
            // camera does not jump. With an old height of 100 and 437 computed, PlayerMadeOffset
            // becomes -337 and the height stays 100.
            if (!getLockFirstTimeFlag)
            {
                getLockFirstTimeFlag = true;
                // A zero oldOffset means no earlier sniper height exists, so the computed lock
                // height is used as is.
                if (oldOffset != 0)
                {
                    PlayerMadeOffset = oldOffset - NewYOffset;
                    NewYOffset = oldOffset;
                }
            }
            oldOffset = NewYOffset;
            reserFirstTimeFlag = true;
        }

        ResultOffset = Mathf.Clamp
            (NewYOffset,
            minCameraY, FinalOffset);


        MinYPositionFlag = false;
        if (ResultOffset == minCameraY)
        {
            MinYPositionFlag = true;
        }
        
        float offsetY = ResultOffset;
        // The height is applied along the camera's local up, which at a 5° pitch is almost world
        // up.
        Vector3 CameraOffset =
            transform.rotation *
            new Vector3(ZoomCameraOffset.x * shipSize,
                        offsetY,
                        ZoomCameraOffset.z * shipSize * 2.65f) + target.position;
        transform.position = CameraOffset;
    }
    /// <summary>
    /// Places the camera at the ship-scaled chase offset, rotated by the current camera rotation
    /// around the target.
    /// </summary>
    private void NormalModeUpdatePosition()
    {

        Vector3 CameraOffset =
            transform.rotation *
            new Vector3(cameraOffset.x * shipSize,
                        cameraOffset.y * shipSize,
                        -cameraOffset.z * shipSize) + target.position;
        transform.position = CameraOffset;
    }
    protected void UpdatePosition()
    {
        if (SingletonObject<SniperZoom>.Instance.ActiveState)
        {
            SniperZoomUpdatePosition();
        }
        else
        {
            NormalModeUpdatePosition();
            // Re-arms the sniper entry initialisation for the next time sniper zoom turns on.
            FirstSniperModeFrame = true;
        }
    }
#endregion

    #region ROTATION LOGIC
    /// <summary>
    /// Maintains lockTarget, drives the crosshair, and on a new lock computes offset so the locked
    /// rotation starts from the current view instead of snapping.
    /// </summary>
    protected void UpdateLock()
    {
        // While the local player is dead, the crosshair is hidden and the existing lock is kept
        // untouched.
        if (!SingletonObject<NetworkManager>.Instance.LocalPlayer.isLife)
        {
            SingletonObject<MainCannonAimingHUD>.Instance.Aim.SetActive(false);
            return;
        }
        if (OldTorpedoModFlag && !TorpedoModActive)
        {
            lockTarget = null;
        }
        OldTorpedoModFlag = TorpedoModActive;
        if (lockTarget == null)
        {
            SingletonObject<MainCannonAimingHUD>.Instance.Aim.SetActive(true);
        }
        else
        {
            SingletonObject<MainCannonAimingHUD>.Instance.Aim.SetActive(false);
        }

        // With a lock, or with locking disabled, the lock is only validated: a dead or no longer
        // visible target is dropped. No new search happens.
        if (lockTarget != null || !enabledLock)
        {
            if (TargetPlayer != null)
            {
                if (!TargetPlayer.isLife || !SingletonObject<VisionManager>.Instance.GetVisibleFromCache(TargetPlayer))
                {
                    UpdatePosition();
                    lockTarget = null;
                    TargetPlayer = null;
                }
            }
            return;
        }

        // No auto-lock while the player steers. isAimMoving stays true until input has been idle
        // for 0.5 s.
        if (isAimMoving)
            return;

        if (TargetPlayer == null)
        {
            TargetPlayer = checkForwardShipHorizontal();
        }
            

        if (TargetPlayer == null)
            return;

        if (!TargetPlayer.isLife || !SingletonObject<VisionManager>.Instance.GetVisibleFromCache(TargetPlayer))
        {
            lockTarget = null;
            TargetPlayer = null;
            return;
        }

        lockTarget = TargetPlayer.transform;

        // The locals x and y shadow the yaw/pitch fields. x is the vertical angle to the target
        // inside the camera's forward-up plane, and y is the horizontal angle out of that plane.
        Vector3 lockVector = lockTarget.position - transform.position;
        Vector3 lockVectorPlane = Vector3.ProjectOnPlane(lockVector, transform.right);

        float x = Vector3.Angle(transform.forward, lockVectorPlane);

        float y = Vector3.Angle(lockVector, lockVectorPlane);

        if (Vector3.Dot(transform.up, lockVectorPlane) > 0)
            x = -x;

        if (Vector3.Dot(Vector3.Cross(lockVector, new Vector3(0, 1, 0)), lockVectorPlane) > 0)
            y = -y;

        // offset.x becomes a yaw correction and offset.y a pitch correction, matching how
        // UpdateRotationWithLockTarget applies them.
        offset = new Vector2(y, x);
    }

    /// <summary>
    /// Scans enemies whose distance from the local player's ship lies between minLockDistance and
    /// maxLockDistance. It keeps the one with the smallest positive GetAngleOffset score; -1 means
    /// outside the cone, and an exact 0 is also skipped.
    /// </summary>
    private BaseNetworkPlayer checkForwardShipHorizontal()
    {
        float ResultHorOffset = Mathf.Infinity;
        BaseNetworkPlayer closest = null;
        foreach (var player in SingletonObject<NetworkManager>.Instance.Players)
        {
            if (!player.isEnemy(SingletonObject<NetworkManager>.Instance.LocalPlayer.Team))
                continue;
            var dist = Vector3.Distance(SingletonObject<NetworkManager>.Instance.LocalPlayer.transform.position, (player.transform.position));
            if (dist > maxLockDistance || dist < minLockDistance)
                continue;               
            float AngleOffset = GetAngleOffset(player.transform, Vector2.zero);
            if (AngleOffset < ResultHorOffset && AngleOffset > 0)
            {
                ResultHorOffset = AngleOffset;
                closest = player;
            }
        }
        return closest;
    }


    public bool IsLockedTo(Transform tr)
    {
        // Also matches a direct child of the locked transform.
        return lockTarget != null && (tr == lockTarget || tr.parent == lockTarget);
    }

	/// <summary>
	/// aiming distamce for main battery hud
	/// </summary>
	public float AimingDistance {get; private set;}

    /// <summary>
    /// Vector3.zero means that neither raycast hit this frame.
    /// </summary>
    Vector3 aimingPoint = Vector3.zero;
    public Vector3 GetAimPoint()
    {
        return aimingPoint;
    }

    void UpdateAimPoint()
    {
        aimingPoint = Vector3.zero;
        RaycastHit terrainHit;
        // Both rays start at the camera and follow its forward axis for up to 9999 units. The
        // first uses mask 1024 and takes priority for aimingPoint.
        if (target && Physics.Raycast(transform.position, SingletonObject<CameraControl>.Instance.transform.forward, out terrainHit, 9999, 1024))
        {
            aimingPoint = terrainHit.point;
        }
        RaycastHit hit;
        // Mask 2049 includes layer 0. This hit alone sets AimingDistance and the HUD text.
        if (target && Physics.Raycast(transform.position, SingletonObject<CameraControl>.Instance.transform.forward, out hit, 9999, 2049))
        {
            var aimPoint = hit.point;
            // A layer-0 hit is pulled toward the camera by 9/(height + 9). At height 9 half the
            // hit distance is kept; at height 91 about 91% is kept.
            if (hit.transform.gameObject.layer == 0)
            {
                aimPoint = transform.position +
                    transform.forward * Mathf.Lerp(hit.distance, 0, 9f / (transform.position.y + 9f));
            }

            if (aimingPoint == Vector3.zero)
            {
                aimingPoint = aimPoint;
            }

            // Measured from the ship, not from the camera.
            AimingDistance = Vector3.Distance(target.position, aimPoint);
            
            if (SingletonObject<BattleManager>.Instance && SingletonObject<BattleManager>.Instance.aimDistanceText)
            {
                SingletonObject<BattleManager>.Instance.aimDistanceText.text = ((int)AimingDistance).ToString() + " m";
            }

            if (SingletonObject<BattleManager>.Instance && SingletonObject<BattleManager>.Instance.aimDistMax)
            {
                SingletonObject<BattleManager>.Instance.aimDistMax.SwitchActive(AimingDistance > maxLockDistance);
            }
        }
        else
        {
            // On a miss the HUD is cleared, but AimingDistance keeps its last value for
            // UpdateZoom.
            if (SingletonObject<BattleManager>.Instance && SingletonObject<BattleManager>.Instance.aimDistanceText)
            {
                SingletonObject<BattleManager>.Instance.aimDistanceText.text = string.Empty;
            }

            if (SingletonObject<BattleManager>.Instance && SingletonObject<BattleManager>.Instance.aimDistMax)
            {
                SingletonObject<BattleManager>.Instance.aimDistMax.SwitchActive(false);
            }
        }
    }


    /// <summary>
    /// In GetAngleOffset, MAX_ANGLE_X bounds the horizontal angle (y) and MAX_ANGLE_Y bounds the
    /// vertical angle (x).
    /// </summary>
    const float MAX_ANGLE_Y = 3;
    const float MAX_ANGLE_X = 15;

    /// <summary>
    /// Set while sniper zoom is active, so the first normal frame afterwards re-derives pitch.
    /// </summary>
    bool FirstNormalModeFrame;
    bool isAimMoving;
    float AimMoveStopTimer;
    Vector3 CameraYZeroPosition;

    /// <summary>
    /// Position is updated first so the look direction is taken from the camera's new spot.
    /// </summary>
    private void UpdateRotationWithLockTarget()
    {
        UpdatePosition();
        Vector3 direction = (lockTarget.position - transform.position).normalized;

        Quaternion look_rotation = Quaternion.LookRotation(direction);

        float pitch = 0;
        // In sniper mode pitch is fixed and offset.y is ignored.
        if (SingletonObject<SniperZoom>.Instance.ActiveState)
        {
            FirstNormalModeFrame = true;
            pitch = SniperModDefaultAngle;
        }
        else
        {
            pitch = look_rotation.eulerAngles.x - offset.y;
            pitch = ClampAngle(pitch, VerticalAngleClamp.x, VerticalAngleClamp.y);
        }
        

        Quaternion targetRotation =
            Quaternion.Euler(
                    pitch,
                    look_rotation.eulerAngles.y + offset.x,
                    0);

        transform.rotation = targetRotation;
       
        // Yaw and pitch are resynced so that dropping the lock continues from this orientation.
        x = transform.rotation.eulerAngles.y;
        y = transform.rotation.eulerAngles.x;

        // The release cone is wider than the acquisition cone (+2° horizontal, +1° vertical), so a
        // target near the edge does not flicker in and out of lock.
        if (GetAngleOffset(lockTarget, new Vector2(2,1)) < 0)
        {
                lockTarget = null;
                TargetPlayer = null;
        }

    }

    /// <summary>
    /// Returns -1 when the target is outside the cone, otherwise x² + y². Vertical 1° and
    /// horizontal 3° score 10.
    /// </summary>
    private float GetAngleOffset(Transform TargetTransform, Vector2 LockTargetOffset)
    {

        Vector3 lockVector = TargetTransform.position - transform.position;
        Vector3 lockVectorPlane = Vector3.ProjectOnPlane(lockVector, transform.right);

        float x = Vector3.Angle(transform.forward, lockVectorPlane);
        float y = Vector3.Angle(lockVector, lockVectorPlane);

        float VerMultiplyer = SingletonObject<SniperZoom>.Instance.ActiveState ? 0.25f : 1f;
        // In normal mode the horizontal limit shrinks with distance: 15° at 500 m, 7.5° at 1000 m
        // and 1.5° at 5000 m. In sniper mode the limits are 9.75° horizontal and 0.75° vertical.
        float HorMultiplyer = SingletonObject<SniperZoom>.Instance.ActiveState ? 0.65f : 500f / (lockVector.magnitude);

        if (y > (MAX_ANGLE_X + LockTargetOffset.x) * (HorMultiplyer)
            || x > (MAX_ANGLE_Y + LockTargetOffset.y) * VerMultiplyer)
        {
            return -1f;
        }
        return y * y +
               x * x;
    }
    /// <summary>
    /// Eases the rotation toward yaw x and pitch y. In sniper mode pitch is forced to
    /// SniperModDefaultAngle.
    /// </summary>
    void UpdateRotationNoLockTarget()
    {
        if (SingletonObject<SniperZoom>.Instance.ActiveState)
        {
            FirstNormalModeFrame = true;
            y = SniperModDefaultAngle;
        }
        else
        {
            FirstSniperModeFrame = true;
            if (FirstNormalModeFrame)
            {
                FirstNormalModeFrame = false;
                // After sniper mode, pitch is rebuilt from the height ratio. A chase height of 40
                // against a camera at y = 20 gives 10°.
                y = SniperModDefaultAngle * cameraOffset.y  * shipSize / transform.position.y;
            }
            ZoomAngleChangeMod = false;
            y = ClampAngle(y, VerticalAngleClamp.x, VerticalAngleClamp.y);
        }

        Vector3 angles = transform.rotation.eulerAngles;
        // LerpAngle takes the short way across 0°/360°, so yaw x can grow without bound.
        Quaternion targetRotation =
            Quaternion.Euler(Mathf.LerpAngle(angles.x, y, Time.deltaTime * smoothSpeed.y),
                             Mathf.LerpAngle(angles.y, x, Time.deltaTime * smoothSpeed.x),
                             0);

        transform.rotation = targetRotation;
    }

    /// <summary>
    /// Fixed sniper pitch in degrees. Every sniper height formula divides by tan(90° − this).
    /// </summary>
    private float SniperModDefaultAngle = 5;
    /// <summary>
    /// Lower bound for sniper height. SetTargetShip lowers it to 20.
    /// </summary>
    private float minCameraY = 30;

    public float FOVLerpSpeed = 10;

    private bool FirstSniperModeFrame = true;


    /// <summary>
    /// Multiplying input by deltaTime·100 makes aim speed per second rather than per frame.
    /// Positive vertical input lowers pitch, tilting the camera up.
    /// </summary>
    protected virtual void UpdateRotation()
    {
        AimValueX = SingletonObject<InputController>.Instance.AimValue.x * Time.deltaTime * 100f;
        AimValueX += AimValueX * SensetivityCoef();

        AimValueY = SingletonObject<InputController>.Instance.AimValue.y * Time.deltaTime * 100f;
        AimValueY += AimValueY * SensetivityCoef();

        x += AimValueX * cameraSpeed.x;
        y -= AimValueY * cameraSpeed.y;

        // At 60 fps a raw input of 0.2 scales to 0.33, and its square of 0.11 counts as movement.
        if (AimValueX * AimValueX +
            AimValueY * AimValueY > 0.1f)
        {
            AimMoveStopTimer = 0;
            isAimMoving = true;
        }
        else
        {
            AimMoveStopTimer += Time.deltaTime;
            if (AimMoveStopTimer > 0.5f)
            {

                AimMoveStopTimer = 0;
                isAimMoving = false;
            }
        }

        float offsetX = AimValueX * cameraSpeed.x / 3f;
        float offsetY = AimValueY * cameraSpeed.y / 3f;

        // Each frame's input nudges the lock correction by at most ±1°, so the player can adjust
        // aim around a locked target.
        offset = new Vector2(offset.x + Mathf.Clamp(offsetX, -1, 1), offset.y + Mathf.Clamp(offsetY, -1, 1));

        if (lockTarget != null && !TorpedoModActive)
        {
            UpdateRotationWithLockTarget();
        }
        else
        {
            UpdateRotationNoLockTarget();
        }
    }

    /// <summary>
    /// Wraps by 360 only once and only outside ±360: 370 becomes 10 and -370 becomes -10. A value
    /// such as 355 is not wrapped and clamps to the maximum.
    /// </summary>
    public static float ClampAngle(float angle, float min, float max)
    {
        if (angle < -360)
            angle += 360;
        if (angle > 360)
            angle -= 360;
        return Mathf.Clamp(angle, min, max);
    }
    #endregion

    /// <summary>
    /// Its transform becomes lockTarget. UpdateLock clears both together.
    /// </summary>
    public BaseNetworkPlayer TargetPlayer;

    /// <summary>
    /// Per-frame scaled input, also read by the sniper height logic.
    /// </summary>
    float AimValueX;
    float AimValueY;

    /// <summary>
    /// Lock correction: x is added to the look yaw and y is subtracted from the look pitch.
    /// </summary>
    Vector2 offset = new Vector2();

    public float strategicMoveSpeed = 10;

    [Header("Closeup mode")]
    public bool closeUpMode;
    /// <summary>
    /// Reference chase offset that the speed effect, the shot cam and the kill cam derive from.
    /// </summary>
    Vector3 BaseCameraOffset;
    bool ShotCamIsActive;
    Vector3 newCameraOffset;
    /// <summary>
    /// While not None, cameraOffset eases toward newCameraOffset and the speed effect is paused.
    /// </summary>
    CamModeChangeVariant CamModeChange;
    float MaxDistanceMagnitude;
    /// <summary>
    /// Orbit angle in radians around the close-up ellipse.
    /// </summary>
    float EllipseX;
    float vertical;

    public float MouseScrollWheel
    {
        get
        {
            return Input.GetAxis("Mouse ScrollWheel");
        }
    }

    /// <summary>
    /// Asks the current EventSystem whether the pointer with this id, -1 by default for the mouse,
    /// is over a UI object.
    /// </summary>
    public bool IsPointedUnderUI(int fingerID = -1)
    {
        if (Input.touchCount > 0)
            return UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(fingerID);
        else
            return UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(fingerID);
    }

    /// <summary>
    /// Per-axis fractions of BaseCameraOffset used for the pre-start close-up.
    /// </summary>
    public Vector3 ShotCamCoefVector = new Vector3(0.33f, 0.45f, 0.33f);
    public float MobileSpeedMultiply = 0.5f;

    [Range(1, 10)]
    public float ScrollSensitivity = 5;

    float TransformSpeed = 4;

    /// <summary>
    /// Positive when two fingers pinch together and negative when they spread. Zero with other
    /// touch counts or over UI.
    /// </summary>
    public float MobileScroll
    {
        get
        {
            if (Input.touchCount == 2) //zoom with two fingers
            {
                if (!IsPointedUnderUI())
                {
                    // Store both touches.
                    Touch touchZero = Input.GetTouch(0);
                    Touch touchOne = Input.GetTouch(1);

                    // Find the position in the previous frame of each touch.
                    Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
                    Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

                    // Find the magnitude of the vector (the distance) between the touches in each frame.
                    float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
                    float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

                    // Find the difference in the distances between each frame.
                    float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;
                    return deltaMagnitudeDiff;
                }
            }
            return 0;
        }
    }


    // Update is called once per frame
    void Update()
    {
        // SetShotCam only reacts when the value changes, so calling it every frame starts at most
        // one transition per switch.
        if (NetworkObjectManager.instance.GameHasBegun)
        {
            SetShotCam(false);
        }
        else
        {
            SetShotCam(true);
        }
        UpdateAimPoint();
    }

    /// <summary>
    /// Ellipse semi-axes are rebuilt every close-up frame. OrbitZoomer scales both and is kept
    /// within 1–1.5.
    /// </summary>
    float Aaxis = 40, Baxis = 80, OrbitZoomer = 1;
    public float RotateSmuffCoef = 5;

    bool FirstFrame = true;

    /// <summary>
    /// Recomputed each frame from the orbit radius. YCloseUp is the camera height above the player.
    /// </summary>
    float YCloseUpMax = 80;
    public float YCloseUpMin = 15;
    float YCloseUp;
    public float CloseUpYCameraSpeed = 0.5f;
    public float CloseUpSpeedCoef = 0.05f;

    /// <summary>
    /// Baxis = shipSize·shipSizeCoef, so 1·100 = 100. Aaxis is then 100·СompressionCoef = 50.
    /// </summary>
    public float shipSizeCoef = 100;
    public float СompressionCoef = 0.5f;

    private enum CamModeChangeVariant
    {
        None,
        CloseUpToDefault,
        DefaultToCloseUp
    }
    
    void CameraSpeedEffect()
    {
        // The transition ends once the lengths of the two offsets are within 0.01; the directions
        // are not compared.
        if (CamModeChange != CamModeChangeVariant.None)
        {
            cameraOffset = Vector3.Lerp(cameraOffset, newCameraOffset, Time.deltaTime * TransformSpeed);
            if (Mathf.Abs(cameraOffset.magnitude - newCameraOffset.magnitude) < 0.01f)
            {
                CamModeChange = CamModeChangeVariant.None;
            }
        }
        else
        {
            if (!ShotCamIsActive && !SingletonObject<SniperZoom>.Instance.ActiveState)
            {
                float RealSpeed = target.GetComponent<BoatAvatar>().GetRealSpeed();

                // The z offset grows with the log base 8 of speed: 8 gives 1 and 64 gives 2.
                // Speeds below about 5.3, including 0 (log is -∞), use the 0.8 floor.
                float speedCoef = Mathf.Log(RealSpeed, 8);
                if (speedCoef < 0.8f)
                {
                    speedCoef = 0.8f;
                }
                Vector3 targetOffset = new Vector3(BaseCameraOffset.x, BaseCameraOffset.y, BaseCameraOffset.z * speedCoef);
                // Rate Time.deltaTime, so roughly one second's worth of easing toward the
                // speed-based offset.
                cameraOffset = Vector3.Lerp(cameraOffset, targetOffset, Time.deltaTime);
            }
        }

    }

    /// <summary>
    /// Acts only on a state change, starting a transition to the scaled close-up offset or back to
    /// BaseCameraOffset.
    /// </summary>
    public void SetShotCam(bool value)
    {
        if (value && !ShotCamIsActive)
        {
            CamModeChange = CamModeChangeVariant.DefaultToCloseUp;
            newCameraOffset = new Vector3(BaseCameraOffset.x * ShotCamCoefVector.x,
                                          BaseCameraOffset.y * ShotCamCoefVector.y,
                                          BaseCameraOffset.z * ShotCamCoefVector.z);
        }
        if (!value && ShotCamIsActive)
        {
            CamModeChange = CamModeChangeVariant.CloseUpToDefault;
            newCameraOffset = BaseCameraOffset;
        }
        ShotCamIsActive = value;
    }

    /// <summary>
    /// Orbits the local player on an ellipse turned to the ship's heading, with height and zoom
    /// from input. The input accumulators update even when the method returns early.
    /// </summary>
    void UpdateCloseUp()
    {

        //zoomer

        OrbitZoomer += (MouseScrollWheel * 10f - MobileScroll * MobileSpeedMultiply) * ScrollSensitivity / 100f;

        float InputX;
        float InputY;

        // At match end a constant 0.033 input slowly circles the camera and the zoom is reset.
        if (EndMatch.instance.isEndMatch)
        {
            InputX =
                InputY = 0.033f;
            OrbitZoomer = 1;
        }
        else
        {
            InputX = SingletonObject<InputController>.Instance.AimValue.x;
            InputY = SingletonObject<InputController>.Instance.AimValue.y;
        }
        //Y rotation
        float YDelta = InputY * CloseUpYCameraSpeed * Time.deltaTime * 33f;
        YCloseUp -= YDelta + YDelta * SensetivityCoef();

        //X rotation
        float XDelta = InputX * CloseUpSpeedCoef * Time.deltaTime * 25f;
        EllipseX -= XDelta + XDelta * SensetivityCoef();

        Baxis = shipSize * shipSizeCoef;
        Aaxis = Baxis * СompressionCoef;

        OrbitZoomer = Mathf.Clamp(OrbitZoomer, 1, 1.5f);
        Aaxis *= OrbitZoomer;
        Baxis *= OrbitZoomer;

        // Returns before any placement while there is no live local player.
        if (SingletonObject<NetworkManager>.Instance == null || SingletonObject<NetworkManager>.Instance.LocalPlayer == null ||
              !SingletonObject<NetworkManager>.Instance.LocalPlayer.isLife)
            return;

        Transform PlayerTransform = SingletonObject<NetworkManager>.Instance.LocalPlayer.transform;
        float PlayerAngle = PlayerTransform.rotation.eulerAngles.y;

        float xx = Aaxis * Mathf.Cos(EllipseX);
        float yy = Baxis * Mathf.Sin(EllipseX);
        // A zero y term is replaced with 1 so that xx/yy never divides by zero.
        if (yy == 0)
            yy = 1;
        // The angle of (xx, yy) measured from the +z axis, with π added for the lower half, plus
        // the ship's heading, rotates the ellipse point into world space.
        float AngleRest = xx / yy;
        float AngleSecondary = Mathf.Atan(AngleRest);
        if (yy < 0) AngleSecondary += Mathf.PI;
        float AngleFinal = AngleSecondary + PlayerAngle * Mathf.Deg2Rad;
        Vector2 FinalVector = new Vector2(Mathf.Sin(AngleFinal), Mathf.Cos(AngleFinal));
        float Rad = new Vector2(xx, yy).magnitude;

        //Шаг - Сдвиг по Y
        //Rad нынче радиус окружности эллипса
        YCloseUpMax = Rad - 1 + YCloseUpMin;
        YCloseUp = Mathf.Clamp(YCloseUp, YCloseUpMin, YCloseUpMax);
        // The camera moves on a dome: at the minimum height the horizontal radius is the full
        // ellipse radius, and at height 114 it shrinks to 100·cos(asin 0.99) ≈ 14.1.
        float YCoef = Mathf.Cos(Mathf.Asin((YCloseUp - YCloseUpMin) / Rad));
        FinalVector = FinalVector.normalized * Rad * YCoef;
        xx = FinalVector.x;
        yy = FinalVector.y;

        transform.position = Vector3.Lerp(transform.position, PlayerTransform.position + new Vector3(xx, YCloseUp, yy), Time.deltaTime * 5f);

        rotateCamToTarget(PlayerAngle, PlayerTransform);


    }

    /// <summary>
    /// Projects the camera onto the ship's fore-aft line through the player. That line has slope
    /// cot(heading) in x–z, and the perpendicular through the camera has slope cot(heading + 90°).
    /// The camera looks at that point, raised to CameraFocusY.
    /// </summary>
    void rotateCamToTarget(float PlayerAngle, Transform PlayerTransform)
    {

        float kx = 1f / Mathf.Tan(PlayerAngle * Mathf.Deg2Rad);
        float kz = 1f / Mathf.Tan((PlayerAngle + 90) * Mathf.Deg2Rad);
        float bz = transform.position.z - PlayerTransform.position.z - kz * (transform.position.x - PlayerTransform.position.x);
        float x = (bz) / (kx - kz);
        // At a heading of exactly 0 the heading line is the z axis itself.
        float z = float.IsInfinity(kx) ? bz : (kx * x);
        // MagnetPoint is relative to the player's position.
        Vector3 MagnetPoint = new Vector3(x, CameraFocusY, z);

        Vector2 VectorFromCenterPointToBack = new Vector2(Mathf.Sin(PlayerAngle * Mathf.Deg2Rad), Mathf.Cos(PlayerAngle * Mathf.Deg2Rad));
        float Hypo = Baxis * ShipLenghtFocusCoef;
        // Half of the focus segment: the ship axis is limited to Hypo/2 on either side of the
        // player.
        Vector2 Vxz = VectorFromCenterPointToBack.normalized * Hypo / 2;
        Vector2 Vxz_inc = -Vxz;
        float MinPointX = 0, MaxPointX = 0, MaxPointY = 0, MinPointY = 0;
        // The endpoints are sorted per axis so that each Clamp gets min ≤ max.
        if (Vxz_inc.x > Vxz.x)
        {
            MinPointX = Vxz.x;
            MaxPointX = Vxz_inc.x;
        }
        else
        {
            MinPointX = Vxz_inc.x;
            MaxPointX = Vxz.x;
        }
        if (Vxz_inc.y > Vxz.y)
        {
            MinPointY = Vxz.y;
            MaxPointY = Vxz_inc.y;
        }
        else
        {
            MinPointY = Vxz_inc.y;
            MaxPointY = Vxz.y;
        }

        MagnetPoint.x = Mathf.Clamp(MagnetPoint.x, MinPointX, MaxPointX);
        MagnetPoint.z = Mathf.Clamp(MagnetPoint.z, MinPointY, MaxPointY);
        Vector3 LookDirection = PlayerTransform.position + MagnetPoint - transform.position;
        // A zero look vector falls back to identity, because LookRotation needs a non-zero
        // direction.
        transform.rotation = Quaternion.Lerp(transform.rotation, LookDirection == Vector3.zero ? Quaternion.identity : Quaternion.LookRotation(LookDirection), Time.deltaTime * RotateSmuffCoef);
    }

    /// <summary>
    /// Height above the player of the point the close-up camera looks at.
    /// </summary>
    public float CameraFocusY = 10f;

    /// <summary>
    /// Sniper height rates: x without a lock and y with one.
    /// </summary>
    public Vector2 CameraZoomYSpeedCoef = new Vector2(2f, 1f);
    public float ShipLenghtFocusCoef = 1;

	/// <summary>
	/// Changes apply only on a real toggle, so setting the same value twice does not stack.
	/// Enabling lowers the base chase height and raises the minimum pitch; CameraSpeedEffect then
	/// eases cameraOffset toward the new base.
	/// </summary>
	public bool KillCamModeEnabled
    {
        get
        {
            return killCamModeEnabled;
        }
        set
        {
            if (value && !killCamModeEnabled)
            {
                BaseCameraOffset.y -= killCamOffsetVertical;
                verticalAngeClamp.x += killCamOffsetAngle;
                killCamModeEnabled = value;
            }
            else if (!value && killCamModeEnabled)
            {
                BaseCameraOffset.y += killCamOffsetVertical;
                verticalAngeClamp.x -= killCamOffsetAngle;
                killCamModeEnabled = value;
            }
        }
    }

    [Space]
    public float killCamOffsetVertical;
    public float killCamOffsetAngle;
    bool killCamModeEnabled;
}
