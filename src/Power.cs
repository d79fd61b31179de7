/*
 * A pickup's shield flag; re-enabling a pooled pickup clears its collected flag.
 */
using UnityEngine;

public class Power : MonoBehaviour
{
    public bool isShield;

    internal bool isCollected;

    private void OnEnable()
    {
        isCollected = false;
    }
}
