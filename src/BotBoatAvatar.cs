/*
 * Drives an AI-controlled boat on the master client. Update advances timers and, on throttled
 * intervals, picks targets, decides ability use, rebuilds turn and forward intentions, aims and
 * fires. FixedUpdate turns those intentions into movement through LocalBehavior. Targets come from
 * weighted scores over enemy players and capture points. Aiming can lead the target with
 * newPredict and adds random misses whose chances shrink as BotElo rises. Spawn must run before
 * the loop because it fills AttackRange and the weapon slot ids, and Die starts a coroutine that
 * detaches the model and asks RespawnManager to respawn the bot.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BotBoatAvatar : BoatAvatar
{
    /// <summary>
    /// Movement and targeting style, chosen per ship class in SetTactic. Update reads it to decide
    /// which target searches run and whether orbit or rush steering is used.
    /// </summary>
    public enum BotTacticsMode
    {
        None = 0,
        Rush = 1,
        Orbit = 2,
        Submarine = 3
    }

    /// <summary>
    /// Pairs a score with a candidate transform so FindMoveTarget can rank capture points and
    /// enemies in one list; the highest Weight wins.
    /// </summary>
    private class WeightParam
    {
        public float Weight;
        public Transform Target;

        public WeightParam(float _Weight, Transform _Target)
        {
            Weight = _Weight;
            Target = _Target;
        }
    }

    public BotTacticsMode BotTactics;

    /// <summary>
    /// Hard cast of the inherited baseNetworkPlayer, which Awake fills from the BaseBotNetWork
    /// component; it yields null when that field is null.
    /// </summary>
    private BaseBotNetWork baseNetworkBot
    {
        get
        {
            return (BaseBotNetWork)baseNetworkPlayer;
        }
    }

    /// <summary>
    /// Slot ids found by CheckAndSaveWeaponSlotNumbers. -1 means the ship has no such weapon, and
    /// the aiming and shooting code checks for &gt;= 0 before using them.
    /// </summary>
    private int MainCanonSlotNumber = -1;
    private int TorpedoSlotNumber = -1;
    private int SubCanonSlotNumber = -1;

    /// <summary>
    /// FiringRange of the main mode's first weapon, set in Spawn. FindTarget drops targets beyond
    /// it, and the weight formulas subtract it from enemy distances.
    /// </summary>
    private float AttackRange;

    /// <summary>
    /// When true, Update and the master's LocalBehavior are skipped, so the bot neither thinks nor
    /// moves.
    /// </summary>
    public bool isZombie;

    /// <summary>
    /// Elapsed-time accumulators advanced in Update. Each is compared against its own interval and
    /// reset to zero when its action runs.
    /// </summary>
    private float BotIIDelayTimer;
    private float BotShootingDelayTimer;
    private float BotTargetFindDelayTimer;

    /// <summary>
    /// For WeaponMiss
    /// </summary>
    private float MissTimer;
    /// <summary>
    /// Where the bot steers in rush and submarine mode, or in orbit mode when no orbit target is
    /// found.
    /// </summary>
    private Transform MoveTarget;
    private BaseNetworkPlayer OrbitTarger;
    /// <summary>
    /// Rerolled every 4 seconds. While true, prediction is skipped and weapons aim at the target's
    /// current position.
    /// </summary>
    private bool MissFactorFlag;
    public bool PredictActive = true;

    private bool HasTargetForTorpedo = false;
    private bool HasTargetForSubCanon = false;
    private bool hasTargetForMainCanon = false;

    /// <summary>
    /// SpecialMissCoef and missChanse are the miss chances at BotElo 1500 (see SpecialMiss and
    /// MissFactor). MissRange is the half-width of the random aim offset in world units.
    /// </summary>
    public float SpecialMissCoef = 0.5f;
    public float MissRange = 200f;
    public float missChanse = 0.75f;
    private bool SpecialMissFlag = false;

    

    #region Movement/Intention

    /// <summary>
    /// Bound for TurnBotIntention. LocalBehavior clamps the actual turn ratio to ±1, so values past
    /// 1 only build a streak, which the rotate ability waits for at exactly ±10.
    /// </summary>
    private const float MAX_TURN_INTENTION = 10f;

    private float MaxForwardSpeedIntension = 1f;

    /// <summary>
    /// Пререкция вперед
    /// </summary>
    private float ForwardBotIntention;
    /// <summary>
    /// Прередкция вправо/влево очень важный 
    /// </summary>
    private float TurnBotIntention;
    /// <summary>
    /// Текущая цель бота
    /// </summary>
    private GameObject BotTarget;


    /// <summary>
    /// Throttles CheckTerrain to one raycast pass per second; between passes, TargerWall and
    /// ForwardWall keep their last values.
    /// </summary>
    private float TerrainCheckTimer;
    private bool TargerWall; // cant reach target cause of wall
    private bool ForwardWall; // something wall in the front
    private bool TurnMoving;

    /// <summary>
    /// Ray length for all terrain checks on TerrainLayer.
    /// </summary>
    private const float CHECK_DISTANCE = 700f;
    /// <summary>
    /// isCollision latches the first avoidance direction. TurnSign is that direction (+1 adds turn
    /// toward transform.right, -1 the other way, 0 means no obstacle), and it stays fixed until
    /// both side rays come back clear.
    /// </summary>
    private bool isCollision = false;
    private int TurnSign = 0;
    #endregion Movement/Intention

    /// <summary>
    /// Set Bot Tacktic MOde
    /// </summary>
    /// <param name="ShipClass"></param>
    private BotTacticsMode SetTactic(ShipClassEnum ShipClass)
    {

        // Рандом для выбора ориьитки
        BotTacticsMode Mode = BotTacticsMode.None;
        // Type2 splits evenly between Rush and Orbit. Any class not listed stays None, for which
        // Update runs none of its target searches.
        switch (ShipClass)
        {
            case ShipClassEnum.Type1:
                Mode = BotTacticsMode.Rush;

                break;

            case ShipClassEnum.Type2:
                Mode = UnityEngine.Random.value > 0.5f ? BotTacticsMode.Rush : BotTacticsMode.Orbit;
                break;

            case ShipClassEnum.Type3:
                Mode = BotTacticsMode.Orbit;
                break;

            case ShipClassEnum.Type4:
                Mode = BotTacticsMode.Submarine;
                break;
        }

        Debug.Log("<color=red>Tactics = " + Mode + "</color>");
        return Mode;

    }

    protected override void Awake()
    {
        base.Awake();
        baseNetworkPlayer = GetComponent<BaseBotNetWork>();
    }

    public override bool IsBot()
    {
        return true;
    }

    public override GameObject Spawn(InventoryInfoItem shipInfo)
    {
        // The cast assumes shipInfo holds a ShipInventoryItem.
        BotTactics = SetTactic(((shipInfo.item as ShipInventoryItem).classType)); // Set bot tactic 

        // Removes the previous model. BotLeave nulls model before a respawn, so a model detached
        // there is not destroyed here.
        if (model != null)
        {
            Destroy(model);
        }

        model = equipmentController.SwitchShip(shipInfo).gameObject;

        currentShip = equipmentController.currentShip;

        currentShip.Init(shipInfo);

        equipmentController.SetElite(shipInfo.IsEliteShip(), true);

        // Zeroing speeds and setting lastpos to the current position keeps the first FixedUpdate
        // from computing a speed spike from the old location.
        ResetControl();
        realSpeed = 0f;
        oldSpeed = 0f;
        lastpos = transform.position;

        active = true;
        dying = false;

        AttackRange = equipmentController.CurrentMainMode.weapons[0].CachedCharacteristics[CharacteristicsEnum.FiringRange];

        // First throws InvalidOperationException when no enabled BoxCollider exists among the
        // children.
        hullCollider = GetComponentsInChildren<BoxCollider>().First(x => x.enabled);

        // Runs after SwitchShip so the saved slot ids match the new ship's equipment.
        CheckAndSaveWeaponSlotNumbers();

        return model;
    }

    /// <summary>
    /// Find and rememder slots numbers for each weapons
    /// </summary>
    private void CheckAndSaveWeaponSlotNumbers()
    {
        // Reset first so a weapon missing on the new ship reads as -1. If several slots hold the
        // same type, the last one in slots wins.
        MainCanonSlotNumber = -1;
        TorpedoSlotNumber = -1;
        SubCanonSlotNumber = -1;
        foreach (WeaponEquipmentSlot item in equipmentController.slots)
        {
            if (item == null || item.inventoryItem == null)
            {
                continue;
            }

            if (item.inventoryItem.equipmentType == EquipmentTypes.MainCannon)
            {
                MainCanonSlotNumber = item.id; // Save Cannon Slot
            }

            if (item.inventoryItem.equipmentType == EquipmentTypes.Torpedo)
            {
                TorpedoSlotNumber = item.id; // Save Torpedo Slot
            }

            if (item.inventoryItem.equipmentType == EquipmentTypes.SubCannons)
            {
                SubCanonSlotNumber = item.id;
            }

        }

    }

    protected override void OnCollisionEnter(Collision collision)
    {

        // Отключил физические столкновения  Бот двигается по своей логике
        // И не отталкивается
    }

    protected override void FixedUpdate()
    {
        if (!active)
        {
            return;
        }
        if (BattleManager.ExitInProgress)
        {
            return;
        }

        // Speed is measured from displacement over the fixed step; for example, 2 units moved in a
        // 0.02 s step gives 100 units per second.
        realSpeed = Vector3.Distance(lastpos, transform.position) / Time.fixedDeltaTime;
        oldSpeed = realSpeed;
        lastpos = transform.position;

        if (NetworkObjectManager.instance.GameHasBegun && !EndMatch.instance.isEndMatch)
        {
            // Only the master client simulates bot movement; other clients apply the networked
            // state through NetworkBehavior.
            if (PhotonNetwork.isMasterClient)
            {
                if (!isZombie)
                {
                    LocalBehavior();
                }
            }
            else
            {
                NetworkBehavior();
            }
        }
    }

    private void CheckAbilityForUse()
    {
        foreach (WeaponEquipmentSlot item in equipmentController.slots)
        {
            if (item == null || item.inventoryItem == null || item.inventoryItem.equipmentType != EquipmentTypes.Ability)
                continue;

            // Every ability check here that asks VisionManager passes this bot's own
            // baseNetworkPlayer, not BotTarget. Each branch ends in continue, so each ability is
            // handled by exactly one rule.
            Ability tempAbility = (Ability)item.inventoryItem;
           
            // move straight
            if (tempAbility.AbilityType == AbilityTypeEnum.speed)
            {
                if (ForwardWall|| TargerWall) // we will drive into a wall
                    continue;

                if (currentShip.classType == ShipClassEnum.Type3) // Orbiting ships always use ability
                {
                    equipmentController.BotShoot(item.id);
                }
                else if (VisionManager.Instance.PlayerIsVisible(baseNetworkPlayer)) // others only if enemy is visible
                {
                    equipmentController.BotShoot(item.id);
                }
                continue;
            }

            // heal
            if (tempAbility.AbilityType == AbilityTypeEnum.heal)
            {
                // Use heal on low hp
                if (baseNetworkPlayer.CurrentHp < (baseNetworkPlayer.MaxHp * 0.8f)) // если ХП тек < ХП маx * 0.8f
                {
                    // With MaxHp 1000 this fires while CurrentHp is below 800, and it is asked
                    // again on every one-second tick while still below.
                    equipmentController.BotShoot(item.id);
                }
                continue;
            }


            // circle
            if (tempAbility.AbilityType == AbilityTypeEnum.rotate)
            {
                // we shouild be in orbiting state at the moment of usage 
                if (Mathf.Abs(TurnBotIntention) == MAX_TURN_INTENTION && VisionManager.Instance.PlayerIsVisible(baseNetworkPlayer))
                {
                    // TurnBotIntention reaches ±10 only after ten same-sign increments; starting
                    // from 0, with one BotII call per 0.25 s, that takes at least 2.5 s of turning
                    // one way.
                    equipmentController.BotShoot(item.id);
                }
                continue;
            }

            // получшить  дамаг для мейн канон enhance
            if (tempAbility.AbilityType == AbilityTypeEnum.concentrate)
            {
                // Fires only while BotAiming last reported the target within the main cannon's
                // MaxRange.
                if (BotTarget != null && hasTargetForMainCanon)
                {
                    equipmentController.BotShoot(item.id);
                }
                continue;
            }

            // dive // уход на глубину 
            if (tempAbility.AbilityType == AbilityTypeEnum.dive)
            {
                // dive на глубину


                //1) Если видем игрока, и он на определенном отдалении
                if (BotTarget != null)
                {
                    float Distance = Vector3.Distance(transform.position, BotTarget.transform.position);
                    // Dive is a toggle through BotShoot. It is activated when the target is over
                    // 1000 units away and the bot is visible, and deactivated when the target is
                    // closer than 1000 or the bot is not visible. At exactly 1000, neither
                    // distance branch runs.
                    if (Distance > 1000 & VisionManager.Instance.PlayerIsVisible(baseNetworkPlayer) && !tempAbility.active)
                    {
                        Debug.Log("Bot use AbilityDive");
                        equipmentController.BotShoot(item.id);
                    }

                    if (Distance < 1000 & tempAbility.active)
                    {
                        Debug.Log("Bot unuse AbilityDive");
                        equipmentController.BotShoot(item.id);
                    }

                    if (VisionManager.Instance.PlayerIsVisible(baseNetworkPlayer) == false & tempAbility.active)
                    {
                        Debug.Log("Bot unuse AbilityDive");
                        equipmentController.BotShoot(item.id);
                    }
                }
                else if (VisionManager.Instance.PlayerIsVisible(baseNetworkPlayer) == false)
                {
                    // With no target, dive ends only once the bot is no longer visible.
                    if (tempAbility.active)
                    {
                        Debug.Log("Bot unuse AbilityDive");
                        equipmentController.BotShoot(item.id);
                    }
                }
            }
        }

    }

    float time = 3f;

    protected override void Update()
    {
        // Runs only on the master, for a live, non-zombie bot, after the game has begun.
        if (!PhotonNetwork.isMasterClient || !NetworkObjectManager.instance.GameHasBegun || isZombie || !baseNetworkBot.isLife)
        {
            return;
        }




        BotIIDelayTimer += Time.deltaTime;
        BotShootingDelayTimer += Time.deltaTime;
        BotTargetFindDelayTimer += Time.deltaTime;
        MissTimer += Time.deltaTime;

        TerrainCheckTimer += Time.deltaTime; // проверяем наличие препятствия переди каждую секунду

        // Both miss rolls refresh together every 4 seconds, so a good or bad aiming phase lasts
        // that long.
        if (MissTimer> 4f)
        {
            // таймер | даём шанс на промах
            MissFactorFlag = MissFactor();
            SpecialMissFlag = SpecialMiss();

            MissTimer = 0f;

        }

        // для отключения активности находимся в упровлдении бота  время обновяем цельдь раз в секунду и проверяем активность способностей;
        if (BotTargetFindDelayTimer > 1f)
        {

            // Ability decisions and target searches share the one-second tick.
            CheckAbilityForUse();

            // определяем цель 
            if (BotTactics == BotTacticsMode.Submarine) // Для Подводников Ищем любую цель
            {
                MoveTarget = FindMoveTarget();  // ищем 
               
                // FindTarget picks the shooting target separately from the movement target, so a
                // bot can head to a capture point while firing at an enemy.
                FindTarget(); // Поиск цели под данную схему

            }

            if (BotTactics == BotTacticsMode.Rush) // Ближний Бой
            {
                MoveTarget = FindMoveTarget();
                
                
                FindTarget(); // Поиск цели под данную схему

            }

            if (BotTactics == BotTacticsMode.Orbit) // Для Орбитальнах Ищем цель для расоблачения
            {
                // Orbit mode uses one player as both shooting and orbit target. Without one,
                // BotTarget is cleared and the bot falls back to MoveTarget steering.
                OrbitTarger = FindTargetForOrbit();
                if (OrbitTarger != null)
                {
                    BotTarget = OrbitTarger.gameObject;
                }
                else
                {
                    BotTarget = null;
                    MoveTarget = FindMoveTarget();
                }
            }



            BotTargetFindDelayTimer = 0f;

        }

        // для отключения активности, переводим бота в состояние пробросов  
        if (BotIIDelayTimer > 0.25f)
        {
            // Orbit steering runs only when the tactic is Orbit and a target was found; otherwise
            // RushMovementType steers to MoveTarget.
            BotII(MoveTarget, BotTactics == BotTacticsMode.Orbit ? OrbitTarger : null);
            BotIIDelayTimer = 0f;
        }



        // Aiming runs every frame so turrets track continuously, and its result gates BotShooting,
        // which runs at most once per 0.1 s.
        hasTargetForMainCanon = BotAiming();
        if (BotShootingDelayTimer > 0.1f)
        {
            BotShooting();
            BotShootingDelayTimer = 0f;
        }
    }

    /// <summary>
    /// Find target for Orbit 
    /// </summary>
    /// <returns></returns>
    private BaseNetworkPlayer FindTargetForOrbit()
    {
        // Chooses the visible living enemy with the highest GetWeightByDistance(distance -
        // AttackRange) * (1 - hp fraction). With AttackRange 800, an enemy at 900 with 60% hp
        // scores 1/10000 * 0.4 = 0.00004, and one at 1000 with 20% hp scores 1/40000 * 0.8 =
        // 0.00002, so the first wins.
        if (baseNetworkBot == null)
        {
            return null;
        }

        BaseNetworkPlayer TargetPlayer = null; // save Target
        // Starts at -1 so even a full-hp enemy, whose weight is 0, can be chosen when it is the
        // only candidate. The result is null only when no enemy passes the checks.
        float WeightOfTargetPlayer = -1f; // save Target Weight

        // enemy
        foreach(BaseNetworkPlayer x in NetworkManager.Instance.Players)
        {
            // Проверки
            if (x.Team == baseNetworkBot.Team)  continue; // Свой 
            if (!x.isLife) continue; // Мертв

            if (!VisionManager.Instance.GetVisible(x, baseNetworkPlayer))
            {
                continue;
            }

            // Формула за приоритетность
            float CurrentHp = (float)x.CurrentHp / (float)x.MaxHp; // HP

            float Distance = Vector3.Distance(x.transform.position, transform.position) - AttackRange;

            
            float CurNodeHP_weightFactor = (1f - CurrentHp);

            float CalcWeightSumm = GetWeightByDistance(Distance) * CurNodeHP_weightFactor;

            if (CalcWeightSumm > WeightOfTargetPlayer)
            {
                WeightOfTargetPlayer = CalcWeightSumm;
                TargetPlayer = x;
            }
        }

        return TargetPlayer;
    }

    private Transform FindMoveTarget()
    {
        Transform Target = null; // Save Target

        List<WeightParam> WeightList = new List<WeightParam>(); // Store for Check Point && Enemy

        if (baseNetworkBot == null)
        {
            return null;
        }

        // check point
        foreach (CheckPoint point in CheckPointManager.instance.PointList)
        {
            // Ownership compares enum names as strings, so a point counts as the bot's own only
            // when its Status name equals the team name.
            if (point.Status.ToString() == baseNetworkBot.Team.ToString())
            {
                continue; //скипаем свои точки
            }

            float d = Vector3.Distance(point.transform.position, transform.position);
            // Capture points are scored on raw distance with no health factor; for example, 500
            // units gives 1/250000 = 0.000004.
            WeightList.Add(new WeightParam(GetWeightByDistance(d), point.transform));
        }

        // enemy
        foreach (BaseNetworkPlayer x in NetworkManager.Instance.Players) // проверка со своей игнорей
        {
            // Проверки
            if (x.Team == baseNetworkBot.Team)  continue; // Свой 
            // Unlike orbit selection, enemies here need not be visible.
            if (!x.isLife) continue; // Мертв


            // Формула за приоритетность
            float CurrentHp = (float)x.CurrentHp / ((float)x.MaxHp == 0 ? 1 : (float)x.MaxHp); // HP

            float Distance = Vector3.Distance(x.transform.position, transform.position) - AttackRange;
                        
            float CurNodeHP_weightFactor = (1f - CurrentHp);

            WeightList.Add(new WeightParam(GetWeightByDistance(Distance) * CurNodeHP_weightFactor, x.transform));
            
        }

        // Билдаем на выходе цель для движения
        float WeightOfTarget = -1f;
        // Strict > keeps the first of equal weights, and capture points are added first, so they
        // win ties.
        foreach (WeightParam wp in WeightList)
        {
            if (wp.Weight > WeightOfTarget)
            {
                WeightOfTarget = wp.Weight;
                Target = wp.Target;
            }
        }

        return Target;

    }

    /// <summary>
    /// Inverse-square weighting: 100 gives 0.0001 and 200 gives 0.000025. Callers pass distance
    /// minus AttackRange for enemies, so weights rise toward enemies near AttackRange from either
    /// side, and a distance of exactly 0 yields positive infinity.
    /// </summary>
    private float GetWeightByDistance(float Distance)
    {

        return 1f / (Distance * Distance);
    }

#region Predict-Calculate

        
    /// <summary>
    /// Estimates a lead point for a shell of bulletSpeed against a target moving along its forward
    /// at GetRealSpeed (0 for objects without a BoatAvatar). It solves a quadratic built from the
    /// tangent of the angle between the target's heading and the line to it, forms two candidate
    /// velocities, and keeps the larger speed. It returns the target's position advanced along
    /// forward by target speed times travel time. A stationary target returns its current position
    /// unchanged.
    /// </summary>
    private Vector3 newPredict(GameObject TargetObject, float bulletSpeed)
    {
        //Скорость цели
        float targetSpeed = 0;
        if (TargetObject.GetComponent<BoatAvatar>() != null)
        {
            targetSpeed = TargetObject.GetComponent<BoatAvatar>().GetRealSpeed();
        }
       

        // угол между целью
        Vector3 tempVector = TargetObject.transform.position - transform.position;

        float theScalePosition =
        (-targetSpeed * TargetObject.transform.forward).x;



        float tangleBetween = Mathf.Tan(Mathf.Deg2Rad * Vector3.Angle(TargetObject.transform.forward, tempVector));

        float a = -targetSpeed * tangleBetween;
        float tangle = tangleBetween * tangleBetween;
        float v_power = bulletSpeed * bulletSpeed;

        float sqrt = Mathf.Sqrt(v_power + (tangle * v_power) - (a * a));
        float r1 = (-(tangleBetween * a) + sqrt) / (tangle + 1);
        float r2 = (-(tangleBetween * a) - sqrt) / (tangle + 1);
        // direction = (r1, r1 * Math.Tan(b)
        float tanr1 = tangleBetween * r1 + a;
        float tanr2 = tangleBetween * r2 + a;
        Vector3 targetVelocity = TargetObject.transform.forward * targetSpeed;

        Vector3 directionVector = new Vector3(r1, 0, tanr1);
        Vector3 directionVector2 = new Vector3(r2, 0, tanr2);

        Vector3 newDirectionVector = directionVector + targetVelocity;
        Vector3 newDirectionVector2 = directionVector2 + targetVelocity;

        float tempSpeed = newDirectionVector.magnitude > newDirectionVector2.magnitude ? newDirectionVector.magnitude : newDirectionVector2.magnitude;
        // Travel time is the current distance divided by the chosen speed; 600 units at 300 gives
        // 2 s, so a target moving 20 units/s is led 40 units ahead.
        float angleCoeff = tempVector.magnitude / tempSpeed;
        Vector3 farestPoint = TargetObject.transform.position + TargetObject.transform.forward * targetSpeed * angleCoeff;

        return farestPoint;
    }
#endregion Predict

    protected bool BotAiming()
    {
        Vector3 MoveTargetPoint = Vector3.zero;

        // Flags are reset each frame so weapons fire only on this frame's aiming data.
        HasTargetForTorpedo = false; // Для бота обнуление при наводки
        HasTargetForSubCanon = false; // Для бота обнуление при наводки
        hasTargetForMainCanon = false;

        // при отсутствии цели
        if (BotTarget != null)
        {
            MoveTargetPoint = BotTarget.transform.position;

        }
        else
        {
            return false;
        }

        float dist = Vector3.Distance(transform.position, BotTarget.transform.position);
        // Beyond the equipment's MaxRange, the turrets face the bow and false is returned.
        if (dist < equipmentController.MaxRange)
        {
            // применить предикт
            if (PredictActive & !MissFactorFlag)
            {
                // Lead uses the main mode's first-weapon shell speed, and is skipped when
                // PredictActive is off or MissFactorFlag rolled true.
                float shellSpeed = equipmentController.CurrentMainMode.weapons[0].CachedCharacteristics[CharacteristicsEnum.ShellSpeed];
                MoveTargetPoint = newPredict(BotTarget, shellSpeed);
            }

            if (SpecialMissFlag)
                {
                // Offsets each horizontal axis uniformly within [-MissRange, MissRange], which is
                // ±200 with the default.
                MoveTargetPoint += new Vector3(UnityEngine.Random.value * MissRange * 2 - MissRange, 0f, UnityEngine.Random.value * MissRange * 2 - MissRange);
            }

            // Torpedo and sub-cannon aiming use the same distance but their own shell speeds and
            // miss spreads.
            GetTorpedoTarget(dist);

            GetSubCanonTarget(dist);

            Direction = MoveTargetPoint - transform.position;

            equipmentController.AimToForWeaponType(MoveTargetPoint, EquipmentTypes.MainCannon);

            // This true becomes hasTargetForMainCanon in Update.
            return true;


        }
        else
        {
            Direction = transform.forward;
            equipmentController.SetDirection(transform.forward);
        }

        return false;

    }

    private void GetTorpedoTarget(float Distance)
    {
        if (TorpedoSlotNumber >= 0)
        {
            // Indexes slots by the saved id, so this relies on a slot's id equalling its position
            // in slots.
            Weapon Torpido = equipmentController.slots[TorpedoSlotNumber].weapons[0];

            float ShellSpeed = Torpido.CachedCharacteristics[CharacteristicsEnum.ShellSpeed];

            Vector3 TriggerOnTarget = BotTarget.transform.position;
            // Prediction here depends only on MissFactorFlag, not on PredictActive.
            if (!MissFactorFlag)
            {
                TriggerOnTarget = newPredict(BotTarget, ShellSpeed);
            }

            if (SpecialMissFlag)
            {
                // Torpedo spread is twice the main cannon's: ±400 per axis with MissRange 200.
                TriggerOnTarget += new Vector3(UnityEngine.Random.value * MissRange * 4 - MissRange * 2, 0f, UnityEngine.Random.value * MissRange * 4 - MissRange * 2);
            }

            // Torpedoes also hold fire while the last CheckTerrain ray toward the steering target
            // hit terrain.
            HasTargetForTorpedo = (Distance < Torpido.CachedCharacteristics[CharacteristicsEnum.FiringRange]) && !TargerWall;

            equipmentController.AimToForWeaponType(TriggerOnTarget, EquipmentTypes.Torpedo);
        }
    }

    private void GetSubCanonTarget(float Distance)
    {

        if (SubCanonSlotNumber >= 0)
        {

            Weapon subCanon = equipmentController.slots[SubCanonSlotNumber].weapons[0];

            float ShellSpeed = subCanon.CachedCharacteristics[CharacteristicsEnum.ShellSpeed];

            Vector3 TriggerOnTarget = BotTarget.transform.position;
            if (!MissFactorFlag)
            {
                TriggerOnTarget = newPredict(BotTarget, ShellSpeed);
            }

            if (SpecialMissFlag)
                {
                // The sub-cannon offset lies in [0, MissRange] on each axis, so its misses only
                // shift toward positive world X and Z.
                TriggerOnTarget += new Vector3(UnityEngine.Random.value * MissRange, 0f, UnityEngine.Random.value * MissRange);

                }
            // Unlike torpedoes, sub-cannons have no wall check.
            HasTargetForSubCanon = (Distance < subCanon.CachedCharacteristics[CharacteristicsEnum.FiringRange]);

            equipmentController.AimToForWeaponType(TriggerOnTarget, EquipmentTypes.SubCannons);
        }
    }

    private void BotShooting()
    {
        if (BotTarget == null || !hasTargetForMainCanon)
        {
            return;
        }

        //Bot  Main Видимость и дорасстояние
        if (MainCanonSlotNumber >= 0)
        {
            // The main cannon needs only hasTargetForMainCanon; torpedo and sub-cannon also need
            // their own range flags.
            equipmentController.BotShoot(MainCanonSlotNumber);
        }

        //Bot Torpedo Видимость и дорасстояние
        if (HasTargetForTorpedo && TorpedoSlotNumber >= 0)
        {
            equipmentController.BotShoot(TorpedoSlotNumber);
        }

        //Bot Sub Видимость и дорасстояние

        if (HasTargetForSubCanon && SubCanonSlotNumber >= 0)
        {
            equipmentController.BotShoot(SubCanonSlotNumber);
        }
    }

    /// <summary>
    /// With coefficient 0.5, BotElo 1500 gives 0.5 and BotElo 3000 gives 0.25. At BotElo 750 the
    /// chance reaches 1.
    /// </summary>
    private bool SpecialMiss()
    {
        float SpecialMissChanse = (1500.0f * SpecialMissCoef / baseNetworkBot.BotElo);
        if (UnityEngine.Random.value < SpecialMissChanse)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// With missChanse 0.75, BotElo 1500 gives 0.75 and 3000 gives 0.375. At BotElo 1125 or below,
    /// the chance reaches 1.
    /// </summary>
    private bool MissFactor() // обработка промаха
    {
        // калибровка шанса промаха (1500 - базовая сложность)
        float MissChanse = (1500.0f * missChanse / baseNetworkBot.BotElo);
        if (UnityEngine.Random.value < MissChanse)
        {
            return true;
        }
        return false;
    }

    private void FindTarget()
    {
        // Keeps the current target until it is beyond AttackRange, dead, or not visible to this
        // bot.
        if (BotTarget != null)
        {
            BaseNetworkPlayer player = BotTarget.GetComponent<BaseNetworkPlayer>();
            if (Vector3.Distance(transform.position, BotTarget.transform.position) > AttackRange
                || player.isLife == false
                || VisionManager.Instance.GetVisible(player, baseNetworkBot) == false)
            {
                BotTarget = null;
            }
        }

        if (BotTarget == null)
        {
            float closestDist = Mathf.Infinity;
            // Picks the nearest living visible enemy at any distance. One past AttackRange is
            // dropped again on the next one-second tick.
            foreach (BaseNetworkPlayer x in NetworkManager.Instance.Players)
            {
                GameObject unit = x.gameObject;

                // Skips the bot itself by instance id.
                if (x == null || unit.GetInstanceID() == gameObject.GetInstanceID())
                {
                    continue;
                }

                if (x.isEnemy(baseNetworkBot.Team) && x.isLife && VisionManager.Instance.GetVisible(x, baseNetworkBot))
                {
                    float dist = Vector3.Distance(unit.transform.position, transform.position);
                    if (closestDist > dist)
                    {
                        closestDist = dist;
                        BotTarget = unit;
                    }
                }
            }

            
        }

    }

    #region Lotic - Intellegent Movement

    /// <summary>
    /// Наш основной метод для установки намерений боту 
    /// </summary>
    private void BotII(Transform CurMoveTarget, BaseNetworkPlayer CurOrbitTarget = null)
    {
        if (CurOrbitTarget == null)
        {
            RushMovementType(CurMoveTarget);

        }
        else
        {
            OrbitMovementType(CurOrbitTarget);
        }
    }

    /// <summary>
    /// Логика перемещения к цели или точке
    /// </summary>
    private void RushMovementType(Transform CurMoveTarget)
    {
        if (CurMoveTarget == null)
        {
            return;
        }

        //Формируем вспомогательные параметры 
        
        float DistanceToTarget = Vector3.Distance(transform.position, CurMoveTarget.position);
        // Far from the target (beyond 95% of MaxRange, e.g. 950 of 1000), the bot steers its bow
        // at it. Closer in, it steers until the target lies along transform.right, turning
        // broadside.
        Vector3 CurForwardVector = DistanceToTarget > equipmentController.MaxRange * 0.95f ? transform.forward : transform.right;
        float AngleBetween = Vector3.Angle(CurForwardVector,CurMoveTarget.position - transform.position);

        //! Если до цели осталось меньше 100 едениц, то намерения не меняем
        if (DistanceToTarget < 100f)
        {
            return;
        }


        // Расчет наличия препятсвия
        CheckTerrain(CurMoveTarget.position);

        //Додаток к расчету препятсвия - сугестии
        AdvansedCheckTerrain();


        // IA: 

        // Если целью дост ижения является -  нет перенос и нет препятсвий вперед 
        if (!TargerWall)
        {
            //Если остался совсем маленький угол, просто держим курс на цель
            if (AngleBetween < 5)
            {
                // Under 5° the turn is cleared. Otherwise each call adds 1 toward the target's
                // side of transform.right, so turning builds up over successive 0.25 s calls.
                TurnBotIntention = 0;
                ForwardBotIntention = MaxForwardSpeedIntension;
            }
            else
            {
                // Поворачиваем в сторону цели
                TurnBotIntention += Vector3.Dot(CurMoveTarget.position - transform.position, transform.right) > 0 ? 1 : -1;

                ForwardBotIntention = MaxForwardSpeedIntension;
            }
        }
        else if (TurnSign != 0) // Если остался 1 вариант обхода препятсвия
        {
            // Доп условие:
            if (TurnBotIntention != 0 && TurnBotIntention * TurnSign < 0) // Противоположно цели
            {
                // A turn built up the other way is dropped to 0 before TurnSign is added, so
                // avoidance takes effect at once.
                TurnBotIntention = 0;
            }
            // Поворачиваем в доп сторону
            TurnBotIntention += TurnSign;


            //Отменяем движение наперед
            ForwardBotIntention = 0.5f;
        }
        // Если перенос прибыл или отстутсвует наконец согласовано 
        else
        {
            // With the target line blocked but neither side ray hitting, the bot drives straight
            // at full intention.
            TurnBotIntention = 0;
            ForwardBotIntention = 1f;
        }
        TurnBotIntention = Mathf.Clamp(TurnBotIntention, -MAX_TURN_INTENTION, MAX_TURN_INTENTION);
    }

    /// <summary>
    /// Логика перемещения для игрока которому поставлена задача Орбита - командир орбитальным группам
    /// </summary>
    /// <param name="CurOrbitTarget"></param>
    private void OrbitMovementType(BaseNetworkPlayer CurOrbitTarget)
    {
        if (CurOrbitTarget.IsNullOrMissingReference())
        {
            return;
        }

        // Реализация перемещения
        float DistanceToTarget = Vector3.Distance(transform.position, CurOrbitTarget.transform.position);
        // These are local direction vectors; this MoveTarget shadows the field.
        Vector3 MoveTarget = Vector3.zero;
        Vector3 OrbitTarget = Vector3.zero;
        Vector3 directionToTarger = CurOrbitTarget.transform.position - transform.position;
        float ToRightTarger = Vector3.Angle(transform.right, directionToTarger);
        float ToLeftTarger = Vector3.Angle(-transform.right, directionToTarger);

        AdvansedCheckTerrain();


        // Beyond 95% of MaxRange the bot closes in like rush steering, turning toward the target's
        // side of transform.right.
        if (DistanceToTarget > equipmentController.MaxRange * 0.95f)
        {
            MoveTarget = transform.forward;
            OrbitTarget = transform.right;
        }
        else
        {
            //Bot Вонкава Orbita
            MoveTarget = transform.right;
            // Inside range, the reference axis is the side facing the target. The turn sign comes
            // from whether the target is ahead of or behind that side, so the bot keeps it abeam
            // and circles.
            if (ToRightTarger < ToLeftTarger)
            {
                MoveTarget = transform.right;
                OrbitTarget = -transform.forward;
            }
            else
            {
                MoveTarget = -transform.right;
                OrbitTarget = transform.forward;
            }
        }
        float AngleBetween = Vector3.Angle(MoveTarget, directionToTarger);

        // Here CheckTerrain only refreshes TargerWall and ForwardWall for abilities and torpedoes;
        // orbit steering reads TurnSign from AdvansedCheckTerrain.
        CheckTerrain(CurOrbitTarget.transform.position);

        // IA:


        // Если препятсвие с любой стороны идем по какомуто пути и не обращаем внимание на цель.
        if (TurnSign != 0)
        {
            // Доп условие:
            if (TurnBotIntention != 0 && TurnBotIntention * TurnSign < 0) // Противоположно цели
            {
                // A turn built up the other way is dropped to 0 before TurnSign is added.
                TurnBotIntention = 0;
            }
            // Поворачиваем в доп сторону
            TurnBotIntention += TurnSign;


            //Отменяем движение наперед
            ForwardBotIntention = 0.5f;

        }
        else
        {
            if (AngleBetween < 5)
            {
                TurnBotIntention = 0;
                ForwardBotIntention = MaxForwardSpeedIntension;
            }
            else
            {
                // Поворачиваем в сторону цели
                TurnBotIntention += Vector3.Dot(directionToTarger, OrbitTarget) > 0 ? 1 : -1;

                ForwardBotIntention = MaxForwardSpeedIntension;
            }
        }
        TurnBotIntention = Mathf.Clamp(TurnBotIntention, -MAX_TURN_INTENTION, MAX_TURN_INTENTION);
    }

    /// <summary>
    /// Advanced Chek For Wall
    /// Calculate for wall sound to True Recognition
    /// </summary>
    private void AdvansedCheckTerrain()
    {
        // Two rays are cast from 5 units below the boat, along forward tilted by -0.05 and +0.05
        // of transform.right, each up to 700 units on TerrainLayer. A distance of 0 stands for no
        // hit.
        float rightTerrainWallDist = 0f;

        RaycastHit hit;

        // RAYCAST TERRAIN CHECK - - - - - -
        Vector3 RayCenter = transform.position + transform.up * (-5f);


        // Right Advanced Raycase
        if (Physics.Raycast(RayCenter, transform.forward + (-0.05f * transform.right), out hit, CHECK_DISTANCE, TerrainLayer))
        {
            rightTerrainWallDist = hit.distance;
        }

        //Left  Advanced Raycase
        RaycastHit leftHit;
        float leftTerrainWallDist = 0f;
        if (Physics.Raycast(RayCenter, transform.forward + (0.05f * transform.right), out leftHit, CHECK_DISTANCE, TerrainLayer))
        {
            leftTerrainWallDist = leftHit.distance;
        }

        // Определение выбора пути

        // Если нашли раст от стен
        if (rightTerrainWallDist != 0 || leftTerrainWallDist != 0)
        {
            // The direction is chosen only on first detection and kept while either ray still
            // hits, so the bot does not flip sides as distances change.
            if (!isCollision)
            {
                // isColision определяем что мы в первый раз встретили расстворм
                isCollision = true;

                // Есть угрозы как с правой  так и с левой стороны вынисем самое "лучшее из худшего"
                if (rightTerrainWallDist != 0 && leftTerrainWallDist != 0)
                {
                    // Turns toward +right when the ray tilted toward -right hits closer; for
                    // example, 300 against 500 gives +1.
                    TurnSign = rightTerrainWallDist < leftTerrainWallDist ? 1 : -1;
                }
                // Есть угроза преграды только с одной стороны - выносим лучший вариант
                else
                {
                    // With one ray clear, the bot turns toward the clear side: a clear
                    // -right-tilted ray gives -1, and a clear +right-tilted ray gives +1.
                    if (rightTerrainWallDist == 0)
                    {
                        TurnSign = -1;
                    }

                    if (leftTerrainWallDist == 0)
                    {
                        TurnSign = 1;
                    }
                }

            }
        }
        else // Логика на случай избегания препятсвий отменяем
        {
            // Both rays are clear, so the latch is released and avoidance stops steering.
            isCollision = false;
            TurnSign = 0;
        }
    }

    /// <summary>
    /// Check Terrain Target Reachable
    /// Calculate for TargerWall Default Methood
    /// </summary>
    /// <param name="MoveTargetPoint"></param>
    private void CheckTerrain(Vector3 MoveTargetPoint)
    {
        // Both flags are reset, then set from one ray toward the given point and one along
        // forward. A point farther than 700 units counts as blocked only when terrain lies within
        // the first 700 units.
        if (TerrainCheckTimer > 1f)
        {
            RaycastHit hit;
            TerrainCheckTimer = 0f;

            TargerWall = false;
            ForwardWall = false;
            // Стандартный Raycast Luch
            Vector3 RayCenter = transform.position + transform.up * (-5f);
            if (Physics.Raycast(RayCenter, MoveTargetPoint - transform.position, out hit, CHECK_DISTANCE, TerrainLayer))
            {
                TargerWall = true; // по координатам
            }

            if (Physics.Raycast(RayCenter, transform.forward, out hit, CHECK_DISTANCE, TerrainLayer))
            {
                ForwardWall = true;  // по курсу
            }
        }
    }




    #endregion




    /// <summary>
    /// Base terrain-collision handling is disabled for bots; they avoid terrain through the raycast
    /// checks.
    /// </summary>
    protected override void CheckTerrainCollision()
    {
    }
    /// <summary>
    /// Runs on the master from FixedUpdate. It moves the speed ratio toward ForwardBotIntention by
    /// accelerationForward per second and the turn ratio toward TurnBotIntention by
    /// accelerationTurn per second, clamping both to ±1. With accelerationForward 0.5 and a 0.02 s
    /// step, the ratio rises by 0.01 per step and reaches 1 from 0 in 2 s.
    /// </summary>
    protected override void LocalBehavior()
    {
        // Синхронизация между намерением и реальностью

        // Плавное добавление скорости 

        float calcSpeed = Mathf.MoveTowards(currentSpeedRatio, ForwardBotIntention, Time.fixedDeltaTime * accelerationForward);

        // To Predel push
        currentSpeedRatio = Mathf.Clamp(calcSpeed, -1f, 1f);


        // Определяем скорость перехода
        currentTurnSpeedRatio = Mathf.Clamp(Mathf.MoveTowards(currentTurnSpeedRatio, TurnBotIntention,
                                                            Time.fixedDeltaTime * accelerationTurn)
                                            ,
                                            -1f, 1f);
        // Passes the inherited currentSpeed and currentTurn values to Move.
        BotMove(currentSpeed, currentTurn);
    }

    /// <summary>
    /// Функция перемещения 
    /// </summary>
    /// <param name="speed"></param>
    /// <param name="turn"></param>
    private void BotMove(float speed, float turn)
    {
        Move(speed, turn);
    }

    #region Respawn Logic

    public override void ResetControl()
    {
        // Clears local ratios, networked values and rigidbody motion so a respawned bot starts at
        // rest.
        currentSpeedRatio = 0f;
        currentTurnSpeedRatio = 0f;

        networkSpeed = 0f;
        networkTurn = 0f;

        rbody.velocity = Vector3.zero;
        rbody.angularVelocity = Vector3.zero;
    }

    public override void Die()
    {
        Debug.Log("Bot Die");

        // Clearing active stops FixedUpdate at once, and intentions are zeroed so nothing carries
        // into the next life.
        active = false;

        TurnBotIntention = 0;
        ForwardBotIntention = 0;

        base.Die();

        // Only the master schedules the respawn.
        if (PhotonNetwork.isMasterClient)
        {
           StartCoroutine(RespawnProcess());
        }
    }

    public void BotLeave()
    {
        Reset();



        if (model != null)
        {
            // Detaching and clearing model means the next Spawn does not Destroy it.
            model.transform.parent = null;
            model = null;
        }
    }

    private IEnumerator RespawnProcess()
    {
        // Waits killCamCooldown seconds, then clears the bot with BotLeave before asking
        // RespawnManager to respawn it.
        yield return new WaitForSeconds(SingletonDontDestroy<Constants>.Instance.killCamCooldown);
        Debug.Log("Bot RESPAWN!");
        BotLeave();
        SingletonObject<RespawnManager>.Instance.RespawnBot(baseNetworkBot);
    }
    #endregion Respawn Logic
}
