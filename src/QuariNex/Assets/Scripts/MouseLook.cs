/*
 * Mouse look for the local player, reading the mouse delta scaled by 15 and the frame time. Normal
 * players yaw the body and pitch this transform, while props and hunters yaw and pitch this
 * transform itself. Pitch is clamped, and a prop holding the rotate action spins its body at 50
 * degrees per second.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class MouseLook : MonoBehaviour {

	InputActions input;
	private float sens = 15f;
	public Transform playerBody;
	[SerializeField]
	private PlayerMovement pm;
	public float xRotation;
	public float yRotation;

	private bool isLocalPlayer;

	private bool isRotating;
	private const float speedRotation = 50f;

	void Awake()
	{
		input = new InputActions();
		input.Normal.RotateObject.started += _ => isRotating = true;
		input.Normal.RotateObject.canceled += _ => isRotating = false;
	}

	private void Start()
	{
		// The local-player flag is copied once at Start from PlayerMovement.
		isLocalPlayer = pm.isLocalPlayer;
	}

	void Update()
	{
		if (!isLocalPlayer)
			return;

		float mouseX = Mouse.current.delta.x.ReadValue() * sens * Time.deltaTime;
		float mouseY = Mouse.current.delta.y.ReadValue() * sens * Time.deltaTime;

		if (!pm.isObject && !pm.isHunter)
		{
			playerBody.Rotate(Vector3.up * mouseX);
			transform.Rotate(-mouseY, 0, 0, Space.World);
		}
		else
        {
			transform.Rotate(0, mouseX, 0);
			transform.Rotate(-mouseY, 0, 0, Space.World);
        }

		ClampAngle();

		if (!pm.isObject)
			return;

		if (!isRotating)
			return;

		Vector3 rotation = new Vector3(0, speedRotation * Time.deltaTime, 0);
		pm.Rotate(rotation);
		// The body turns around world up while this transform turns back by the same amount, so a
		// child camera keeps facing the same way.
		transform.Rotate(-rotation);
	}


	private void ClampAngle()
    {
		// Euler x lies in 0 to 360: 30 is turned back by 5 to 25, the downward limit.
		if (transform.eulerAngles.x > 25 && transform.eulerAngles.x < 179)
			transform.Rotate(-(transform.eulerAngles.x - 25), 0, 0, Space.World);

		// Upward limit: 300 is turned by 20 to 320, which is 40 degrees up.
		if (transform.eulerAngles.x < 320 && transform.eulerAngles.x > 180)
			transform.Rotate(320 - transform.eulerAngles.x, 0, 0, Space.World);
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
