// Stand-in for the EOS SDK and EOSLobby: no sign-in (a fresh id at start); lobbies in one JSON file shared by all.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Epic.OnlineServices.Lobby;
using UnityEngine;
using Attribute = Epic.OnlineServices.Lobby.Attribute;

namespace Epic.OnlineServices.Auth { public class AuthInterface { } }

namespace Epic.OnlineServices.Connect { public class ConnectInterface { } }

namespace Epic.OnlineServices.Platform { public class PlatformInterface { } }

namespace Epic.OnlineServices.Lobby
{
	public enum LobbyPermissionLevel { Publicadvertised }
	public class LobbyDetailsGetMemberCountOptions { }

	public class AttributeDataValue
	{
		public string AsUtf8;

		public static implicit operator AttributeDataValue(string value) => new AttributeDataValue { AsUtf8 = value };
	}

	public class AttributeData
	{
		public string Key;
		public AttributeDataValue Value;
	}

	public class Attribute { public AttributeData Data; }

	public class LobbyDetailsCopyAttributeByKeyOptions { public string AttrKey; }

	// A lobby as the file holds it, its owner first
	public class LobbyDetails
	{
		public string Id;
		public uint MaxMembers;
		public List<string> Members;
		public Dictionary<string, string> Attributes;

		internal Attribute Copy(string key) => new Attribute { Data = new AttributeData { Key = key, Value = Attributes[key] } };
		/// <summary>
		/// Returns nothing and throws a KeyNotFoundException for a key the lobby lacks, unlike the
		/// EOS SDK, whose CopyAttributeByKey returns a Result.
		/// </summary>
		public void CopyAttributeByKey(LobbyDetailsCopyAttributeByKeyOptions options, out Attribute attribute) => attribute = Copy(options.AttrKey);
		public uint GetMemberCount(LobbyDetailsGetMemberCountOptions options) => (uint)Members.Count;
	}
}

public class EOSLobby : MonoBehaviour
{
	static readonly string localUser = Guid.NewGuid().ToString("N");
	static readonly string file = Environment.GetEnvironmentVariable("EOS_LOBBIES") ?? Path.GetTempPath() + "eos_lobbies.json";
	static readonly JsonSerializerOptions json = new() { IncludeFields = true };
	string lobbyId;

	public string[] AttributeKeys = { "lobby_name" };
	public event Action<List<Attribute>> CreateLobbySucceeded, JoinLobbySucceeded;
	public event Action<List<LobbyDetails>> FindLobbiesSucceeded;
	public event Action LeaveLobbySucceeded;

	static EOSLobby() => Debug.Log($"Signed in as {localUser}");

	static List<LobbyDetails> Load() => File.Exists(file) ? JsonSerializer.Deserialize<List<LobbyDetails>>(File.ReadAllText(file), json) : new List<LobbyDetails>();

	void Save(List<LobbyDetails> lobbies, LobbyDetails lobby)
	{
		File.WriteAllText(file, JsonSerializer.Serialize(lobbies, json));
		lobbyId = lobby?.Id;
	}

	public void CreateLobby(uint maxConnections, LobbyPermissionLevel permissionLevel, bool presenceEnabled, AttributeData[] lobbyData)
	{
		var lobby = new LobbyDetails { Id = Guid.NewGuid().ToString("N"), MaxMembers = maxConnections, Members = new List<string> { localUser } };
		lobby.Attributes = lobbyData.Append(new AttributeData { Key = "host_address", Value = localUser }).ToDictionary(data => data.Key, data => data.Value.AsUtf8);
		Save(Load().Append(lobby).ToList(), lobby);
		CreateLobbySucceeded?.Invoke(lobby.Attributes.Keys.Select(lobby.Copy).ToList());
	}

	public void FindLobbies(uint maxResults) => FindLobbiesSucceeded?.Invoke(Load().Take((int)maxResults).ToList());

	public void JoinLobby(LobbyDetails lobbyToJoin, string[] attributeKeys, bool presenceEnabled)
	{
		var lobbies = Load();
		var lobby = lobbies.Find(l => l.Id == lobbyToJoin.Id);
		if (lobby == null || lobby.Members.Count >= lobby.MaxMembers || lobby.Members.Contains(localUser))
			return;
		lobby.Members.Add(localUser);
		Save(lobbies, lobby);
		JoinLobbySucceeded?.Invoke(attributeKeys.Append("host_address").Select(lobby.Copy).ToList());
	}

	public void LeaveLobby()
	{
		if (lobbyId == null)
			return;
		var lobbies = Load();
		lobbies.RemoveAll(l => l.Id == lobbyId && l.Members[0] == localUser);
		lobbies.Find(l => l.Id == lobbyId)?.Members.Remove(localUser);
		Save(lobbies, null);
		LeaveLobbySucceeded?.Invoke();
	}
}
