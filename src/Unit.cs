/*
 * Drives one combat unit per GameObject: targeting, chasing on a NavMesh, attacking, taking
 * damage, paralysis and death. The component disables itself in Awake, so Start and LateUpdate
 * only run once it is enabled; OnEnable then writes any aura into static per-tag multipliers,
 * which Start reads into the agent speed and attack interval. Each LateUpdate picks a target
 * through findCurrentTarget and canAttack, moves and turns toward it, and sets the animator Attack
 * trigger. The hit lands when the AttackingState behaviour reports its attack event, and
 * DealDamage lowers the target's lives. A unit whose lives fall below 1 starts the die coroutine
 * on its own next LateUpdate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AIBehaviorExamples;
using UnityEngine;
using UnityEngine.AI;

public class Unit : MonoBehaviour {
    #region Enums

    /// <summary>
    /// Weak units attack every second, Normal and Area every two seconds, before the attack speed
    /// aura is applied.
    /// </summary>
    public enum DinoAttackType {
        Weak, Normal, Area, Ranged
    }
    
    public enum AttackAbilityType {
        CriticalAttack, Paralyze
    }

    public enum DefenseAbilityType {
        AttackDiversion, RegenerateLives
    }

    /// <summary>
    /// GetSpeed maps these to NavMeshAgent speeds of 5, 10 and 15.
    /// </summary>
    public enum MovementSpeed {
        Slow, Medium, Fast
    }

    public enum DinoArmorType {
        Weak, Normal, Armored
    }

    #endregion

    #region Unityinspector variables

    
    public AudioClip[] DeathSounds;
    
    public AudioClip[] AttackSounds;

    // Rotation offset in degress. 
    // If e.g. 180 then the dino will stare at the player and won't attack
    // Useful if means of attack can hit backwards
    // Defaults to 0
    public float AttackRotation;

    /// <summary>
    /// Multiplied by Time.deltaTime as the Lerp factor in LateUpdate, so at 1 and 60 fps the unit
    /// closes about a sixtieth of the remaining turn each frame.
    /// </summary>
    public float RotationLerp = 1f;
    
    // Number of lives
    public float lives;

    // Used to determine what to attack (player can atack only enemy tag, et), enemy attack player tag etc...
    public string attackTag;

    //What should be spawned when enemy die
    public GameObject ragdoll;

    //Transform of dino mouth. Is used for instance for shooting
    public Transform Mouth;
    
    [Range(0, 10)]
    public int ArmorStrength;

    public string Name = "_NAME_";

    /// <summary>
    /// Replaces the melee reach entirely when IsRanged is set.
    /// </summary>
    public float RangedAttackDistance;

    public float minDamage;
    public float maxDamage;
    
    public bool SpeedAura = false;
    public bool AttackSpeedAura = false;

    public AttackAbilityType[] AttackAbilities;
    public DefenseAbilityType[] DefenseAbilities;

    public DinoArmorType ArmorType;
    public DinoAttackType AttackType;
    public MovementSpeed Speed = MovementSpeed.Medium;

    public float AreaAttackRadius = 4f;
    
    [HideInInspector]
    public Transform currentTarget;

    /// Properly determine the attack distance. 
    /// Especially important for non-player units, since they are much more likely to stab the ground far away.
    public float AttackRadius;
    
    /// If true then character isn't attacking only one unit but spreads force to other too
    /// Acts only for player's units, not for enemies
    [HideInInspector]
    public bool spread;

    /// <summary>
    /// Copied into the animator's AttackingState behaviour in Start as its AttackNormalizedTime.
    /// </summary>
    public float AttackDamageNormalizedTime = 0.5f;

    /// Used only for ranged attacks
    public GameObject Projectile;

    #endregion

    #region Private variables

    /// Standard walking speed
    private const float DefaultSpeed = 10f;
    /// Standard attack interval in seconds. This can be modified with auras.
    private const float DefaultAttackInterval = 2f;
    private NavMeshAgent agent;
    [HideInInspector]
    private float startLives;

    /// <summary>
    /// Saved in Start so LateUpdate can restore it after walkRandomly lowered it to 2 while
    /// wandering.
    /// </summary>
    private float defaultStoppingDistance;
    private float m_AttackInterval;
    private Animator animator;
    private AudioSource source;
    private Vector3 randomTarget;
    private WalkArea area;
    private ParticleSystem dustEffect;
    /// <summary>
    /// Time until which the unit stays frozen; float.MinValue means not paralyzed.
    /// </summary>
    private float m_ParalyzeEndTime = float.MinValue;
    /// <summary>
    /// Cap on how many same-tag non-archer units may share one target in spread mode;
    /// findCurrentTarget raises it when every target is full, and only Start sets it to 1.
    /// </summary>
    private int maxAlliesPerEnemy = 0;
    private bool dead = false;
    /// <summary>
    /// Time.time after which a new attack may be triggered; _firstAttack lets the first attack
    /// ignore it.
    /// </summary>
    private float m_NextAttackTime = -1f;
    private AttackingState m_AttackingState;
    private float currentTargetRadius;
    /// <summary>
    /// Reused by the area overlap, so at most 64 colliders are examined per area hit.
    /// </summary>
    private Collider[] areaColliders = new Collider[64];
    /// <summary>
    /// Units already damaged since the last LateUpdate ended, so a unit with several colliders or
    /// tail contacts is hit only once in that span.
    /// </summary>
    private HashSet<Unit> m_HitByThisUnitInThisFrame = new HashSet<Unit>();
    /// Speed modificators
    /// Used in auras
    private static Dictionary<string, float> s_SpeedMultipliersByTag = new Dictionary<string, float>();
    /// Currently attack interval is modified only by attack speed aura
    private static Dictionary<string, float> s_AttackIntervalMultiplierByTag = new Dictionary<string, float>();
    public bool IsRanged = false;
    private bool m_Attacking = false;

    /// To be able to show how much damage was done to whom
    private bl_HUDText m_HUDTextRoot;
    /// Camera to point health bar at
    private Camera m_Camera;
    
    private bool _firstAttack = true;

    private Vector3 PrevEulerAngles;

    #endregion

    /// <summary>
    /// Sets both aura tables back to neutral for the Enemy and Knight tags; other tags keep
    /// whatever an aura wrote.
    /// </summary>
    public static void ResetAuras() {
        s_SpeedMultipliersByTag["Enemy"] = 1f;
        s_SpeedMultipliersByTag["Knight"] = 1f;
        s_AttackIntervalMultiplierByTag["Enemy"] = 1f;
        s_AttackIntervalMultiplierByTag["Knight"] = 1f;
    }

    /// <summary>
    ///     Is called when the object is enabled.
    /// </summary>
    private void OnEnable() {
        // The tables are static, so an aura affects every unit with this tag, but only units whose
        // Start runs after this. Example: a Medium unit under a speed aura gets 10 * 1.05 = 10.5.
        if (SpeedAura) {
            s_SpeedMultipliersByTag[gameObject.tag] = 1.05f;
            Particles.InstantiateSpeedAura(transform);
        }

        if (AttackSpeedAura) {
            // Shortens the interval by 5%, e.g. 2 s becomes 1.9 s.
            s_AttackIntervalMultiplierByTag[gameObject.tag] = 1f - 0.05f;
            Particles.InstantiateAttackSpeedAura(transform);
        }
    }

    /// <summary>
    ///     Is called when the script instance is being loaded.
    /// </summary>
    private void Awake() {
        // Start and LateUpdate do not run until the component is enabled again.
        enabled = false;
    }

    public bool Dead {
        get { return dead; }
    }

    /// <summary>
    ///     Regenerate
    /// </summary>
    /// <returns></returns>
    private IEnumerator RegenerateLives() {
        // Regains 1% per second of the lives seen when the coroutine started, e.g. 2 per second
        // for 200 lives, until back at that value; the last frame can end slightly above it.
        float delta = lives * 0.01f;
        float initialLives = lives;
        while (true) {
            if (lives < initialLives) {
                lives += Time.deltaTime * delta;
            }

            yield return null;
        }
    }

    public float GetSpeed() {
        float result = 0;
        switch (Speed) {
            case MovementSpeed.Slow:
                result = 5;
                break;
            case MovementSpeed.Medium:
                result = DefaultSpeed;
                break;
            case MovementSpeed.Fast:
                result = 15;
                break;
        }

        return result;
    }

    /// <summary>
    ///     Is called on the frame when a script is enabled just before
    ///     any of the Update methods are called the first time.
    /// </summary>
    private void Start() {
        m_HUDTextRoot = bl_UHTUtils.GetHUDText;
        // Falls back to the first child, which serves as the projectile spawn and melee hit point.
        if (Mouth == null) {
            Mouth = transform.GetChild(0);
        }

        if (Mouth == null && !HasTail && AttackType != DinoAttackType.Area) {
            Debug.LogError(name);
        }

        m_Camera = Camera.main;

        if (DefenseAbilities.Contains(DefenseAbilityType.RegenerateLives)) {
            StartCoroutine(RegenerateLives());
        }

        // Spread targeting is switched off for archers and the Enemy side whatever the inspector
        // says.
        if (GetComponent<Archer>() || gameObject.tag == "Enemy") {
            spread = false;
        }

        source = GetComponent<AudioSource>();
        source.Stop();

        maxAlliesPerEnemy = 1;

        switch (AttackType) {
            case DinoAttackType.Area:
            case DinoAttackType.Normal:
                m_AttackInterval = DefaultAttackInterval;
                break;
            case DinoAttackType.Weak:
                m_AttackInterval = 1f;
                break;
        }

        // Multipliers are read once here, so later aura changes do not reach this unit.
        if (s_AttackIntervalMultiplierByTag.ContainsKey(gameObject.tag)) {
            m_AttackInterval *= s_AttackIntervalMultiplierByTag[gameObject.tag];
        }

        agent = gameObject.GetComponent<NavMeshAgent>();
        agent.speed = GetSpeed();
        if (s_SpeedMultipliersByTag.ContainsKey(gameObject.tag)) {
            agent.speed *= s_SpeedMultipliersByTag[gameObject.tag];
        }

        animator = gameObject.GetComponent<Animator>();

        // LateUpdate polls this behaviour for the hit and finish events of each attack.
        m_AttackingState = animator.GetBehaviour<AttackingState>();
        m_AttackingState.AttackNormalizedTime = AttackDamageNormalizedTime;

        startLives = lives;


        defaultStoppingDistance = agent.stoppingDistance;

        if (transform.Find("dust")) {
            dustEffect = transform.Find("dust").gameObject.GetComponent<ParticleSystem>();
        }

        // Only one WalkArea in the scene is used; without one, walkRandomly does nothing.
        area = (WalkArea)FindObjectOfType(typeof(WalkArea));

        // LateUpdate turns the unit by hand while chasing and hands rotation back to the agent
        // only while wandering.
        agent.updateRotation = false;
    }

    private static string AbilityToString(DefenseAbilityType ability) {
        switch (ability) {
            case DefenseAbilityType.AttackDiversion:
                return "Attack Diversion";
            case DefenseAbilityType.RegenerateLives:
                return "Life Regeneration";
            default:
                return ability.ToString();
        }
    }

    private static string AbilityToString(AttackAbilityType ability) {
        switch (ability) {
            case AttackAbilityType.CriticalAttack:
                return "Critical Attack";
            case AttackAbilityType.Paralyze:
                return "Freezing Attack";
            default:
                return ability.ToString();
        }
    }

    /// <summary>
    /// Lists attack abilities, then defense abilities, then auras, one per line; duplicate entries
    /// appear twice.
    /// </summary>
    internal string GetAbilitiesDescription(int level) {
        var result = new System.Text.StringBuilder();
            
        foreach (var attackAbility in AttackAbilities) {
            result.Append(AbilityToString(attackAbility)).Append("\n");
        }
        
        foreach (var defenseAbility in DefenseAbilities) {
            result.Append(AbilityToString(defenseAbility)).Append("\n");
        }
        
        if (SpeedAura) {
            result.Append("Speed Aura\n");
        }

        if (AttackSpeedAura) {
            result.Append("Attack Speed Aura\n");
        }
        
        return result.ToString();
    }

    /// <summary>
    /// Adds 10% of the base per level: 20 at level 3 becomes 20 * 1.3 = 26.
    /// </summary>
    public static float GetUpgradedValue(float value, int level) {
        return value * (1 + level * 0.1f);
    }

    public string GetDescription(int level) {
        // The shown level is level + 1 capped at 10, so level 9 and above read 10 / 10; damage is
        // rounded after upgrading, lives are shown unchanged.
        return $"Level: {Math.Min(10, level + 1)} / 10\r\n" +
               $"Damage: {Mathf.Round(GetUpgradedValue(minDamage, level))} - {Mathf.Round(GetUpgradedValue(maxDamage, level))} \r\n" +
               $"Lives: {lives}\r\n" +
               $"Speed: {Speed}\r\n" +
               $"Armor: {ArmorType}\r\n" +
               $"Attack: {AttackType}\r\n";
    }

    public int Level { get; set; }

    /// <summary>
    /// Melee reach grows with both bodies: stoppingDistance 2, agent radius 0.5 and target radius 1
    /// give max(2, 1.5) + 1 = 3.
    /// </summary>
    private float AttackDistance {
        get {
            if (IsRanged) {
                return RangedAttackDistance;
            }
            return Mathf.Max(agent.stoppingDistance, agent.radius + currentTargetRadius) + 1;
        }
    }

    /// <summary>
    /// Units with a tail deal melee damage only through OnTailHit and skip the damage branch at the
    /// attack event.
    /// </summary>
    public bool HasTail { private get; set; }

    public string ShopItemId { get; internal set; }
    public Sprite Icon { get; set; }

    /// <summary>
    /// Counts only while the Attacking flag read at the end of the last LateUpdate was set, and
    /// each enemy once until the hit set is cleared there.
    /// </summary>
    public void OnTailHit(Collider hitEnemy, Vector3 hitPoint) {
        if (!hitEnemy.CompareTag(attackTag)) {
            return;
        }

        if (!m_Attacking) {
            return;
        }

        var enemy = hitEnemy.GetComponentInParent<Unit>();
        if (enemy && !m_HitByThisUnitInThisFrame.Contains(enemy)) {
            m_HitByThisUnitInThisFrame.Add(enemy);
            DealDamage(enemy, hitPoint);
        }
    }

    /// <summary>
    /// Freezes the animator for two seconds, restarting the timer if already frozen; LateUpdate
    /// keeps the agent stopped until then and restores the animator speed afterwards.
    /// </summary>
    [ContextMenu("Paralyze")]
    public void Paralyze() {
        Particles.PlayFreezeEffect(transform.position);
        animator.SetBool("Attacking", false);
        animator.speed = 0f;
        m_ParalyzeEndTime = Time.time + 2;
    }

    private void DealDamage(Unit target, Vector3 hitPoint) {
        // Each ability entry rolls on its own: Random.Range(0, 100) yields 0 to 99, so <= 15 is a
        // 16 in 100 chance. Two CriticalAttack entries can stack to nine times the damage, and any
        // AttackDiversion success cancels the whole hit.
        var totalDamage = AttackManager.ComputeAttackDamage(this, target);

        foreach (var attackAbility in AttackAbilities) {
            if (attackAbility == AttackAbilityType.CriticalAttack && UnityEngine.Random.Range(0, 100) <= 15) {
                totalDamage = totalDamage * 3;
            }
            else if (attackAbility == AttackAbilityType.Paralyze && UnityEngine.Random.Range(0, 100) <= 15) {
                target.Paralyze();
            }
        }

        foreach (var defenseAbility in target.DefenseAbilities) {
            if (defenseAbility == DefenseAbilityType.AttackDiversion && UnityEngine.Random.Range(0, 100) <= 15) {
                totalDamage = 0;
            }
        }

        // Zero damage shows no number and changes nothing. The target reacts to lives below 1 in
        // its own LateUpdate.
        if (totalDamage > 0) {
            Particles.PlayHitEffect(hitPoint);
            var h = new HUDTextInfo(target.transform, $"-{Mathf.RoundToInt(totalDamage)}");
            h.Size = UnityEngine.Random.Range(22, 25);
            // Green for hits on the Enemy tag, red for any other tag.
            h.Color = target.CompareTag("Enemy") ? Color.green : Color.red;
            h.ExtraDelayTime = 2;
            h.VerticalPositionOffset = 3;
            m_HUDTextRoot.NewText(h);

            target.lives = target.lives - totalDamage;
        }
    }

    /// <summary>
    /// Int Random.Range excludes the upper bound, so any index can be picked.
    /// </summary>
    private void PlayRandomClip(AudioClip[] clips) {
        if (clips.Length == 0) {
            Debug.LogError("chybi zvuky");
            return;
        }

        var clip = clips[UnityEngine.Random.Range(0, clips.Length)];
        source.PlayOneShot(clip);
    }

    private void SetCharacterToWalkingState() {
        animator.SetBool("Running", true);
    }

    private void SetCharacterToAttackingState() {
        animator.SetBool("Running", false);
    }

    /// <summary>
    ///     Is called after all Update functions have been called.
    /// </summary>
    private void LateUpdate() {
        if (dead) {
            return;
        }

        // Running follows whether the agent was stopped by the previous pass, so it lags movement
        // by a frame.
        if (agent.isStopped) {
            SetCharacterToAttackingState();
        }
        else {
            SetCharacterToWalkingState();
        }

        // Requiring lives >= 1 lets a frozen unit with lethal damage still reach the death check
        // below.
        if (Time.time <= m_ParalyzeEndTime && lives >= 1) {
            //Do nothing if the character is  paralyzed
            agent.isStopped = true;
            return;
        }

        // Reached only when not paralyzed, so this undoes Paralyze's animator freeze.
        animator.speed = 1f;
        m_ParalyzeEndTime = float.MinValue;

        #region Targeting

        // A destroyed target reads as null and one still playing its death reads as Dead; both
        // start a new search.
        if (currentTarget == null || currentTarget.GetComponent<Unit>().Dead) {
            currentTarget = findCurrentTarget();

            HeadIKController headLook = GetComponent<HeadIKController>();
            if (headLook) {
                headLook.ResetState();
            }

            if (currentTarget != null) {
                var targetNavmesh = currentTarget.GetComponent<NavMeshAgent>();

                // A target's own AttackRadius, when nonzero, overrides its NavMesh radius as the
                // distance needed to reach it.
                if (currentTarget.GetComponent<Unit>().AttackRadius == 0) {
                    currentTargetRadius = targetNavmesh.radius;
                }
                else {
                    currentTargetRadius = currentTarget.GetComponent<Unit>().AttackRadius;
                }

                if (headLook) {
                    AttackTarget target = currentTarget.GetComponentInChildren<AttackTarget>();
                    if (target) {
                        headLook.SetTarget(target.transform);
                    }
                }
            }
        }

        #endregion Targeting

        // die sets dead, so from then on LateUpdate returns at its top and the coroutine starts
        // only once.
        if (lives < 1 && !dead) {
            StartCoroutine(die());
            return;
        }

        // Dust plays in any animator state except Attacking and stops once Attacking begins.
        if (dustEffect) {
            if (!animator.GetCurrentAnimatorStateInfo(0).IsName("Attacking") && !dustEffect.isPlaying) {
                dustEffect.Play();
            }
        }

        if (dustEffect && dustEffect.isPlaying) {
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("Attacking")) {
                dustEffect.Stop();
            }
        }

        // With no target the unit wanders inside the WalkArea and lets the agent rotate it.
        if (currentTarget == null) {
            agent.updateRotation = true;
            walkRandomly();
        }
        else {
            // Undoes the agent's rotation and the lower stopping distance set by walkRandomly.
            agent.updateRotation = false;
            if (agent.stoppingDistance != defaultStoppingDistance) {
                agent.stoppingDistance = defaultStoppingDistance;
            }

            var destination = currentTarget.position;

            agent.isStopped = false;
            agent.destination = destination;

            var toTarget = destination - transform.position;
            var distanceToTarget = Vector3.Distance(transform.position, destination);
            // The offset applies only within reach, so the unit faces the target while
            // approaching; at 180 it turns its back once close.
            if (AttackRotation != 0 && distanceToTarget < AttackDistance) {
                toTarget = Quaternion.Euler(0, AttackRotation, 0) * toTarget;
            }

            var targetRotation = Quaternion.LookRotation(toTarget);
            transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, Time.deltaTime * RotationLerp);
            var angle = Vector3.Angle(transform.forward, toTarget);
            // Facing means within 10 degrees.
            var rotatedTowardTarget = angle < 10f;

            if (m_AttackingState.PopFinishedEvent()) {
                // attack finished
            }

            // The next pass sets isStopped false before checking again, so the unit follows a
            // target that moves away.
            if (distanceToTarget <= AttackDistance) {
                agent.isStopped = true;
                //attack
            }

            // An attack needs both reach and facing, so a unit that is close but still turning
            // waits.
            if (rotatedTowardTarget && distanceToTarget <= AttackDistance) {
                m_Attacking = true;
                var shouldAttack = Time.time > m_NextAttackTime;

                // The next attack time is booked only when a new trigger is set; while the
                // animator is already Attacking, the check repeats each frame.
                if (shouldAttack || _firstAttack) {
                    bool attacking = animator.GetCurrentAnimatorStateInfo(0).IsName("Attacking");
                    if (!attacking) {
                        m_NextAttackTime = Time.time + m_AttackInterval;
                        animator.SetTrigger("Attack");
                    }

                    _firstAttack = false;
                }

                if (m_AttackingState.PopAttackEvent()) {
                    // actual hit happens here
                    PlayRandomClip(AttackSounds);

                    // The projectile is aimed at the current target; the damage branch below still
                    // runs for units without a tail.
                    if (IsRanged) {
                        var proj = Instantiate(Projectile, Mouth.transform.position, Quaternion.identity);
                        proj.GetComponent<ProjectileCollider>().Target = currentTarget;
                    }
                    
                    if (!HasTail) {
                        if (AttackType == DinoAttackType.Area) {
                            // Every attackTag unit within AreaAttackRadius takes a hit at its own
                            // position, once each even with several colliders.
                            var hits = Physics.OverlapSphereNonAlloc(
                                transform.position,
                                AreaAttackRadius,
                                areaColliders);
                            for (int i = 0; i < hits; i++) {
                                var enemy = areaColliders[i].GetComponentInParent<Unit>();
                                if (enemy && enemy.CompareTag(attackTag) && !m_HitByThisUnitInThisFrame.Contains(enemy)) {
                                    m_HitByThisUnitInThisFrame.Add(enemy);
                                    DealDamage(enemy, enemy.transform.position);
                                }
                            }
                        }
                        else {
                            // Other attack types hit only the current target, with the effect
                            // shown at Mouth.
                            var enemy = currentTarget.GetComponent<Unit>();
                            DealDamage(enemy, Mouth.position);
                        }
                    }
                }
            }
        }
        
        // Carries the animator's Attacking flag into OnTailHit until the next pass; clearing the
        // set lets each enemy be hit again.
        m_Attacking = animator.GetBool("Attacking");
        m_HitByThisUnitInThisFrame.Clear();
    }

    /// <summary>
    /// Falls back to the Unit on the Dino object referenced by CloneDinoWithDifferentSkin.
    /// </summary>
    public static Unit GetUnit(GameObject go) {
        var unit = go.GetComponent<Unit>();
        if (unit == null) {
            unit = go.GetComponent<CloneDinoWithDifferentSkin>().Dino.GetComponent<Unit>();    
        }

        return unit;
    }

    public void walkRandomly() {
        if (area != null) {
            // Caps stopping distance at 2 while wandering; LateUpdate restores the saved value
            // once a target appears.
            if (agent.stoppingDistance > 2f) {
                agent.stoppingDistance = 2f;
            }

            // Vector3.zero means no point yet or a missed raycast, so another draw follows next
            // frame; arriving within 3 units also picks a new point.
            if (randomTarget == Vector3.zero || Vector3.Distance(transform.position, randomTarget) < 3) {
                randomTarget = getRandomPosition(area);
            }

            if (randomTarget != Vector3.zero) {
                agent.isStopped = false;
                agent.destination = randomTarget;
            }
        }
    }

    public Transform findCurrentTarget() {
        // An empty result returns null, which leaves the unit wandering.
        var targets = GameObject.FindGameObjectsWithTag(attackTag);

        if (targets.Length == 0) {
            Debug.Log("Returning null because there are no enemies left");
            return null;
        }

        Transform target = null;

        // Targets are tried from nearest outward, taking the first with room under
        // maxAlliesPerEnemy; if all are full the cap rises by one and the search restarts, for up
        // to 300 rounds. Example: two enemies each taken by one ally at cap 1 both fail, the cap
        // becomes 2 and the nearest is chosen.
        if (spread) {
            var targetList = targets.ToList();

            for (int j = 0; j < 300; j++) {
                for (int i = 0; i < targets.Length; i++) {
                    var targetDist = float.PositiveInfinity;

                    foreach (var targetIt in targetList) {
                        if (Vector3.Distance(transform.position, targetIt.transform.position) < targetDist &&
                            targetIt != null) {
                            targetDist = Vector3.Distance(transform.position, targetIt.transform.position);
                            target = targetIt.transform;
                        }
                    }

                    if (target && canAttack(target)) {
                        return target;
                    }

                    targetList.Remove(target.gameObject);
                }

                maxAlliesPerEnemy++;
                targetList.Clear();

                targetList = targets.ToList();
            }

            Debug.LogError("Infinite loop");
        }
        else {
            // Picks the nearest living target, however many allies already chose it.
            var targetDist = Mathf.Infinity;

            foreach (var targetIt in targets) {
                if (Vector3.Distance(transform.position, targetIt.transform.position) < targetDist &&
                    !targetIt.GetComponent<Unit>().Dead) {
                    targetDist = Vector3.Distance(transform.position, targetIt.transform.position);
                    target = targetIt.transform;
                }
            }


            if (target && !target.GetComponent<Unit>().Dead) {
                return target;
            }
        }

        return null;
    }

    /// <summary>
    /// Counts same-tag units, archers excluded and this unit included if it already targets it,
    /// whose currentTarget is this target; allowed only while the count is below maxAlliesPerEnemy,
    /// and never for a dead target.
    /// </summary>
    public bool canAttack(Transform target) {
        if (target.GetComponent<Unit>().Dead) {
            return false;
        }

        var count = 0;

        var tagname = gameObject.tag;

        var objects = GameObject.FindGameObjectsWithTag(tagname);

        foreach (var go in objects) {
            if (go.GetComponent<Unit>().currentTarget == target && !go.GetComponent<Archer>()) {
                count++;
            }
        }

        if (count < maxAlliesPerEnemy) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Casts down from the box's top face for its full height. Example: center (0,0,0) and area
    /// (20,10,20) give x and z in -10 to 10 and a ray from y 5 to y -5; a miss returns
    /// Vector3.zero.
    /// </summary>
    public Vector3 getRandomPosition(WalkArea area) {
        var center = area.center;
        var size = area.area;

        var high_y = center.y + size.y / 2;

        var pos = new Vector3(center.x + UnityEngine.Random.Range(-size.x / 2, size.x / 2), high_y,
            center.z + UnityEngine.Random.Range(-size.z / 2, size.z / 2));

        RaycastHit hit;

        if (Physics.Raycast(pos, -Vector3.up, out hit, size.y)) {
            return hit.point;
        }

        return Vector3.zero;
    }

    public IEnumerator die() {
        // Set first so LateUpdate stops at once and other units drop this one as a target on their
        // next pass.
        dead = true;
        currentTarget = null;

        PlayRandomClip(DeathSounds);

        animator.SetTrigger("Die");

        // Keeps the body out of overlap checks, tail hits and raycasts while the death animation
        // plays.
        var colliders = GetComponentsInChildren<Collider>();
        foreach (var c in colliders) {
            c.enabled = false;
        }

        var head = GetComponent<HeadIKController>();
        if (head) {
            head.enabled = false;
        }

        GetComponent<NavMeshAgent>().enabled = false;

        // A unit with a ShopItemId is added to the death stats and removed once from
        // PurchaseManager; any other unit is reported as a killed enemy.
        if (!string.IsNullOrEmpty(ShopItemId)) {
            CharacterPlacement.AddDeathToStats(ShopItemId, Icon);
            PurchaseManager.RemoveOne(ShopItemId);
        }
        else {
            CharacterPlacement.Instance.OnEnemyKilled();
        }

        // The object stays three seconds so the death animation and sound can play.
        yield return new WaitForSeconds(3);

        Destroy(gameObject);
    }
}
