/*
 * Controls one follower of a ParentController. Once given a parent, it takes on the parent's
 * layer, particle colour, a follow point and a movement vector, and it checks for overlaps with
 * members of other groups. Its collider stays off for half a second after each enable, which also
 * clears isDead. CheckPlayerCollision takes a frame delta from its caller. When it finds a
 * stronger parent or that parent's child, it asks its own parent to remove it, naming the stronger
 * parent. Egg overlaps arrive through CollideWithEgg, which spawns children on the parent.
 */
using System.Collections;
using UnityEngine;
using FSG.MeshAnimator;

public class ChildController : MonoBehaviour
{
    internal ParentController parent;
    Transform parentRotation;
    public LayerMask layerMask;
    public float rayLength;
    /// <summary>
    /// Seconds between overlap checks in CheckPlayerCollision.
    /// </summary>
    float collisionTimerDelay = 0.3f;
    internal Rigidbody rigidBody;
    internal SphereCollider col;
    internal Vector3 moveToDir;
    internal bool isDead;
    internal bool canMove;
    internal Transform followPoint;

    internal Transform myTransform;
    Transform[] allChildTransforms;
    ParticleSystem[] allPs;
    internal MeshAnimator meshAnimator;

    float checkPlayerCollisionTimer;
    Collider[] cols;

    void Awake()
    {
        rigidBody = GetComponent<Rigidbody>();
        col = GetComponent<SphereCollider>();
        // The collider starts off, so CheckPlayerCollision, which needs an enabled collider, does
        // not probe until EnableCollider switches it on.
        if (col != null)
            col.enabled = false;
        // This includes inactive descendants and this transform itself, so SetParentSpawner can
        // relayer the whole hierarchy.
        allChildTransforms = GetComponentsInChildren<Transform>(true);
        allPs = GetComponentsInChildren<ParticleSystem>(true);
        meshAnimator = GetComponentInChildren<MeshAnimator>();
        myTransform = transform;
        // Buffer for non-allocating overlap queries; hits beyond four in one query are dropped.
        cols = new Collider[4];
    }

    IEnumerator EnableCollider()
    {
        yield return new WaitForSeconds(0.5f);
        isDead = false;
        if (col != null)
            col.enabled = true;
    }

    void OnEnable()
    {
        // This runs on every enable, so a reactivated object also gets the half-second delay.
        StartCoroutine(EnableCollider());
    }

    internal void SetParentSpawner(ParentController parent)
    {
        this.parent = parent;
        for (int i = 0; i < allChildTransforms.Length; i++)
        {
            allChildTransforms[i].gameObject.layer = parent.gameObject.layer;
        }
        gameObject.name = LayerMask.LayerToName(parent.gameObject.layer) + " Child " + parent.curHealth;
        parentRotation = parent.myTransform.GetChild(0);
        for (int i = 0; i < allPs.Length; i++)
        {
            ParticleSystem.MainModule main = allPs[i].main;
            main.startColor = parent.skin.color;
        }

        // Random.Range with ints excludes the upper bound, so this picks follow point 0 or 1.
        followPoint = parent.followPoints[Random.Range(0, 2)];
        moveToDir = LevelManager.CustomNormalize(followPoint.position - myTransform.position) * parent.childMovementSpeed;
        if (parent.canMoveChildren)
            StartCoroutine(DelayedMeshAnimationPlay());

        // The mask starts from the parent's mask and clears this child's own layer plus Obstacles
        // and Egg. For example, with own layer 9 the term ~(1 << 9) clears bit 9, so the group
        // never detects itself.
        layerMask = parent.layerMask & ~(1 << gameObject.layer) & ~(1 << LayerMask.NameToLayer("Obstacles")) & ~(1 << LayerMask.NameToLayer("Egg"));
    }

    IEnumerator DelayedMeshAnimationPlay()
    {
        yield return new WaitForSeconds(0.05f);
        meshAnimator.Play("Running");
    }

    internal void CollideWithEgg(Egg egg)
    {
        // The flag stops one egg from being counted twice when several overlaps report it before
        // it is deactivated.
        if (egg.isCollected)
            return;
        egg.isCollected = true;
        if (egg.isGoldenEgg)
        {
            // A golden egg spawns ten children at once; an ordinary one spawns a single child at
            // the egg's position.
            parent.SpawnChildren(10);

            if (parent.isPlayer)
                LevelManager.Instance.BabiesCollectedEffect(egg.myTransform.position, AudioManager.Instance.goldenEggCollected);
        }
        else
        {
            parent.SpawnChild(egg.myTransform.position);
            if (parent.isPlayer)
                LevelManager.Instance.BabyCollectedEffect(egg.myTransform.position, AudioManager.Instance.eggCollected);
        }
        // Deactivating runs Egg.OnDisable, which removes the egg from EggSpawner's list.
        egg.gameObject.SetActive(false);
    }

    internal void CheckPlayerCollision(float deltaTime)
    {
        // The timer counts down only in frames where no check runs, so with an enabled collider
        // checks happen about every 0.3 seconds of supplied delta.
        if (col.enabled && checkPlayerCollisionTimer <= 0)
        {
            checkPlayerCollisionTimer = collisionTimerDelay;
            int hitCount = Physics.OverlapSphereNonAlloc(myTransform.position, 0.71f, cols, layerMask.value);
            for (int i = 0; i < hitCount; i++)
            {
                ParentController otherParent = cols[i].gameObject.GetComponent<ParentController>();
                if (otherParent != null)
                {
                    // Only a strictly higher curHealth triggers removal; equal values do nothing.
                    if (otherParent.curHealth > parent.curHealth)
                    {
                        parent.RemoveChild(this, otherParent);
                        // Returning ends the loop once this child has been removed.
                        return;
                    }
                }
                else
                {
                    // A hit that is not a parent may be another group's child, judged by its
                    // parent's health.
                    ChildController otherChild = cols[i].gameObject.GetComponent<ChildController>();
                    if (otherChild != null && otherChild.parent.curHealth > parent.curHealth)
                    {
                        parent.RemoveChild(this, otherChild.parent);
                        return;
                    }
                }
            }
        }
        else
        {
            checkPlayerCollisionTimer -= deltaTime;
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        // Draws the four horizontal directions at childCollisionDistance in the editor.
        Gizmos.DrawRay(transform.position, transform.forward * LevelManager.Instance.childCollisionDistance);
        Gizmos.DrawRay(transform.position, transform.right * LevelManager.Instance.childCollisionDistance);
        Gizmos.DrawRay(transform.position, -transform.right * LevelManager.Instance.childCollisionDistance);
        Gizmos.DrawRay(transform.position, -transform.forward * LevelManager.Instance.childCollisionDistance);
    }

}
