/*
 * Drives one flock leader, the player or another leader, and the pooled followers that trail it.
 * Its health is one for the leader plus one per follower. Eggs, kills and captured followers add
 * to it, while stragglers and followers taken by others take from it, and each change refreshes
 * the indicator text and the ranking. Update steers followers toward their follow points on
 * staggered timers, and FixedUpdate applies that steering as velocity changes. A leader with no
 * followers that overlaps a stronger leader is deactivated, and its killer gains ten followers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using FSG.MeshAnimator;

public class ParentController : MonoBehaviour, System.IComparable<ParentController> {

    /// <summary>
    /// Cleared while a shield runs; RemoveChild ignores hits while it is false, and a second shield
    /// pickup is refused.
    /// </summary>
    internal bool canLoseChild = true;

    public PoolerScript babySkinPooler;
    public GameObject parentSkinGo;

    public int startingNumOfChildren;

    public Transform spawnPoint;
    public Transform rotationTransform;

    public Transform[] followPoints;

    public bool isPlayer;

    /// <summary>
    /// One for the leader itself plus one per follower; a killed leader is left at 0.
    /// </summary>
    public int curHealth;

    internal PlayerIndicatorInfo indicatorInfo;

    public LayerMask layerMask;

    public float childMovementSpeed;
    /// <summary>
    /// Base squared distance beyond which a nearly still follower is dropped; Update adds a quarter
    /// of the follower count to it.
    /// </summary>
    public float loseChildSqrMangnitude;

    public Transform onScreenIndicatorPos;

    public GameObject conch;

    [SerializeField]
    private float movementSpeedMultiplier;

    /// <summary>
    /// Gates follower steering in Update and FixedUpdate; PlayerMovement sets it on the first
    /// joystick input.
    /// </summary>
    internal bool canMoveChildren;

    internal PlayerNameAndIcon nameAndIcon;

    /// <summary>
    /// survivalTime stays -1 while the leader lives and gets the seconds played when it dies;
    /// CompareTo uses it to break ties.
    /// </summary>
    internal int parentIndex, rank, survivalTime;
    internal RankingInfo rankingInfo;

    internal Skin skin;

    internal bool isOnTurbo;

    internal List<ChildController> childrenList;

    internal Transform myTransform;

    private MeshAnimator meshAnimator;

    private float checkPlayerCollisionTimer;
    /// <summary>
    /// Collision checks run at most every collisionTimerDelay seconds and fill the reused cols
    /// buffer.
    /// </summary>
    private float collisionTimerDelay = 0.3f;
    private Collider[] cols;

    private void Awake() {
        childrenList = new List<ChildController>();
        survivalTime = -1;
        movementSpeedMultiplier = 1f;
        myTransform = transform;
        // Holds four hits, so OverlapSphereNonAlloc reports at most four colliders per check.
        cols = new Collider[4];
    }

    /// <summary>
    /// skin must already be set, since its icon is copied into the shared name record here.
    /// </summary>
    internal void InitValues(PlayerNameAndIcon nameAndIcon) {
        this.nameAndIcon = nameAndIcon;
        indicatorInfo.onScreenPlayerNameText.text = nameAndIcon.name;
        nameAndIcon.icon = skin.parentIcon;
    }

    /// <summary>
    /// Waits 0.2 s, then counts the leader alone before spawning. For a non-player leader,
    /// startingNumOfChildren gets 20 times a random value between -0.6 and 0.6 × difficulty,
    /// truncated toward zero: a draw of 0.37 adds 7. Negative totals clamp to 0. The spawn call
    /// here uses the capped count without that offset, and SetSkin respawns with the offset value.
    /// </summary>
    IEnumerator Start() {
        yield return new WaitForSeconds(0.2f);
        curHealth = 1;

        if (!isPlayer) {
            int randomAmount = (int) (20 * Random.Range(-0.6f, 0.6f * LevelManager.Instance.difficulty));
            startingNumOfChildren = Mathf.Min(LevelManager.Instance.startingBabies, BackendVariables.Instance.maxStartingFollowerBuyCount) + randomAmount;

            if (startingNumOfChildren < 0) {
                startingNumOfChildren = 0;
            }
        }
        SpawnChildren(Mathf.Min(LevelManager.Instance.startingBabies, BackendVariables.Instance.maxStartingFollowerBuyCount));
    }

    /// <summary>
    /// Swaps the visible model under rotationTransform and the follower pool. Existing followers
    /// came from the old pool, so they are deactivated and respawned from the new one with
    /// startingNumOfChildren, plus 10 when the level starts with speed. Indicator colours and the
    /// ranking row then take the skin's colours, and StopMovement puts the new model in Idle.
    /// </summary>
    internal void SetSkin(Skin skin) {
        this.skin = skin;
        skin.parentIndex = parentIndex;
        SkinsManager.Instance.usedSkins.Add(skin);
        Destroy(parentSkinGo);
        parentSkinGo = Instantiate(skin.parentSkin, rotationTransform);
        parentSkinGo.SetActive(true);
        babySkinPooler = skin.babyPooler;
        if (curHealth > 1) {
            while (childrenList.Count > 0) {
                childrenList[0].gameObject.SetActive(false);
                childrenList.RemoveAt(0);
            }
            curHealth = 1;
            SpawnChildren(startingNumOfChildren + (LevelManager.Instance.startWithSpeed ? 10 : 0));
        }
        indicatorInfo.onScreenHealthBG.color =
        indicatorInfo.offScreenMarker.color = indicatorInfo.offScreenHealthBG.color = 
        indicatorInfo.onScreenMarker.color = 
        indicatorInfo.onScreenPlayerNameText.color = skin.color;
        indicatorInfo.onScreenPlayerHealthText.color = 
        indicatorInfo.offScreenPlayerHealthText.color = skin.textColor;
        if (rankingInfo != null) {
            rankingInfo.UpdateColor(skin.color, skin.parentIcon);
        }
        StopMovement();
    }

    internal void SpawnChildren(int num) {
        StartCoroutine(SpawnChildrenRoutine(num));
    }

    /// <summary>
    /// Yields after spawns at i = 0, 50, 100…: a request for 120 spreads over four frames as 1, 50,
    /// 50 and 19 followers.
    /// </summary>
    IEnumerator SpawnChildrenRoutine(int num) {
        for (int i = 0; i < num; i++) {
            SpawnChild();
            if (i % 50 == 0) {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Takes a follower from the current skin's pool, flattens it to y = 0, binds it to this leader
    /// and counts it into health. It then refreshes both health texts, the camera's count for the
    /// player and the ranking, and turns the follower to the leader's heading.
    /// </summary>
    internal void SpawnChild(Vector3 spawnPos) {
        GameObject child = babySkinPooler.GetActivePooledObject();
        spawnPos.y = 0;
        child.transform.position = spawnPos;
        ChildController childController = child.GetComponent<ChildController>();
        childController.SetParentSpawner(this);
        childrenList.Add(childController);
        curHealth += 1;
        indicatorInfo.offScreenPlayerHealthText.text = indicatorInfo.onScreenPlayerHealthText.text = curHealth.ToString();
        childController.rigidBody.MoveRotation(rotationTransform.rotation);
        if (isPlayer) {
            CameraFollow.Instance.SetHealth(curHealth);
        }
        LevelManager.Instance.SetRanking();
    }
    /// <summary>
    /// Random offset lies inside a sphere of radius 1/3 around spawnPoint; the height is flattened
    /// by the overload.
    /// </summary>
    internal void SpawnChild() {
        SpawnChild(spawnPoint.position + Random.insideUnitSphere / 3);
    }

    /// <summary>
    /// Drops a straggler and leaves a normal egg where it stood. It is ignored outside a running
    /// game or for a follower already dead; isDead and the disabled collider prevent a second
    /// removal. At health 1 or less the follower is only removed, with no egg and no health change.
    /// </summary>
    internal void ConvertChildToNeutral(ChildController child) {
        if (!LevelManager.Instance.gameRunning) {
            return;
        }
        if (child.isDead) {
            return;
        }
        child.col.enabled = false;
        child.isDead = true;
        if (curHealth <= 1) {
            childrenList.Remove(child);
            child.gameObject.SetActive(false);
            child = null;
            return;
        }
        curHealth -= 1;
        indicatorInfo.offScreenPlayerHealthText.text = indicatorInfo.onScreenPlayerHealthText.text = curHealth.ToString();
        if (isPlayer) {
            CameraFollow.Instance.SetHealth(curHealth);
        }
        LevelManager.Instance.SetRanking();
        childrenList.Remove(child);
        EggSpawner.Instance.SpawnNormalEgg(child.transform.position);
        child.gameObject.SetActive(false);
        child = null;
    }



    /// <summary>
    /// Hands a follower to otherParent: this leader loses one health, and otherParent spawns a new
    /// follower from its own pool at the same spot, which also refreshes the ranking. It is refused
    /// outside a running game, during a shield or for a dead follower. Effects play only for
    /// whichever side is the player.
    /// </summary>
    internal void RemoveChild(ChildController child,ParentController otherParent) {
        if (!LevelManager.Instance.gameRunning) {
            return;
        }
        if (!canLoseChild) {
            return;
        }
        if (child.isDead) {
            return;
        }
        child.col.enabled = false;
        child.isDead = true;
        if (curHealth <= 1) {
            childrenList.Remove(child);
            child.gameObject.SetActive(false);
            child = null;
            return;
        }
        curHealth -= 1;
        if (otherParent.isPlayer) {
            LevelManager.Instance.BabyCollectedEffect(child.myTransform.position, AudioManager.Instance.babyCollected);
        }
        if (isPlayer) {
            LevelManager.Instance.BabyLostEffect();
            CameraFollow.Instance.SetHealth(curHealth);
        }
        otherParent.SpawnChild(child.myTransform.position);
        indicatorInfo.offScreenPlayerHealthText.text = indicatorInfo.onScreenPlayerHealthText.text = curHealth.ToString();
        childrenList.Remove(child);
        child.gameObject.SetActive(false);
        child = null;
    }
    IEnumerator StartTimeBetweenChildLossTimer() {
        canLoseChild = false;
        yield return null;
        canLoseChild = true;
    }


    /// <summary>
    /// Looks the animator up each time, since SetSkin replaces the model it sits on.
    /// </summary>
    internal void StartMovement() {
        meshAnimator = GetComponentInChildren<MeshAnimator>(true);
        meshAnimator.Play("Running");
        for (int i = 0; i < childrenList.Count; i++) {
            childrenList[i].meshAnimator.Play("Running");
        }
    }

    internal void StopMovement() {
        StartCoroutine(StopMovementRoutine());
    }

    /// <summary>
    /// After 0.2 s, switches the leader and every current follower to Idle, using whichever model
    /// is in place by then.
    /// </summary>
    IEnumerator StopMovementRoutine() {
        yield return new WaitForSeconds(0.2f);
        meshAnimator = GetComponentInChildren<MeshAnimator>(true);
        meshAnimator.Play("Idle");
        for (int i = 0; i < childrenList.Count; i++) {
            childrenList[i].meshAnimator.Play("Idle");
        }
    }

    /// <summary>
    /// Only the player picks up powers. A shield is refused while one runs and a turbo while on
    /// turbo; the power is then left in place and stays collectable.
    /// </summary>
    private void OnTriggerEnter(Collider other) {
        if (other.gameObject.layer == LayerMask.NameToLayer("Power")) {
            if (!isPlayer) {
                return;
            }
            var power = other.gameObject.GetComponent<Power>();
            if (power.isCollected) {
                return;
            }
            if (power.isShield) {
                if (!canLoseChild) {
                    return;
                }
                UseShieldPower(PowerSpawner.Instance.shieldPowerDuration);
            }
            else {
                if (isOnTurbo) {
                    return;
                }
                UseSpeedPower(PowerSpawner.Instance.nitrogenPowerDuration);
            }
            power.isCollected = true;
            other.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// The duration is always read from PowerSpawner, replacing the argument. Clearing canLoseChild
    /// blocks RemoveChild until the countdown's completion restores it and hides the shield effect.
    /// </summary>
    internal void UseShieldPower(int powerDuration) {
        if (!canLoseChild) {
            return;
        }
        AudioManager.Instance.PlaySound(AudioManager.Instance.shieldCollected, 1, false); 
        var powerUiGo = UiManager.Instance.shieldPowerGo;
        var powerDurationImage = UiManager.Instance.shieldDurationImage;
        powerDuration = PowerSpawner.Instance.shieldPowerDuration;
        canLoseChild = false;
        PowerSpawner.Instance.shieldEffect.SetActive(true);
        System.Action onShieldPowerCompletion = () => {
            canLoseChild = true;
            PowerSpawner.Instance.shieldEffect.SetActive(false);
        };
        ShowPowerUI(powerUiGo, powerDurationImage, powerDuration, onShieldPowerCompletion);
    }

    /// <summary>
    /// Multiplies player speed, the current joystick vector and follower steering speed by
    /// playerSpeedMultiplier, and the completion divides by the same value. With a multiplier of 2,
    /// a speed of 5 becomes 10 and returns to 5, so the multiplier must not change mid-turbo.
    /// Animation speeds are set to the multiplier and reset to 1.
    /// </summary>
    internal void UseSpeedPower(int powerDuration) {
        if (isOnTurbo) {
            return;
        }
        foreach (var child in childrenList) {
            child.meshAnimator.speed = PowerSpawner.Instance.playerSpeedMultiplier;
        }
        this.meshAnimator.speed = PowerSpawner.Instance.playerSpeedMultiplier;
        AudioManager.Instance.PlaySound(AudioManager.Instance.turboCollected, 1, false);
        var powerUiGo = UiManager.Instance.nitrogenPowerGo;
        var powerDurationImage = UiManager.Instance.nitrogenDurationImage;
        PlayerMovement.Instance.movementSpeed *= PowerSpawner.Instance.playerSpeedMultiplier;
        PlayerMovement.Instance.joystickDir *= PowerSpawner.Instance.playerSpeedMultiplier;
        childMovementSpeed *= PowerSpawner.Instance.playerSpeedMultiplier;
        isOnTurbo = true;
        System.Action onTurboPowerCompletion = () => {
            isOnTurbo = false;
            PlayerMovement.Instance.movementSpeed /= PowerSpawner.Instance.playerSpeedMultiplier;
            PlayerMovement.Instance.joystickDir /= PowerSpawner.Instance.playerSpeedMultiplier;
            foreach (var child in childrenList) {
                child.meshAnimator.speed = 1f;
            }
            this.meshAnimator.speed = 1f;
            childMovementSpeed /= PowerSpawner.Instance.playerSpeedMultiplier;
        };
        ShowPowerUI(powerUiGo, powerDurationImage, powerDuration, onTurboPowerCompletion);
    }
    /// <summary>
    /// Shows the power icon and tweens its fill from 1 to 0 over powerDuration seconds. When the
    /// tween ends, the power's completion runs and the icon hides. The tween is tied to this
    /// gameObject.
    /// </summary>
    internal void ShowPowerUI(GameObject powerUiGo, Image powerDurationImage, int powerDuration,System.Action onPowerCompletion) {
        powerUiGo.SetActive(true);
        powerDurationImage.fillAmount = 1;
        LeanTween.value(gameObject, 1, 0, powerDuration).setOnUpdate(val => {
            powerDurationImage.fillAmount = val;
        }).setOnComplete(() => {
            onPowerCompletion.Invoke();
            powerUiGo.SetActive(false);
        });
    }

    /// <summary>
    /// isCollected makes each egg count once even if several leaders reach it. A golden egg adds
    /// ten followers at spawnPoint over coroutine frames; a normal egg adds one at the egg.
    /// </summary>
    internal void CollideWithEgg(Egg egg) {
        if (egg.isCollected) {
            return;
        }
        egg.isCollected = true;
        if (egg.isGoldenEgg) {
            SpawnChildren(10);
            if (isPlayer) {
                LevelManager.Instance.ShowPlusTenEffect(egg.myTransform.position);
                AudioManager.Instance.PlaySound(AudioManager.Instance.goldenEggCollected, 1, false);
                HapticFeedback.Vibrate(UIFeedbackType.ImpactLight);
            }
        }
        else {
            SpawnChild(egg.myTransform.position);
            if (isPlayer) {
                LevelManager.Instance.ShowPlusOneEffect(egg.myTransform.position);
                AudioManager.Instance.PlaySound(AudioManager.Instance.eggCollected, 1, false);
                HapticFeedback.Vibrate(UIFeedbackType.ImpactLight);
            }
        }
        egg.gameObject.SetActive(false);
    }

    /// <summary>
    /// Countdowns that stagger Update's follower work: steering every 0.5 s, rotation every 0.1 s,
    /// distance culling every checkDistanceTimerDelay seconds.
    /// </summary>
    private float movementTimer, rotationTimer;

    private int childIndex;

    private float checkDistanceTimerDelay = 4f;
    private float checkDistanceTimer;

    private Vector3 offset;
    private Vector3 moveTo;

    private void Update() {
        float deltaTime = Time.deltaTime;
        if (canMoveChildren) {
            if (movementTimer <= 0) {
                for (childIndex = 0; childIndex < childrenList.Count; childIndex++) {
                    var child = childrenList[childIndex];
                    // Direction to the follow point, normalized and scaled by childMovementSpeed,
                    // is cached in moveToDir until the next refresh.
                    child.moveToDir = LevelManager.CustomNormalize(child.followPoint.position - child.myTransform.position) * childMovementSpeed;
                }
                movementTimer = 0.5f;
            } else {
                movementTimer -= deltaTime;
            }
            if (rotationTimer <= 0) {
                for (childIndex = 0; childIndex < childrenList.Count; childIndex++) {
                    childrenList[childIndex].myTransform.localRotation = rotationTransform.localRotation;
                }
                rotationTimer = 0.1f;
            } else {
                rotationTimer -= deltaTime;
            }
            if (checkDistanceTimer <= 0) {
                checkDistanceTimer = checkDistanceTimerDelay;
                // Walks backward because ConvertChildToNeutral removes entries. Count / 4 is
                // integer division, so 40 followers add 10. Only followers past the threshold with
                // speed below 1 are dropped.
                for (childIndex = childrenList.Count - 1; childIndex >= 0; childIndex--) {
                    var child = childrenList[childIndex];
                    if (loseChildSqrMangnitude + childrenList.Count / 4 < (transform.position - child.transform.position).sqrMagnitude) {
                        if (child.rigidBody.velocity.sqrMagnitude < 1) {
                            ConvertChildToNeutral(child);
                        }
                    }
                }
            } else {
                checkDistanceTimer -= deltaTime;
            }
        }

        // Collision checks run for the leader and each follower while the game runs, whether or
        // not followers are moving.
        if (LevelManager.Instance.gameRunning) {
            CheckPlayerCollision(deltaTime);
            for (childIndex = 0; childIndex < childrenList.Count; childIndex++) {
                childrenList[childIndex].CheckPlayerCollision(deltaTime);
            }
        }

    }

    /// <summary>
    /// Applies each cached moveToDir as an instant velocity change on every physics step.
    /// </summary>
    void FixedUpdate() {
        if (canMoveChildren) {
            for (childIndex = 0; childIndex < childrenList.Count; childIndex++) {
                var child = childrenList[childIndex];
                child.rigidBody.AddForce(child.moveToDir, ForceMode.VelocityChange);
            }
        }
    }

    /// <summary>
    /// Finds colliders on layerMask within 0.71 of the leader, and a follower hit stands for its
    /// leader. The leader's own body and followers resolve to this leader and fail the strict
    /// greater-than test. Only a leader at health 1 dies, and only to a leader with more health. It
    /// reports 0 to the ranking, passes the camera to the killer if it was being watched, bursts
    /// particles in its skin colour, gives the killer ten followers and deactivates itself.
    /// </summary>
    private void CheckPlayerCollision(float deltaTime) {
        if (checkPlayerCollisionTimer <= 0) {
            checkPlayerCollisionTimer = collisionTimerDelay;
            int hitCount = Physics.OverlapSphereNonAlloc(myTransform.position, 0.71f, cols, layerMask);
            if (hitCount > 0) {
                for (int i = 0; i < hitCount; i++) {
                    ParentController otherParentController = cols[i].gameObject.GetComponent<ParentController>();
                    ChildController childController = cols[i].gameObject.GetComponent<ChildController>();
                    if (childController != null) {
                        otherParentController = childController.parent;
                    }
                    if (otherParentController != null) {
                        if (otherParentController.curHealth > curHealth) {
                            if (curHealth == 1) {
                                curHealth = 0;
                                LevelManager.Instance.SetRanking();
                                if (CameraFollow.Instance.target == myTransform) {
                                    CameraFollow.Instance.target = otherParentController.myTransform;
                                }
                                var parentPS = LevelManager.Instance.parentDeathPSPooler.GetPooledObject();
                                if (parentPS != null) {
                                    foreach (var ps in parentPS.GetComponentsInChildren<ParticleSystem>(true)) {
                                        var main = ps.main;
                                        main.startColor = skin.color;
                                    }
                                    parentPS.transform.position = myTransform.position;
                                    parentPS.SetActive(true);
                                }
                                // Seconds survived: with playTime 120 and 45 remaining this stores
                                // 75.
                                survivalTime = LevelManager.Instance.playTime - LevelManager.Instance.playTimeRemaining;
                                indicatorInfo.gameObject.SetActive(false);
                                otherParentController.SpawnChildren(10);
                                if (isPlayer) {
                                    UiManager.Instance.PlayerDied(otherParentController);
                                    AudioManager.Instance.PlaySound(AudioManager.Instance.youDied, 1, false);
                                    HapticFeedback.Vibrate(UIFeedbackType.ImpactHeavy);
                                }
                                if (otherParentController.isPlayer) {
                                    UiManager.Instance.ShowPlayerKilledPopup(nameAndIcon.name);
                                    LevelManager.Instance.RewardShellsOnKill(myTransform.position);
                                    AudioManager.Instance.PlaySound(AudioManager.Instance.killEnenmy, 1, false);
                                    HapticFeedback.Vibrate(UIFeedbackType.ImpactLight);
                                }
                                gameObject.SetActive(false);
                                return;
                            }
                        }
                    }
                }
            }
        } else {
            checkPlayerCollisionTimer -= deltaTime;
        }
    }

    /// <summary>
    /// Ascending by health, then survivalTime; killed leaders all sit at 0, so among them the one
    /// that lasted longer sorts later.
    /// </summary>
    public int CompareTo(ParentController other) {
        if (curHealth.CompareTo(other.curHealth) != 0) {
            return curHealth.CompareTo(other.curHealth);
        }
        return survivalTime.CompareTo(other.survivalTime);
    }

    /// <summary>
    /// Cancels any power countdown tween that ShowPowerUI started on this object.
    /// </summary>
    private void OnDisable() {
        LeanTween.cancel(gameObject);
    }

    /// <summary>
    /// Draws four red rays of parentCollisionDistance in the scene view around the leader.
    /// </summary>
    private void OnDrawGizmos() {
        Gizmos.color = Color.red;
        Gizmos.DrawRay(transform.position, transform.forward * LevelManager.Instance.parentCollisionDistance);
        Gizmos.DrawRay(transform.position, transform.right * LevelManager.Instance.parentCollisionDistance);
        Gizmos.DrawRay(transform.position, -transform.right * LevelManager.Instance.parentCollisionDistance);
        Gizmos.DrawRay(transform.position, -transform.forward * LevelManager.Instance.parentCollisionDistance);
    }

}
