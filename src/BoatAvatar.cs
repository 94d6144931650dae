using System.Linq;
using UnityEngine;

/// <summary>
/// A ship on the network avatar. The owner steers it from InputController's move values with the
/// ship's Speed and TurnSpeed and turns the guns to where the camera aims; other clients move it
/// toward the synced position. BotBoatAvatar replaces the steering with its own.
/// </summary>
public class BoatAvatar : BaseNetworkAvatar
{
    public Rigidbody rbody;

    /// <summary>
    /// How fast the throttle and the rudder follow the input, in ratio per second.
    /// </summary>
    public float accelerationForward = 0.5f;
    public float accelerationTurn = 1f;

    public LayerMask TerrainLayer;

    /// <summary>
    /// Course arrows in front of the local player's ship.
    /// </summary>
    public VisualMoveVector moveVector;

    protected BaseNetworkPlayer baseNetworkPlayer;
    protected EquipmentController equipmentController;

    public ShipInventoryItem currentShip;
    public GameObject model;
    public BoxCollider hullCollider;

    /// <summary>
    /// Throttle and rudder, -1..1.
    /// </summary>
    public float currentSpeedRatio;
    public float currentTurnSpeedRatio;

    protected float realSpeed;
    protected float oldSpeed;
    protected Vector3 lastpos;

    protected float networkSpeed;
    protected float networkTurn;

    protected bool active;
    protected bool dying;

    /// <summary>
    /// Speed in units per second at the current throttle.
    /// </summary>
    public float currentSpeed
    {
        get { return currentSpeedRatio * GetShipValue(CharacteristicsEnum.Speed); }
    }

    /// <summary>
    /// Turn rate in degrees per second at the current rudder.
    /// </summary>
    public float currentTurn
    {
        get { return currentTurnSpeedRatio * GetShipValue(CharacteristicsEnum.TurnSpeed); }
    }

    protected float GetShipValue(CharacteristicsEnum type)
    {
        if (currentShip == null || currentShip.CachedCharacteristics == null || !currentShip.CachedCharacteristics.ContainsKey(type))
            return 0;
        return currentShip.CachedCharacteristics[type];
    }

    protected override void Awake()
    {
        base.Awake();
        if (rbody == null)
            rbody = GetComponent<Rigidbody>();
        equipmentController = GetComponent<EquipmentController>();
        baseNetworkPlayer = GetComponent<BaseNetworkPlayer>();
    }

    public virtual bool IsBot()
    {
        return false;
    }

    public float GetRealSpeed()
    {
        return realSpeed;
    }

    public override GameObject Spawn(InventoryInfoItem shipInfo)
    {
        if (model != null)
            Destroy(model);

        model = equipmentController.SwitchShip(shipInfo).gameObject;
        currentShip = equipmentController.currentShip;
        currentShip.Init(shipInfo);
        equipmentController.SetElite(shipInfo.IsEliteShip(), true);

        ResetControl();
        realSpeed = 0f;
        oldSpeed = 0f;
        lastpos = transform.position;

        active = true;
        dying = false;

        hullCollider = GetComponentsInChildren<BoxCollider>().First(x => x.enabled);
        return model;
    }

    protected virtual void OnCollisionEnter(Collision collision)
    {
        // Running into land or another ship stops the ship.
        if (!isLocal || !active)
            return;
        currentSpeedRatio = 0f;
        rbody.velocity = Vector3.zero;
        BattleManager.Instance.ShowCollisionWarning();
    }

    protected virtual void FixedUpdate()
    {
        if (!active || BattleManager.ExitInProgress)
            return;

        realSpeed = Vector3.Distance(lastpos, transform.position) / Time.fixedDeltaTime;
        oldSpeed = realSpeed;
        lastpos = transform.position;

        if (NetworkObjectManager.instance.GameHasBegun && !EndMatch.instance.isEndMatch)
        {
            if (isLocal)
                LocalBehavior();
            else
                NetworkBehavior();
        }
        else if (isLocal)
        {
            Move(0f, 0f);
        }
    }

