using UnityEngine;

/// <summary>
/// Freezes this object's world rotation at its value on the first frame.
/// </summary>
public class NoRotation : MonoBehaviour
{
    Quaternion iniRot;

    // Start is called before the first frame update
    void Start()
    {
        // Captured once in Start, so later rotation changes are undone.
        iniRot = transform.rotation;
    }

    // Update is called after all Updates are done
    void LateUpdate()
    {
        // Sets rotation
        transform.rotation = iniRot;
    }
}
