using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public Transform target;
    // The camera's place relative to the target while the crowd is just the leader.
    public Vector3 offset = new Vector3(0, 20, -12);
    public float followSpeed = 5;

    [Header("Zoom")]
    public float zoomPerHealth = 0.01f;
    public float maxZoom = 2;

    private float zoom = 1;

    internal static CameraFollow Instance { get; set; }

    private void Awake()
    {
        Instance = this;
    }

    private void LateUpdate()
    {
        transform.position = Vector3.Lerp(transform.position, target.position + offset * zoom, followSpeed * Time.deltaTime);
    }

    /// <summary>
    /// The offset grows by zoomPerHealth for each follower, up to maxZoom times, so a big crowd
    /// stays in view.
    /// </summary>
    internal void SetHealth(int health)
    {
        zoom = Mathf.Clamp(1 + (health - 1) * zoomPerHealth, 1, maxZoom);
    }
}
