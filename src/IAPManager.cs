using UnityEngine;

public class IAPManager : MonoBehaviour
{
    internal static IAPManager Instance { get; set; }

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Connects to the store; the game sells nothing yet, so the owned products are only logged.
    /// </summary>
    internal void StartIAP()
    {
        StoreService.Billing.Connect(ownedProducts => print("Owned products: " + ownedProducts.Count));
    }
}
