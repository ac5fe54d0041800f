/*
 * Moves the local player with a Rigidbody relative to the camera pivot's yaw and holds the synced
 * state the other scripts read. It holds the hunter flag, the object-mode flag and the collider
 * size. At Start a remote copy drops its camera, while the local one asks the server to make it a
 * hunter if the room manager lists its connection. Collider-size changes arrive through a SyncVar
 * hook that resizes the box collider and shows the size as text.
 */
using TMPro;
using UnityEngine;
using Mirror;
using UnityEngine.InputSystem;
using System;

public class PlayerMovement : NetworkBehaviour
{
	InputActions inputs;
	private float speed = 9f;
    [SyncVar]
    public bool isHunter;

    [SerializeField]
	private GameObject _camera;
    [SerializeField]
    private Transform camParent;
	private Rigidbody rb;
	public Vector3 velocity;
	private const float groundDistance = 0.05f;
	public LayerMask floorMask;
	public bool isGrounded;
    
	#region Object Mode
    [SyncVar]
    public bool isObject;

    [SerializeField]
	private TextMeshProUGUI colliderText;
	[SerializeField]
	private GameObject vfx;
	[SerializeField]
	private BoxCollider m_collider;

    [SyncVar(hook = nameof(ChangeColliderDimensions))]
    public Vector3 colliderDimensions = new Vector3(1,2,1);

    #endregion

    private int layerMask;
	private Vector2 move;
	private Vector2 rotate;

	public Transform groundCheck;

	private void Awake()
	{
		inputs = new InputActions();
		inputs.Normal.Walk.performed += ctx => move = ctx.ReadValue<Vector2>();
		inputs.Normal.Walk.canceled += _ => move = Vector2.zero;
		layerMask = ~LayerMask.GetMask("Player");
	}

	#region UpdateFunctions

	private void Start()
	{
		if (!isLocalPlayer)
		{
			// Remote players lose their camera, leaving only the local player's camera in the
			// scene.
			Destroy(_camera);
			return;
		}

		// When there is no connection to the client, -1 is looked up, and that id is never added
		// to the list.
		if (NetworkManager.singleton.GetComponent<MyNetworkManager>().Hunters.Contains(GetComponent<NetworkIdentity>().connectionToClient?.connectionId ?? -1))
		{
			CmdChangeToHunter();
			Debug.Log("You are a hunter!");
		}
        else
		{
			Debug.Log("You are a prop!");
		}
		
		rb = GetComponent<Rigidbody>();
    }

	void Update()
    {
		if (!isLocalPlayer)
			return;

		// Movement runs only where this client has authority over the object.
		if (hasAuthority)
		{
			Move();
		}
	}
	#endregion 

	#region Movement
	public void Move()
	{
		// move the rb based on the current rotation and input direction
		Quaternion playerRotation = Quaternion.Euler(0, camParent.rotation.eulerAngles.y, 0);
		Vector3 forward = playerRotation * Vector3.forward;
		Vector3 right = playerRotation * Vector3.right;
		Vector3 direction = right * move.x + forward * move.y;

		// Velocity is set fresh each frame, not added to: full input gives 9 × 2.9 = 26.1 units
		// per second plus one gravity vector, and no input leaves only gravity.
		rb.velocity = Physics.gravity + direction.normalized * speed * 2.9f;
	}

	public void Rotate(Vector3 v)
    {
		transform.Rotate(v, Space.World);
    }
	#endregion

    #region Other Functions
    private void ChangeColliderDimensions(Vector3 oldDimensions, Vector3 newDimensions)
    {
        m_collider.size = colliderDimensions;
        // The center is set to half the height so the box's base sits at local y 0: a size of
        // (1,2,1) gives a center y of 1.
        m_collider.center = new Vector3(m_collider.center.x, m_collider.size.y / 2, m_collider.center.z);
        colliderText.text = colliderDimensions.ToString();
    }

    [Command]
    private void CmdChangeToHunter()
    {
        // The server checks the Hunters list again itself and does not rely on the client's own
        // check.
        if (connectionToClient == null || !NetworkManager.singleton.GetComponent<MyNetworkManager>().Hunters.Contains(connectionToClient.connectionId))
            return;

        isHunter = true;
    }

    private void OnEnable()
	{
        inputs.Normal.Enable();
	}
	private void OnDisable()
	{
        inputs.Normal.Disable();
    }

    public int ToInt(bool value) => value ? 1 : 0;
    #endregion
}
