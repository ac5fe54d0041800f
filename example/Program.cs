// The host in the Unity player's place: builds the scenes, runs a frame after each input line, prints the screen.
using System;
using System.Linq;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

static class Program
{
	/// <summary>
	/// Sets the active flag before any component is attached, so components added to an inactive
	/// object get no Awake until the object is activated.
	/// </summary>
	static GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0, bool active = true)
	{
		var go = new GameObject(name);
		go.SetActive(active);
		go.transform.parent = parent?.transform;
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	static void Box(GameObject go, Vector3 center, Vector3 size, bool isTrigger = false)
	{
		var box = go.AddComponent<BoxCollider>();
		(box.center, box.size, box.isTrigger) = (center, size, isTrigger);
	}

	/// <summary>
	/// Object.Members includes DeclaredOnly, so each field must be declared on the target's own
	/// class; otherwise GetField gives null and SetValue throws.
	/// </summary>
	static void Set(object target, params (string field, object value)[] fields)
	{
		foreach (var (field, value) in fields)
			target.GetType().GetField(field, UnityEngine.Object.Members).SetValue(target, value);
	}

	/// <summary>
	/// Makes a solid prop in the scene and an inactive disguise under the player with the same id,
	/// and returns only the disguise.
	/// </summary>
	static Object Prop(string id, float x, float z, float latitude, Vector3 dimensions, GameObject player)
	{
		var prop = Make(id, null, x, 0, z).AddComponent<Object>();
		(prop.id, prop.latitude, prop.colliderDimensions) = (id, latitude, dimensions);
		Box(prop.gameObject, Vector3.up, new Vector3(1, 2, 1));
		var disguise = Make(id, player, active: false).AddComponent<Object>();
		(disguise.id, disguise.vfx) = (id, Make(id + "Vfx", active: false));
		return disguise;
	}

	static string Text(Transform t) => t.GetComponent<TextMeshProUGUI>().text;

	static void Main()
	{
		// The floor's top is at y 0; the wall spans z -3.5 to -2.5, between the camera pivot at z
		// 0 and the camera's start at z -4.
		Box(Make("Floor", null, 0, -0.5f), Vector3.zero, new Vector3(50, 1, 50));
		Box(Make("Wall", null, 0, 2, -3), Vector3.zero, new Vector3(10, 6, 1));

		// An inactive template: it gets no Awake, Start or updates, and it is what
		// ServerChangeScene copies as playerPrefab.
		var player = Make("Player", active: false);
		player.layer = LayerMask.NameToLayer("Player");
		player.AddComponent<NetworkIdentity>();
		player.AddComponent<Rigidbody>();
		Box(player, Vector3.up, new Vector3(1, 2, 1));
		var movement = player.AddComponent<PlayerMovement>();
		// The report reads the pivot as the player's first child and the camera as the pivot's
		// first child, so this order must hold.
		var pivot = Make("CameraPivot", player, 0, 2.12f);
		var cam = Make("Camera", pivot, 0, 0, -4);
		var groundCheck = Make("GroundCheck", player);
		// A trigger 0.1 tall at the player's feet spans y -0.05 to 0.05, so on a player standing
		// at 0 it overlaps the floor.
		Box(groundCheck, Vector3.zero, new Vector3(0.5f, 0.1f, 0.5f), true);
		Set(groundCheck.AddComponent<CheckGround>(), ("pm", movement));
		Set(player.AddComponent<Metamorfosis>(), ("camParent", pivot.transform), ("cam", cam.transform));
		player.AddComponent<PlayerObjects>().objects = new[] { Prop("Barrel", 0, 2, 1.2f, new Vector3(1, 1.5f, 1), player), Prop("Crate", 1.5f, 0, 1.8f, new Vector3(2, 2, 2), player) };
		Set(pivot.AddComponent<MouseLook>(), ("playerBody", player.transform), ("pm", movement));
		Set(pivot.AddComponent<CameraCheck>(), ("cam", cam.transform));
		Set(movement, ("_camera", cam), ("camParent", pivot.transform), ("colliderText", pivot.AddComponent<TextMeshProUGUI>()),
			("m_collider", player.GetComponent<BoxCollider>()), ("groundCheck", groundCheck.transform));

		var item = Make("LobbyItem", active: false);
		Set(item.AddComponent<LobbyItemMenu>(), ("lobbyNameText", Make("Name", item).AddComponent<TextMeshProUGUI>()),
			("memberCountText", Make("Members", item).AddComponent<TextMeshProUGUI>()));
		var list = Make("LobbyList").transform;
		var nameField = Make("LobbyName").AddComponent<TMP_InputField>();
		var manager = Make("NetworkManager").AddComponent<MyNetworkManager>();
		(manager.GameplayScene, manager.playerPrefab) = ("Game", player);
		var menu = manager.gameObject.AddComponent<MenuController>();
		Set(menu, ("lobbyItem", item.GetComponent<LobbyItemMenu>()), ("lobbyListParent", list.gameObject), ("inputNameLobby", nameField));

		for (string line; (line = Console.ReadLine()) != null;)
		{
			var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			// A missing number reads as 0.
			float V(int i) => i < words.Length ? float.Parse(words[i]) : 0;
			switch (words.FirstOrDefault())
			{
				// "name A thirty character lobby name!" keeps everything after "name ", inner
				// spaces included; "name" on its own gives an empty name.
				case "name": nameField.text = line.Length > 5 ? line.Substring(5) : ""; break;
				case "create": menu.MyCreateLobby(); break;
				case "find": menu.MyFindLobbies(); break;
				case "join": list.GetChild((int)V(1)).GetComponent<LobbyItemMenu>().JoinLobby(); break;
				case "client": NetworkServer.AddClient(); break;
				case "drop": NetworkServer.RemoveClient(); break;
				case "ready": manager.ReadyAll(); break;
				case "start": manager.StartGame(); break;
				// The delta lasts one frame, because Engine.Frame zeroes it.
				case "mouse": (Mouse.current.delta.x.value, Mouse.current.delta.y.value) = (V(1), V(2)); break;
				case "frame": case null: break;
				default:
					// Any other word drives the input action of that name: "Walk 0 1" holds (0, 1)
					// until "Walk 0 0"; a bare "Jump" drives (1, 0) and then zero, so started,
					// performed and canceled all run before the frame.
					InputAction.Drive(words[0], new Vector2(words.Length > 1 ? V(1) : 1, V(2)));
					if (words.Length == 1)
						InputAction.Drive(words[0], Vector2.zero);
					break;
			}
			Engine.Frame();

			for (int i = 0; i < list.childCount; i++)
				Console.WriteLine($"lobby {i}: {Text(list.GetChild(i).GetChild(0))} | {Text(list.GetChild(i).GetChild(1))}");
			// Only active objects are found, so the template never counts and pm stays null until
			// a player spawns.
			var pm = Object.FindObjectsOfType<PlayerMovement>().FirstOrDefault(p => p.isLocalPlayer);
			var camPivot = pm?.transform.GetChild(0);
			Console.WriteLine($"cursor={Cursor.lockState}" + (pm == null ? "" : $" rotation={pm.transform.eulerAngles} pivot={camPivot.localPosition}" +
				$" pivotRotation={camPivot.localRotation.eulerAngles} camera={camPivot.GetChild(0).localPosition} velocity={pm.GetComponent<Rigidbody>().velocity}" +
				$" grounded={pm.isGrounded} hunter={pm.isHunter} object={pm.isObject} collider={Text(camPivot)}" +
				$" disguise={pm.GetComponent<PlayerObjects>().objects.FirstOrDefault(o => o.gameObject.activeInHierarchy)?.id}"));
		}
	}
}
