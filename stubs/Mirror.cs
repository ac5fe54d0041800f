// Stand-in for Mirror: a host in one process, with no transport.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Mirror
{
	public class CommandAttribute : Attribute { }
	public class ServerAttribute : Attribute { }

	public class SyncVarAttribute : Attribute { public string hook; }

	public class NetworkConnectionToClient { public int connectionId; }

	public static class NetworkServer
	{
		public static bool active;
		public static readonly List<NetworkConnectionToClient> connections = new();

		// What the transport does when another player's client arrives, and when the last one leaves
		public static void AddClient()
		{
			if (!active)
				return;
			connections.Add(new NetworkConnectionToClient { connectionId = connections.Count });
			NetworkManager.singleton.OnServerConnect(connections[^1]);
		}

		public static void RemoveClient()
		{
			if (connections.Count < 2)
				return;
			NetworkManager.singleton.OnServerDisconnect(connections[^1]);
			connections.RemoveAt(connections.Count - 1);
		}
	}

	public class NetworkIdentity : MonoBehaviour
	{
		public NetworkConnectionToClient connectionToClient;
		public bool isLocalPlayer => connectionToClient?.connectionId == 0;
	}

	public class NetworkBehaviour : MonoBehaviour
	{
		readonly Dictionary<FieldInfo, object> synced = new();

		public bool isLocalPlayer => GetComponent<NetworkIdentity>().isLocalPlayer;
		public bool hasAuthority => isLocalPlayer;
		public NetworkConnectionToClient connectionToClient => GetComponent<NetworkIdentity>().connectionToClient;

		// After Update, the hook of each SyncVar changed since the last frame
		void LateUpdate()
		{
			// Hooks fire here, after every Update, for values changed since the last frame, and
			// none fire on the first frame; Mirror's host mode calls them at the assignment.
			foreach (var field in GetType().GetFields())
			{
				string hook = field.GetCustomAttribute<SyncVarAttribute>()?.hook;
				object value = field.GetValue(this);
				if (hook != null && synced.TryGetValue(field, out object old) && !Equals(old, value))
					GetType().GetMethod(hook, Members).Invoke(this, new[] { old, value });
				synced[field] = value;
			}
		}
	}

	public class NetworkManager : MonoBehaviour
	{
		public static NetworkManager singleton;
		public string networkAddress;
		public GameObject playerPrefab;

		void Awake() => singleton = this;
		/// <summary>
		/// Only logs; no connection is made, unlike Mirror.
		/// </summary>
		public void StartClient() => Debug.Log($"Client connecting to {networkAddress}");
		public void StopClient() { }
		public virtual void OnServerConnect(NetworkConnectionToClient conn) { }
		public virtual void OnServerDisconnect(NetworkConnectionToClient conn) { }

		public void StartHost()
		{
			NetworkServer.active = true;
			NetworkServer.AddClient();
		}

		public void StopHost()
		{
			NetworkServer.active = false;
			NetworkServer.connections.Clear();
			foreach (var identity in FindObjectsOfType<NetworkIdentity>())
				Destroy(identity.gameObject);
		}
	}

	public class NetworkRoomManager : NetworkManager
	{
		public string GameplayScene;
		public bool allPlayersReady;

		public virtual void OnRoomServerPlayersReady() { }
		public virtual void OnRoomServerSceneChanged(string sceneName) { }

		// What the room players' Ready buttons come to
		public void ReadyAll()
		{
			allPlayersReady = true;
			OnRoomServerPlayersReady();
		}

		public void ServerChangeScene(string newSceneName)
		{
			// No scene is loaded, unlike Mirror; for the gameplay scene, a copy of the player
			// prefab is spawned for each connection.
			if (newSceneName == GameplayScene)
				foreach (var conn in NetworkServer.connections)
					Instantiate(playerPrefab, playerPrefab.transform.position, playerPrefab.transform.rotation).GetComponent<NetworkIdentity>().connectionToClient = conn;
			OnRoomServerSceneChanged(newSceneName);
		}
	}
}
