/*
 * Steers an AI agent on the ground plane by setting a velocity-like vector dir, which FixedUpdate
 * applies as acceleration and Update uses to turn the model. StartMovement scales radius, speed
 * and steering angles by the level difficulty and starts a coroutine that, every checkDelay
 * seconds, looks for nearby agents: it flees those with more health, chases those with less and
 * wanders otherwise. With no agent in range it hunts the best visible egg. StartMovement must run
 * after Start, since it uses the parent controller fetched there, and StopMovement halts the
 * coroutine and zeroes dir.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyMovementScript : MonoBehaviour
{
    public float movementSpeed = 7.0f;
    public float rotationSpeed = 5f;
    public LayerMask layerMask;
    public float checkRadius;
    private float sqrCheckRadius;
    public float checkDelay;
    /// <summary>
    /// Steering spreads in degrees: Chase and Flee turn dir by a random angle between each pair,
    /// narrowed in StartMovement as difficulty rises.
    /// </summary>
    private float chaseMinAngle = 45f;
    private float chaseMaxAngle = -45f;
    private float fleeMinAngle = 25f;
    private float fleeMaxAngle = -25f;

    private Transform playerModel;
    private ParentController parent;
    private List<ParentController> otherParentsCloseBy;
    private Egg egg;
    private Rigidbody enemyRigidbody;
    [SerializeField]
    private Vector3 dir;
    [SerializeField]
    private Vector3 newPos;

    /// <summary>
    /// Flipped by every Wander call, so only every other call can change course.
    /// </summary>
    private bool allowWander;
    private Coroutine checkNearByAgentRoutine;

    private ParentController parentController;
    void Awake()
    {
        enemyRigidbody = GetComponent<Rigidbody>();
        parentController = GetComponent<ParentController>();
        dir = Vector3.zero;
        // Fixed-size buffers for the non-allocating overlap queries: up to 10 agent hits and 5 egg
        // hits are read per check, and extra hits are dropped.
        otherEnemyCols = new Collider[10];
        eggCols = new Collider[5];
        myTransform = transform;
        // The squared radius lets the coroutine compare squared distances without a square root;
        // StartMovement recomputes it after enlarging checkRadius.
        sqrCheckRadius = checkRadius * checkRadius;
    }

    void Start()
    {
        parent = GetComponent<ParentController>();
        // Keeps the parent's layers but removes this agent's own layer, Obstacles and Egg, so the
        // agent overlap query returns other agents only.
        layerMask = parent.layerMask & ~(1 << gameObject.layer) & ~(1 << LayerMask.NameToLayer("Obstacles")) & ~(1 << LayerMask.NameToLayer("Egg"));
        playerModel = GetComponent<ParentController>().rotationTransform;
    }

    internal void StartMovement()
    {
        // difficulty is a float, so Random.Range takes its float overload and each line adds
        // between 0 and 5 * difficulty.
        checkRadius += 5 * Random.Range(0, LevelManager.Instance.difficulty);
        // Example: checkRadius 10 and difficulty 0.4 adds 0 to 2, giving a radius up to 12 and a
        // squared radius up to 144.
        sqrCheckRadius = checkRadius * checkRadius;
        movementSpeed += 5 * Random.Range(0, LevelManager.Instance.difficulty);
        parent.childMovementSpeed = movementSpeed;
        // Multiplying by 1 - difficulty narrows the random spread: difficulty 0.5 turns the ±45°
        // chase range into ±22.5°, and difficulty 1 removes it.
        chaseMaxAngle *= (1 - LevelManager.Instance.difficulty);
        chaseMinAngle *= (1 - LevelManager.Instance.difficulty);
        fleeMinAngle *= (1 - LevelManager.Instance.difficulty);
        fleeMaxAngle *= (1 - LevelManager.Instance.difficulty);
        otherParentsCloseBy = new List<ParentController>();
        // Starts moving along +x at full speed until the first check picks a course.
        dir = Vector3.right * movementSpeed;
        checkNearByAgentRoutine = StartCoroutine(CheckNearByAgent());
        egg = null;
        allowWander = true;
        parent.StartMovement();
    }

    internal void StopMovement()
    {
        if (checkNearByAgentRoutine != null)
        {
            StopCoroutine(checkNearByAgentRoutine);
        }
        // Zeroing dir stops both the pushing force in FixedUpdate and the turning in Update.
        dir = Vector3.zero;
        parent.StopMovement();
    }

    void Update()
    {
        // LookRotation needs a non-zero vector, so turning is skipped while stopped.
        if (dir != Vector3.zero)
        {
            Quaternion targetRotation = Quaternion.LookRotation(dir);
            playerModel.rotation = Quaternion.Slerp(playerModel.rotation, targetRotation, rotationSpeed * Time.deltaTime);
        }
    }

    private void FixedUpdate()
    {
        // Acceleration mode ignores mass, so dir is added as a velocity change rate every physics
        // step.
        enemyRigidbody.AddForce(dir, ForceMode.Acceleration);
    }

    Collider[] otherEnemyCols;
    Collider[] eggCols;
    private Transform myTransform;

    private IEnumerator CheckNearByAgent()
    {
        WaitForSeconds delay = new WaitForSeconds(checkDelay);
        while (true)
        {
            // Waits first, so the first check happens checkDelay seconds after StartMovement.
            yield return delay;
            int colGot = 0;
            // The first entry of LevelManager.parents is tested by distance before any physics
            // query; when it is inside the radius, the player's sphere collider is used as the
            // only hit and the overlap is skipped.
            if (Vector3.SqrMagnitude(myTransform.position - LevelManager.Instance.parents[0].myTransform.position) < sqrCheckRadius)
            {
                colGot = 1;
                otherEnemyCols[0] = PlayerMovement.Instance.sphereCol;
            }
            if (colGot == 0)
            {
                colGot = Physics.OverlapSphereNonAlloc(myTransform.position, checkRadius, otherEnemyCols, layerMask);
            }
            if (colGot > 0)
            {
                ParentController nearbyParent = null;
                // Takes the first hit whose rigidbody carries a ParentController, or a
                // ChildController whose parent is set, so one nearby agent decides the response.
                for (int i = 0; i < colGot; i++)
                {
                    if (otherEnemyCols[i].attachedRigidbody != null)
                    {
                        nearbyParent = otherEnemyCols[i].attachedRigidbody.GetComponent<ParentController>();
                        if (nearbyParent != null)
                        {
                            break;
                        }

                        nearbyParent = otherEnemyCols[i].attachedRigidbody.GetComponent<ChildController>().parent;
                        if (nearbyParent != null)
                        {
                            break;
                        }
                    }
                }

                // More health than this agent means flee, less means chase, and equal health or no
                // agent found means wander.
                if (nearbyParent == null)
                {
                    Wander();
                }
                else if (parent.curHealth < nearbyParent.curHealth)
                {
                    Flee(nearbyParent.myTransform.position);
                }
                else if (parent.curHealth > nearbyParent.curHealth)
                {
                    Chase(nearbyParent.myTransform.position, false);
                }
                else
                {
                    Wander();
                }

            }
            else
            {
                // The current egg target is kept only while it is still active and within the
                // check radius; otherwise it is dropped before the new search.
                if (egg != null && egg.gameObject.activeInHierarchy && Vector3.SqrMagnitude(myTransform.position - egg.myTransform.position) < sqrCheckRadius)
                {

                }
                else
                {
                    egg = null;
                }


                // Egg colliders are reported as triggers here, so QueryTriggerInteraction.Collide
                // is needed for the overlap to include them.
                colGot = Physics.OverlapSphereNonAlloc(myTransform.position, checkRadius, eggCols, LayerMask.GetMask("Egg"), QueryTriggerInteraction.Collide);
                if (colGot > 0)
                {
                    for (int i = 0; i < colGot; i++)
                    {
                        Egg curEgg = eggCols[i].attachedRigidbody.GetComponent<Egg>();
                        if (curEgg != null)
                        {
                            Vector3 raycastDirTemp = myTransform.position - curEgg.myTransform.position;
                            // Skips eggs with an obstacle on the straight line between the egg and
                            // this agent.
                            if (Physics.Raycast(curEgg.myTransform.position, raycastDirTemp, raycastDirTemp.magnitude, 1 << LayerMask.NameToLayer("Obstacles")))
                            {
                                continue;
                            }
                            // Any egg replaces a missing or inactive target, a golden egg beats a
                            // normal one, and between two of the same kind the nearer wins.
                            // Example: a normal egg 2 units away is replaced by a golden egg 6
                            // units away, but not the other way round.
                            if (egg == null || !egg.gameObject.activeInHierarchy)
                            {
                                egg = curEgg;
                            }
                            else if (!egg.isGoldenEgg && !curEgg.isGoldenEgg || egg.isGoldenEgg && curEgg.isGoldenEgg)
                            {
                                if (Vector3.SqrMagnitude(myTransform.position - curEgg.myTransform.position) < Vector3.SqrMagnitude(myTransform.position - egg.myTransform.position))
                                {
                                    egg = curEgg;
                                }
                            }
                            else if (curEgg.isGoldenEgg)
                            {
                                egg = curEgg;
                            }
                        }
                    }

                    // If every egg in range was blocked and no target remained, dir is left as it
                    // was rather than switching to wander.
                    if (egg != null)
                    {
                        if (egg.gameObject.activeInHierarchy)
                        {
                            Chase(egg.myTransform.position, true);
                        }
                    }

                }
                else
                {
                    Wander();
                }
            }
        }
    }

    private void Flee(Vector3 fleeFromPos)
    {
        Vector3 incomingDir = myTransform.position - fleeFromPos;
        // Points directly away from the threat at movementSpeed, flattened to the ground, then
        // turned by a random angle up to ±25° scaled by difficulty.
        dir = LevelManager.CustomNormalize(incomingDir) * movementSpeed;
        dir.y = 0;
        dir = Quaternion.Euler(0, Random.Range(fleeMinAngle, fleeMaxAngle), 0) * dir;

        int multiplier = 1;
        int amt = 10;
        // Turns the direction in growing steps of 10° until no obstacle is within 2 units, trying
        // one side and then the other, and gives up once both sides are tried half a turn round.
        while (multiplier * amt <= 360 && Physics.Raycast(myTransform.position, dir, 2f, 1 << LayerMask.NameToLayer("Obstacles")))
        {
            dir = Quaternion.Euler(0f, -(multiplier++ * amt), 0) * dir;
            if (Physics.Raycast(myTransform.position, dir, 2f, 1 << LayerMask.NameToLayer("Obstacles")))
            {
                dir = Quaternion.Euler(0f, (multiplier++ * amt), 0) * dir;
            }
        }

        Debug.DrawRay(myTransform.position, dir * 2, Color.yellow, 1.0f);
    }

    private void Chase(Vector3 chasePos, bool chaseEgg)
    {
        // Points at the target at movementSpeed, flattened to the ground.
        Vector3 incomingDir = chasePos - myTransform.position;
        dir = LevelManager.CustomNormalize(incomingDir) * movementSpeed;
        dir.y = 0;

        // Eggs are approached straight on; only agent chases get the random angle and obstacle
        // steering.
        if (!chaseEgg)
        {
            dir = Quaternion.Euler(0, Random.Range(chaseMinAngle, chaseMaxAngle), 0) * dir;
            Debug.DrawLine(dir, myTransform.position, Color.magenta, 1.0f);
            int multiplier = 1;
            int amt = 10;

            // Trace: the first pass turns -10°; if still blocked it turns +20°, a net +10°. The
            // next pass turns -30° to a net -20°, then +40° to a net +20°, so the search widens on
            // alternate sides until the multiplier passes 36.
            while (multiplier * amt <= 360 && Physics.Raycast(myTransform.position, dir, 2f, 1 << LayerMask.NameToLayer("Obstacles")))
            {
                dir = Quaternion.Euler(0f, -(multiplier++ * amt), 0) * dir;
                if (Physics.Raycast(myTransform.position, dir, 2f, 1 << LayerMask.NameToLayer("Obstacles")))
                {
                    dir = Quaternion.Euler(0f, (multiplier++ * amt), 0) * dir;
                }
            }
        }

        Debug.DrawLine(dir, myTransform.position, Color.red, 1.0f);
    }

    private void Wander()
    {
        // Acts only on every other call, since the flag flips each time; with checkDelay 0.5 a
        // steady wander changes course at most once a second.
        if (allowWander)
        {
            // Keeps the current heading unless an obstacle is within 5 units ahead.
            if (Physics.Raycast(myTransform.position, dir, 5f, 1 << LayerMask.NameToLayer("Obstacles")))
            {
                // insideUnitCircle gives x and y; moving y into z lays the random direction on the
                // ground plane.
                Vector3 randomDir = Random.insideUnitCircle;
                randomDir.z = randomDir.y;
                randomDir.y = 0;
                dir = LevelManager.CustomNormalize(randomDir) * movementSpeed;
                dir.y = 0;

                // If the random heading is also blocked, tries a quarter turn one way, then the
                // opposite quarter turn from the random heading, and keeps that even if it is
                // blocked too.
                if (Physics.Raycast(myTransform.position, dir, 5f, 1 << LayerMask.NameToLayer("Obstacles")))
                {
                    dir = Quaternion.Euler(0f, -90f, 0) * dir;
                    if (Physics.Raycast(myTransform.position, dir, 5f, 1 << LayerMask.NameToLayer("Obstacles")))
                    {
                        dir = Quaternion.Euler(0f, 180, 0) * dir;
                    }
                }

            }

            Debug.DrawRay(myTransform.position, dir, Color.white, 1.0f);
            allowWander = false;
        }
        else
        {
            allowWander = true;
        }
    }
}
