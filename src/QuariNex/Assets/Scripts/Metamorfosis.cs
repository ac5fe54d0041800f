/*
 * Lets a local prop player take on the shape of an object in view. A click casts a ray of 6 units
 * from the camera, ignoring the Player layer. If the ray hits something with an Object component,
 * the camera pivot moves to that object's height. Commands then tell the server the object's
 * index, switch on object mode and pass the new collider size, which PlayerMovement syncs back
 * out.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using Mirror;

public class Metamorfosis : NetworkBehaviour
{
    InputActions input;
    [SerializeField]
    private Transform camParent;
    [SerializeField]
    private Transform cam;
    [SerializeField]
    private Transform VFX;
    
    private Vector3 colliderDimensions;
    private int layerMask;
    private bool isHunter;
       
    private void Awake()
    {
        input = new InputActions();
        input.Normal.Click.started += _ => ChangeObject();
        layerMask = ~LayerMask.GetMask("Player");
        // Read again on every click, because isHunter is a SyncVar that can change after Awake.
        isHunter = GetComponent<PlayerMovement>().isHunter;
    }

    public void ChangeObject()
    {
        isHunter = GetComponent<PlayerMovement>().isHunter;

        // Only the owning client acts, and hunters cannot transform.
        if (!isLocalPlayer || isHunter)
            return;

        // Shoot a ray from the camera through forward
        if (Physics.Raycast(cam.position, cam.forward, out RaycastHit hitInfo, 6, layerMask))
        {
            if (hitInfo.transform.GetComponent<Object>() != null)
            {
                var obj = hitInfo.transform.GetComponent<Object>();

                colliderDimensions = obj.colliderDimensions;

                ChangeLatitude(camParent.gameObject, obj.latitude);
                InstantiateVFX(obj);

                CmdChangeObjectMode(gameObject);
                // The size goes as three floats; the server rebuilds the vector and the SyncVar
                // hook resizes the collider on clients.
                CmdChangeColliderDimensions(gameObject, colliderDimensions.x, colliderDimensions.y, colliderDimensions.z);
            }  
        }
    }

    public void ChangeLatitude(GameObject target, float lat)
    {
        // Only the height changes: a latitude of 1.5 moves the pivot to y 1.5 and keeps its x and
        // z.
        target.transform.localPosition = new Vector3(camParent.localPosition.x, lat, camParent.localPosition.z);
    }

    [Command]
    public void CmdChangeObjectMode(GameObject target)
    {
        // Each command rejects a target other than this player's own object, so a client can only
        // change itself.
        if (target != gameObject)
            return;

        target.GetComponent<PlayerMovement>().isObject = true;
    }

    public void InstantiateVFX(Object obj)
    {
        int i = GetComponent<PlayerObjects>().FindObject(obj);

        // A negative index means PlayerObjects did not find the object, and nothing is sent.
        if (i >= 0)
        {
            CmdChangeIndex(gameObject, i);
        }
    }

    [Command]
    void CmdChangeColliderDimensions(GameObject target, float x, float y, float z)
    {
        if (target != gameObject)
            return;

        target.GetComponent<PlayerMovement>().colliderDimensions = new Vector3(x, y, z);
    }

    [Command]
    void CmdChangeIndex(GameObject target, int i)
    {
        if (target != gameObject || i < 0)
            return;

        target.GetComponent<PlayerObjects>().activeObjIndex = i;
    }

	private void OnEnable()
	{
        input.Enable();
	}
	private void OnDisable()
	{
        input.Disable();
    }
}
