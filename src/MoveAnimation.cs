/*
 * Rocks and bobs a boat model relative to its parent, and sinks it when it dies. Update runs its
 * steps only after about 0.03 s has built up, and each step uses the whole elapsed time as its
 * step. While alive, the main player's boat pitches, rolls and bobs, while other boats only get
 * the vertical offset. The ship's Size characteristic scales the motion, so larger ships rock less
 * and bob more. When deathState is set, the boat sinks with a growing speed, and its parent object
 * is destroyed below y -30.
 */
using UnityEngine;

public class MoveAnimation : MonoBehaviour
{
    private BoatAvatar avatar;

    private const float DEFAULT_SIZE                    = 100f;

    private float currentStageZ = 0;
    private float currentStageX = 0;
    private float currentStageVertical = 0;

    private Vector3 startPosition;

    public bool isMainPlayer { get; set; }
    public bool deathState;

    BaseNetworkPlayer baseNetworkPlayer;

    private void Start()
    {
        avatar = GetComponentInParent<BoatAvatar>();
        baseNetworkPlayer = GetComponentInParent<BaseNetworkPlayer>();

        startPosition = transform.position;
        startPosition.y = 0;

        // size stays 100 when there is no avatar or the ship has no Size characteristic.
        if (avatar != null && avatar.currentShip.CachedCharacteristics.ContainsKey(CharacteristicsEnum.Size))
        {
            size = avatar.currentShip.CachedCharacteristics[CharacteristicsEnum.Size];
        }
    }

    private float size = 100f;
    private float speedMult = 1f;
    private float localTimer;

    private void Update()
    {
        localTimer += Time.deltaTime;
        // At 60 fps, dt is 0.0167, so a step fires every second frame with localTimer at about
        // 0.033.
        if (localTimer < 0.03)
            return;

        if (deathState)
        {
            Death();
        }
        else
        {
            if (isMainPlayer)
                Move();

            MoveVertical();
        }

        localTimer = 0;
    }

    private void Move()
    {
        float rotMult = 0.0f;
        if (avatar != null)
            rotMult = avatar.currentTurnSpeedRatio * Mathf.Abs(avatar.currentSpeed / 50f) * 8;

        float animationSpeed = 0.6f / 3.6f; //  1 секунда / (1.2 периода * 3.6 секунды = 100 километров) 

        if (avatar != null)
        {
            // The base rate is about 0.167 phase units per second, and at speed 50 it becomes 0.5.
            // One full -1..1 cycle takes 12 s at the base rate.
            animationSpeed += avatar.currentSpeed / 50f * animationSpeed * 2;
        }

        currentStageZ += localTimer * animationSpeed;

        // Wrapping from 1 to -1 causes no jump, because sin(π) and sin(-π) are both 0.
        if (currentStageZ > 1)
            currentStageZ = -1;

        // The roll swing is 3 degrees at size 100 and 1.5 at size 200.
        float currentStageZFixed = rotMult + Mathf.Sin(currentStageZ * Mathf.PI) * 3 * (DEFAULT_SIZE / size);

        currentStageX += localTimer * animationSpeed;

        if (currentStageX > 1)
            currentStageX = -1;

        float currentStageXFixed = Mathf.Sin(currentStageX * Mathf.PI) * (DEFAULT_SIZE / size);

        transform.localRotation = Quaternion.Euler(currentStageXFixed, 0, currentStageZFixed);
    }

    float YOffset;

    public void SetVerticalOffset(float offset)
    {
        YOffset = offset;
    }

    private void MoveVertical()
    {
        float currentStageVarticalFixed = 0;
        if (isMainPlayer)
        {
            float sizeMult = 0.9f * size / DEFAULT_SIZE;

            // The bob phase advances 0.1 per second, so one cycle takes 20 s. The amplitude is
            // 0.45 units at size 100.
            currentStageVertical += localTimer / 10;

            if (currentStageVertical > 1)
                currentStageVertical = -1;

            currentStageVarticalFixed = Mathf.Sin(currentStageVertical * Mathf.PI) * sizeMult / 2;
        }

        transform.localPosition = new Vector3(0, startPosition.y + currentStageVarticalFixed + YOffset, 0);

        if (!ExtensionMethods.IsNullOrMissingReference(baseNetworkPlayer))
            baseNetworkPlayer.Colliders.localPosition = new Vector3(0, baseNetworkPlayer.startColPosition.y + YOffset, 0);
    }

    private void Death()
    {
        // Sinking starts at 0.3 units/s and speeds up as speedMult gains 0.35 per second. The roll
        // is 2 degrees per second.
        transform.position += Vector3.down * localTimer * 0.3f * speedMult;
        transform.Rotate(Vector3.forward, localTimer * 2);

        speedMult += localTimer * 0.35f;

        if (transform.position.y < -30)
        {
            Destroy(gameObject.transform.parent.gameObject);
        }
    }

    public void Stop()
    {
        // Stop returns the model to its rest pose and disables the component, so Update no longer
        // moves it.
        transform.localRotation = Quaternion.identity;
        transform.localPosition = Vector3.zero;
        this.enabled = false;
    }
}