    protected virtual void Update()
    {
        if (!isLocal || !active || CameraControl.Instance == null)
            return;

        // The guns follow the point the camera aims at.
        Vector3 aimPoint = CameraControl.Instance.GetAimPoint();
        if (aimPoint != Vector3.zero)
            equipmentController.AimTo(aimPoint);
    }

    protected override void LocalBehavior()
    {
        base.LocalBehavior();

        Vector2 input = InputController.Instance.InputEnabled ? InputController.Instance.MoveValue : Vector2.zero;

        currentSpeedRatio = Mathf.Clamp(Mathf.MoveTowards(currentSpeedRatio, input.y, Time.fixedDeltaTime * accelerationForward), -1f, 1f);
        currentTurnSpeedRatio = Mathf.Clamp(Mathf.MoveTowards(currentTurnSpeedRatio, input.x, Time.fixedDeltaTime * accelerationTurn), -1f, 1f);

        CheckTerrainCollision();
        Move(currentSpeed, currentTurn);

        float maxSpeed = GetShipValue(CharacteristicsEnum.Speed);
        float signedSpeed = Vector3.Dot(rbody.velocity, transform.forward) < 0 ? -realSpeed : realSpeed;
        if (Speedometer.Instance != null)
            Speedometer.Instance.Draw(input.y, signedSpeed, maxSpeed, maxSpeed);
        if (moveVector != null)
            moveVector.Draw(currentSpeedRatio, currentTurnSpeedRatio);
    }

    /// <summary>
    /// Stops the ship before it runs onto land in the next second of sailing.
    /// </summary>
    protected virtual void CheckTerrainCollision()
    {
        if (currentSpeed == 0f)
            return;
        Vector3 direction = currentSpeed > 0 ? transform.forward : -transform.forward;
        float distance = Mathf.Abs(currentSpeed) + GetShipValue(CharacteristicsEnum.Size) / 2f;
        RaycastHit hit;
        if (Physics.Raycast(transform.position, direction, out hit, distance, TerrainLayer))
        {
            currentSpeedRatio = 0f;
            BattleManager.Instance.ShowCollisionWarning();
        }
    }

    /// <summary>
    /// Sails at speed along the bow and turns by turn degrees per second.
    /// </summary>
    public void Move(float speed, float turn)
    {
        rbody.velocity = transform.forward * speed;
        rbody.angularVelocity = new Vector3(0f, turn * Mathf.Deg2Rad, 0f);
    }

    protected override void NetworkBehavior()
    {
        float t = Time.fixedDeltaTime * 5f;
        transform.SetPositionAndRotation(Vector3.Lerp(transform.position, networkPosition, t),
            Quaternion.Lerp(transform.rotation, Quaternion.Euler(0f, networkRotation, 0f), t));
    }

    public override void ResetControl()
    {
        currentSpeedRatio = 0f;
        currentTurnSpeedRatio = 0f;

        networkSpeed = 0f;
        networkTurn = 0f;

        rbody.velocity = Vector3.zero;
        rbody.angularVelocity = Vector3.zero;
    }

    public override void Reset()
    {
        ResetControl();
        active = false;
        dying = false;
    }

    public override void Die()
    {
        active = false;
        dying = true;
        rbody.velocity = Vector3.zero;
        rbody.angularVelocity = Vector3.zero;

        equipmentController.OnDeath();

        var sinking = model != null ? model.GetComponentInChildren<MoveAnimation>() : null;
        if (sinking != null)
            sinking.deathState = true;
    }

    /// <summary>
    /// Leaves the sinking ship behind, ready for the next spawn.
    /// </summary>
    public void Leave()
    {
        Reset();
        if (model != null)
        {
            model.transform.parent = null;
            model = null;
        }
    }
}
