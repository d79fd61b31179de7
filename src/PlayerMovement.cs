/*
 * Moves the player's leader from a floating joystick. Update turns input into a velocity vector
 * and turns the model toward it, and FixedUpdate applies that vector as a velocity change on each
 * physics step. The first input after StartMovement sets the followers moving.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerMovement : MonoBehaviour
{
    public float movementSpeed;
    public FloatingJoystick joystick;

    public Transform playerModel;

    private Rigidbody playerRigidbody;

    internal static PlayerMovement Instance { get; set; }

    internal SphereCollider sphereCol;
    internal Vector2 joystickDir;
    private Vector3 dir;
    private Vector3 newPos;
    public float rotationSpeed;

    private ParentController parentController;
    private bool isMoving;

    private void Awake() {
        Instance = this;
        playerRigidbody = GetComponent<Rigidbody>();
        sphereCol = GetComponent<SphereCollider>();
        parentController = GetComponent<ParentController>();
        joystickDir = Vector2.zero;
    }

    /// <summary>
    /// Finds the ParentController among the children and rearms the first-input trigger in Update.
    /// </summary>
    internal void StartMovement() {
        parentController = GetComponentInChildren<ParentController>(true);
        isMoving = false;
    }

    internal void StopMovement() {
        joystickDir = Vector2.zero;
        parentController.StopMovement();
    }

    void Update()
    {
        // Releasing the joystick leaves joystickDir as it was; only StopMovement zeroes it.
        if (joystick.Direction != Vector2.zero) {
            joystickDir = joystick.Direction.normalized * movementSpeed;
            if (!isMoving) {
                isMoving = true;
                parentController.canMoveChildren = true;
                parentController.StartMovement();
            }
        }
        dir.x = joystickDir.x;
        dir.z = joystickDir.y;
        // Eases toward the move direction at rotationSpeed per second, skipped at zero because
        // LookRotation needs a non-zero vector.
        if (dir != Vector3.zero) {
            Quaternion lookRotation = Quaternion.LookRotation(dir);
            playerModel.rotation = Quaternion.Slerp(playerModel.rotation, lookRotation, rotationSpeed * Time.deltaTime);
        }
    }

    void FixedUpdate() {
        playerRigidbody.AddForce(dir, ForceMode.VelocityChange);
    }
}
