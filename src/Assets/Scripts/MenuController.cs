/*
 * Drives a lobby menu on top of the EOSLobby base class, whose lobby calls and success events it
 * wires to Mirror networking. Buttons call the My* methods, which forward to the base lobby
 * operations, and the handlers subscribed in OnEnable react to their results. Creating a lobby
 * starts a Mirror host. Joining reads the lobby's "host_address" attribute and starts a client
 * aimed at it. Finding lobbies rebuilds the list of LobbyItemMenu entries, and leaving, from a
 * button or the LeaveLobby input action, stops host and client and frees the cursor.
 */
using System;
using System.Collections.Generic;
using Epic.OnlineServices;
using Epic.OnlineServices.Auth;
using Epic.OnlineServices.Connect;
using Epic.OnlineServices.Lobby;
using Epic.OnlineServices.Platform;
using Mirror;
using UnityEngine.InputSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Attribute = Epic.OnlineServices.Lobby.Attribute;

public class MenuController : EOSLobby
{
    [SerializeField]
    private LobbyItemMenu lobbyItem;
    [SerializeField]
    private GameObject lobbyListParent;
    [SerializeField]
    private TMP_InputField inputNameLobby;
    private string lobbyName = "My Lobby";

    InputActions input;

    List<LobbyDetails> foundLobbies = new List<LobbyDetails>();
    List<Attribute> lobbyData = new List<Attribute>();

    private void Awake()
    {
        input = new InputActions();
        // The action only fires while the input is enabled, which happens in OnEnable.
        input.Normal.LeaveLobby.started += _ => MyLeaveLobby();
    }

    /*
     * CALLBACKS
     */

    private void OnEnable()
    {
        // Subscribing here and removing the same handlers in OnDisable keeps a re-enabled menu
        // from handling each event twice.
        CreateLobbySucceeded += OnCreateLobbySuccess;
        JoinLobbySucceeded += OnJoinLobbySuccess;
        FindLobbiesSucceeded += OnFindLobbiesSuccess;
        LeaveLobbySucceeded += OnLeaveLobbySuccess;
        input.Enable();
    }

    private void OnDisable()
    {
        CreateLobbySucceeded -= OnCreateLobbySuccess;
        JoinLobbySucceeded -= OnJoinLobbySuccess;
        FindLobbiesSucceeded -= OnFindLobbiesSuccess;
        LeaveLobbySucceeded -= OnLeaveLobbySuccess;
        input.Disable();
    }

    void OnCreateLobbySuccess(List<Attribute> attributes)
    {
        // Keeps the lobby's attributes for later use; the list comes from the base class.
        lobbyData = attributes;
        GetComponent<NetworkManager>().StartHost();
    }

    void OnJoinLobbySuccess(List<Attribute> attributes)
    {
        lobbyData = attributes;
        NetworkManager nm = GetComponent<NetworkManager>();
        // The joiner connects to whatever address the host stored under "host_address", so that
        // attribute must be present on every joinable lobby.
        nm.networkAddress = attributes.Find(x => x.Data.Key == "host_address").Data.Value.AsUtf8;
        nm.StartClient();
    }

    void OnFindLobbiesSuccess(List<LobbyDetails> lobbiesFound)
    {
        foundLobbies = lobbiesFound;
        Debug.Log($"{lobbiesFound.Count} lobbies founded!");
        UpdateLobbyList();
    }

    void OnLeaveLobbySuccess()
    {
        NetworkManager nm = GetComponent<NetworkManager>();
        // Both are called so that leaving works whether this instance was the host or only a
        // client.
        nm.StopHost();
        nm.StopClient();
        Cursor.lockState = CursorLockMode.None;
        Debug.Log("Servidor Terminado");
    }

    void CreateLobbyCallback()
    {
    }

    public void MyCreateLobby()
    {
        lobbyName = inputNameLobby.text;

        // Up to 4 members, publicly advertised, with the name typed by the user stored under
        // AttributeKeys[0], the key UpdateLobbyList reads back.
        CreateLobby(4, LobbyPermissionLevel.Publicadvertised, false, new[]
        {
            new AttributeData
            {
                Key = AttributeKeys[0],
                Value = lobbyName
            },
        });
    }

    public void MyFindLobbies()
    {
        // Asks the base class for at most 100 lobbies; results arrive in OnFindLobbiesSuccess.
        FindLobbies(100);
    }

    public void MyJoinLobby(LobbyDetails details)
    {
        JoinLobby(details, AttributeKeys, false);
    }

    public void MyLeaveLobby()
    {
        LeaveLobby();
    }

    void UpdateLobbyList()
    {

        // Destroy is deferred to the end of the frame, so childCount and the indices stay stable
        // while the old entries are cleared.
        for (int i = 0; i < lobbyListParent.transform.childCount; i++)
            Destroy(lobbyListParent.transform.GetChild(i).gameObject);

        foreach (LobbyDetails details in foundLobbies)
        {
            LobbyItemMenu go = Instantiate(lobbyItem, Vector3.zero, Quaternion.identity, lobbyListParent.transform);

            details.CopyAttributeByKey(new LobbyDetailsCopyAttributeByKeyOptions()
            {
                AttrKey = AttributeKeys[0]
            }, out Attribute lobbyNameAttribute);

            // Names over 30 characters are cut to 27, trimmed and given "...": a 35-character name
            // shows as at most 27 characters plus the dots, 30 in all.
            string realLobbyName = lobbyNameAttribute.Data.Value.AsUtf8.Length > 30 ? string.Concat(lobbyNameAttribute.Data.Value.AsUtf8.Substring(0, 27).Trim(), "...") : lobbyNameAttribute.Data.Value.AsUtf8;
            int memberCount = (int)details.GetMemberCount(new LobbyDetailsGetMemberCountOptions());
            go.UpdateData(details, AttributeKeys, realLobbyName, memberCount);
        }
    }
}
