/*
 * Deactivates or destroys this object when a collider whose layer is in layerMask enters its
 * trigger.
 */
using UnityEngine;

public class DestroyOnTriggerEnter : MonoBehaviour
{
    public LayerMask layerMask;
    public bool deactivateInsteadOfDestroy;

    private void OnTriggerEnter(Collider other)
    {
        if (layerMask == (layerMask | (1 << other.gameObject.layer)))
        {
            if (deactivateInsteadOfDestroy)
                gameObject.SetActive(false);
            else
                Destroy(gameObject);
        }
    }
}
