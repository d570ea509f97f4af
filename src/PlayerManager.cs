/*
 * Registers the client that owns this object with NetworkController, then lets that client ask the
 * server to spawn player objects owned by its connection, each tagged with a match id and a
 * sequential index.
 */
using UnityEngine;
using Mirror;

public class PlayerManager : NetworkBehaviour
{
    public GameObject playerPrefab;
    public override void OnStartAuthority()
    {
        Debug.Log("DEBUG - PlayerManager - OnStartAuthority");
        NetworkController.instance.PlayerManager = this;
    }
    readonly SyncList<GameObject> playersList = new SyncList<GameObject>();
    [Command]
    public void CmdAddPlayer(System.Guid matchId)
    {
        Debug.Log("DEBUG - PlayerManager - CmdAddPlayer");
        
        GameObject player = Instantiate(playerPrefab);
        player.GetComponent<PlayerData>().playerIndex = NetworkController.instance.playerIndex;
        // Increment after assigning, so each spawned player takes the shared counter's current
        // value.
        NetworkController.instance.playerIndex++;
        player.GetComponent<NetworkMatch>().matchId = matchId;
        NetworkServer.Spawn(player, connectionToClient);
        playersList.Add(player);
        NetworkController.instance.AddSubPlayer(connectionToClient, matchId);
    }
    [Command]
    public void CmdRemovePlayer()
    {
    }
}
