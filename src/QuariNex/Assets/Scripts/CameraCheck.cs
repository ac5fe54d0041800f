using UnityEngine;

/// <summary>
/// Pulls the camera toward the player when something blocks the line between them, and restores it
/// when clear.
/// </summary>
public class CameraCheck : MonoBehaviour
{
    [SerializeField]
    private Transform cam; // Camera to use as the endpoint

    private float initialDistance; // Distance to camera
    private Vector3 direction; // Direction from player to camera

    public float latitude = 2.12f;
    public float lastLat;
    
    private Vector3 lastPosition;
    private int masks;

    void Start()
    {
        // Save initial distance from camera to player
        initialDistance = Vector3.Distance(cam.position, transform.position);

        // Save direction from player to camera
        direction = cam.transform.localPosition.normalized;

        lastLat = latitude;
        lastPosition = transform.localPosition;

        // Mask of every Layer except Player
        masks = ~LayerMask.GetMask("Player");
    }

    void Update()
    {
        if (cam == null)
            return;

        // Shoot a ray from the player to the camera
        if (Physics.Raycast(transform.position, cam.transform.position - transform.position, out RaycastHit hitInfo, initialDistance, masks))
        {
            // Stops 0.1 short of the hit. A hit at 3.0 puts the camera at 2.9.
            cam.transform.localPosition = direction * (hitInfo.distance - 0.1f);
        }
        else
        {
            cam.transform.localPosition = direction * initialDistance;
        }
    }
}
