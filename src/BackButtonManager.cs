using UnityEngine;

public class BackButtonManager : MonoBehaviour
{
    internal bool canUseBackButton;

    internal static BackButtonManager Instance { get; set; }

    private void Awake()
    {
        Instance = this;
    }
}
