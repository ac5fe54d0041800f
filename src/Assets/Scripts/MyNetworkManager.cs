/*
 * Runs a Mirror room on the server: it records each connecting client's id and drops it again on
 * disconnect. When StartGame is called with every player ready, it changes to the gameplay scene,
 * shuffles the ids and splits them into props and hunters. PlayerMovement reads the Hunters list
 * to decide a player's role. The cursor is freed in the lobby scene and locked in the game scene.
 */
using System.Collections.Generic;
using System.Linq;
using Mirror;
using UnityEngine;


public class MyNetworkManager : NetworkRoomManager
{
    List<int> playersConn = new List<int>();

    public List<int> PlayersConn { get => playersConn; }
    public List<int> Props { get => props; }
    public List<int> Hunters { get => hunters; }

    private List<int> props = new List<int>();
    private List<int> hunters = new List<int>();

    /// <summary>
    /// An empty body replaces the base behaviour, so reaching all-ready does not change scene by
    /// itself; only StartGame does.
    /// </summary>
    public override void OnRoomServerPlayersReady()
    {
        
    }

    public override void OnRoomServerSceneChanged(string sceneName)
    {
        base.OnRoomServerSceneChanged(sceneName);

        switch (sceneName)
        {
            case "Lobby":
                Cursor.lockState = CursorLockMode.None;
                break;
            case "Game":
                Cursor.lockState = CursorLockMode.Locked;
                break;
        }
    }

    public override void OnServerConnect(NetworkConnectionToClient conn)
    {
        // The id is recorded before the base handling runs, so it is in the list from the first
        // moment of the connection.
        AddConnectionIDToList(conn.connectionId);

        base.OnServerConnect(conn);
    }

    public override void OnServerDisconnect(NetworkConnectionToClient conn)
    {
        // Only playersConn loses the id; props and hunters keep whatever they held.
        playersConn.Remove(conn.connectionId);

        base.OnServerDisconnect(conn);
    }

    /*
     * FUNCTIONS
     */

    [ContextMenu("StartGame")]
    public void StartGame()
    {
        if (!allPlayersReady)
            return;

        // The groups are built right after the scene change is requested, on the list as it stands
        // at that moment.
        ServerChangeScene(GameplayScene);
        ShuffleList();

        CreateGroups();
    }

    [Server]
    private void AddConnectionIDToList(int connId)
    {
        // Returns with a warning when no server is running, so the list is only filled on the
        // server.
        if (!NetworkServer.active)
        {
            Debug.LogWarning("[Server] function 'System.Void MyNetworkManager::AddConnectionIDToList(System.Int32)' called when server was not active");
            return;
        }
        playersConn.Add(connId);
    }

    [Server]
    private void ShuffleList()
    {
        if (!NetworkServer.active)
        {
            Debug.LogWarning("[Server] function 'System.Void MyNetworkManager::ShuffleList()' called when server was not active");
            return;
        }
        playersConn.Shuffle();

        //Debug
        string debugList = string.Empty;
        foreach (var x in playersConn)
        {
            debugList += $"{x}, ";
        }
        Debug.Log(debugList);
    }

    [Server]
    private void CreateGroups()
    {
        if (!NetworkServer.active)
        {
            Debug.LogWarning("[Server] function 'System.Void MyNetworkManager::CreateGroups()' called when server was not active");
            return;
        }
        List<List<int>> partitions = new List<List<int>>();

        // With zero or one player no split is made: the single partition is the playersConn list
        // object itself, so props then refers to that same list.
        if (playersConn.Count > 1)
            partitions = playersConn.partition(1);
        else
            partitions.Add(playersConn);

        props = partitions[0];

        //Debug
        string debugProps = "Props: ";
        foreach (var x in partitions[0])
        {
            debugProps += $"{x}, ";
        }
        Debug.Log(debugProps);

        // When there is only one partition, hunters is left unchanged from its previous value.
        if (partitions.Count > 1)
        {
            hunters = partitions[1];

            //Debug
            string debugHunters = "Hunters: ";
            foreach (var x in partitions[1])
            {
                debugHunters += $"{x}, ";
            }
            Debug.Log(debugHunters);
        }
        else
        {
            Debug.Log("No Hunters");
        }
    }
}
