/*
 * Chooses a wandering direction for a collectible egg, turning away from obstacles, and passes the
 * egg to whichever player or enemy group touches it. Wander and CheckPlayerCollision both take a
 * frame delta from their caller and run on timers. As a result, turn checks happen every
 * checkDelay seconds and overlap checks every 0.2 seconds. OnEnable resets state for reuse and
 * forces an immediate new heading. OnDisable removes the egg from EggSpawner's list.
 */
using UnityEngine;

public class Egg : MonoBehaviour
{
    public bool isGoldenEgg;

    internal bool isCollected;
    public float checkDelay = 5f;
    public float movementSpeed = 3f;
    public Transform rotationBody;
    float wanderTimer;
    public float collisionDistance = 3f;
    float collisionTimerDelay = 0.2f;
    float checkPlayerCollisionTimer;

    internal Vector3 dir;
    internal Transform myTransform;
    internal Rigidbody rigidBody;
    Collider[] cols;
    LayerMask layerMask;

    private void Awake()
    {
        myTransform = transform;
        rigidBody = GetComponent<Rigidbody>();
        // Only the Player and Enemy1 to Enemy7 layers count as collectors.
        layerMask = LayerMask.GetMask("Player", "Enemy1", "Enemy2", "Enemy3", "Enemy4", "Enemy5", "Enemy6", "Enemy7");
        // Room for one hit, so only the first overlapping collider is handled per check.
        cols = new Collider[1];
    }

    private void OnEnable()
    {
        isCollected = false;
        wanderTimer = 0;
        // Three times the usual delay, 0.6 seconds, passes before the first overlap check after
        // enabling.
        checkPlayerCollisionTimer = collisionTimerDelay * 3;
        dir = Random.insideUnitCircle.normalized;
        dir.y = 0;
        dir *= movementSpeed;
        // A zero delta forces Wander to pick a new heading now instead of waiting for an obstacle.
        Wander(0);
    }

    internal void CheckPlayerCollision(float deltaTime)
    {
        if (checkPlayerCollisionTimer <= 0)
        {
            checkPlayerCollisionTimer = collisionTimerDelay;
            int hitCount = Physics.OverlapSphereNonAlloc(myTransform.position, 0.71f, cols, layerMask.value);
            if (hitCount > 0)
            {
                ParentController otherParent = cols[0].GetComponent<ParentController>();

                if (otherParent != null)
                {
                    otherParent.CollideWithEgg(this);
                }
                else if (cols[0].GetComponent<ChildController>() != null)
                {
                    cols[0].GetComponent<ChildController>().CollideWithEgg(this);
                }
                else
                {
                    // A hit that is neither a parent nor a child prints its name and pauses the
                    // editor.
                    print(cols[0].transform.name);
                    Debug.Break();
                }
            }
        }
        else
        {
            checkPlayerCollisionTimer -= deltaTime;
        }
    }

    internal void Wander(float deltaTime)
    {
        if (wanderTimer <= 0)
        {
            // The egg turns only when an obstacle lies within 3 units ahead, or on the forced
            // zero-delta call.
            if (deltaTime == 0 || Physics.Raycast(myTransform.position, dir, 3f, 1 << LayerMask.NameToLayer("Obstacles")))
            {
                // Random.Range(1, 36) gives 1 to 35, so the turn is a multiple of 10 degrees from
                // -10 to -350 about Y; for example, 4 gives -40 degrees.
                Vector3 newDir = Quaternion.Euler(0f, -10 * Random.Range(1, 36), 0f) * dir;
                newDir = LevelManager.CustomNormalize(newDir);
                newDir.y = 0;
                if (Physics.Raycast(myTransform.position, newDir, 3f, 1 << LayerMask.NameToLayer("Obstacles")))
                {
                    // If the random heading is blocked too, WanderAgain keeps rotating from it.
                    WanderAgain(newDir, deltaTime, 1);
                }
                else
                {
                    dir = newDir * movementSpeed;
                    rotationBody.LookAt(newDir + rotationBody.position);
                }
            }
            // The next turn check waits checkDelay seconds, 5 by default.
            wanderTimer = checkDelay;
        }
        else
            wanderTimer -= deltaTime;
    }

    void WanderAgain(Vector3 prevDir, float deltaTime, int counter)
    {
        // Each recursive call rotates another 10 degrees and probes again. Starting from counter
        // 1, after 35 such steps the counter reaches 36 and the current dir is reversed by 180
        // degrees instead.
        if (counter != 36)
        {
            prevDir = Quaternion.Euler(0f, -10, 0f) * prevDir;
            if (counter != 36 && Physics.Raycast(myTransform.position, prevDir, 3f, 1 << LayerMask.NameToLayer("Obstacles")))
            {
                WanderAgain(prevDir, deltaTime, counter + 1);
                return;
            }
        }
        else
        {
            prevDir = Quaternion.Euler(0f, 180f, 0f) * dir;
        }

        // The chosen heading becomes dir at movementSpeed, and the visible body is turned to face
        // it.
        dir = LevelManager.CustomNormalize(prevDir) * movementSpeed;
        rotationBody.LookAt(prevDir + rotationBody.position);
        wanderTimer = checkDelay;
    }

    private void OnDisable()
    {
        if (EggSpawner.Instance != null && EggSpawner.Instance.spawnedEggs != null)
            EggSpawner.Instance.spawnedEggs.Remove(this);
    }

    private void OnDrawGizmos()
    {
        // This reads transform directly, because myTransform is set only in Awake and may be unset
        // when gizmos draw in the editor.
        Transform myTransform = transform;
        Gizmos.color = Color.red;
        Gizmos.DrawRay(myTransform.position, myTransform.forward * collisionDistance);
        Gizmos.DrawRay(myTransform.position, myTransform.right * collisionDistance);
        Gizmos.DrawRay(myTransform.position, -myTransform.right * collisionDistance);
        Gizmos.DrawRay(myTransform.position, -myTransform.forward * collisionDistance);
    }
}
