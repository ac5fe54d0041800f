/*
 * A row of the lobby list: UpdateData keeps the lobby's details and shows its name and member
 * count, and JoinLobby hands those details to the scene's MenuController.
 */
using Epic.OnlineServices.Lobby;
using TMPro;
using UnityEngine;

public class LobbyItemMenu : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI lobbyNameText;
	[SerializeField]
	private TextMeshProUGUI memberCountText;

	private LobbyDetails details;

	public void UpdateData(LobbyDetails lobbyDetails, string[] attributeKeys, string lobbyName, int memberCount)
	{
		details = lobbyDetails;
		lobbyNameText.text = lobbyName;
		memberCountText.text = memberCount.ToString();
	}

	// The Join button
	public void JoinLobby()
	{
		FindObjectOfType<MenuController>().MyJoinLobby(details);
	}
}
