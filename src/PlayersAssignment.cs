/*
 * Checks every Rewired player each frame for a JoinGame press and records each joiner in
 * playersMap with a join-order id and name. It switches that player's input from the Assignment
 * map category to Default and notifies the UI. A single instance is kept in the static field, and
 * PlayerCanAssign turns the Assignment maps on or off for all players.
 */
using UnityEngine;
using System.Collections.Generic;
using Rewired;

[AddComponentMenu("")]
public class PlayersAssignment : MonoBehaviour
{
    public List<PlayerMap> playersMap = new List<PlayerMap>();
    public static PlayersAssignment instance;
    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        instance = this;
    }

    private void Update()
    {
        for (int i = 0; i < ReInput.players.playerCount; i++)
        {
            if (ReInput.players.GetPlayer(i).GetButtonDown("JoinGame"))
            {
                AssignNewPlayer(i);
            }
        }
    }
    private void AssignNewPlayer(int rewiredPlayerId)
    {
        // The list size is the next zero-based id, so the third joiner gets 2 and is named
        // Player3.
        int newJoinedPlayerId = playersMap.Count;

        Player player = ReInput.players.GetPlayer(rewiredPlayerId);

        player.controllers.maps.SetMapsEnabled(false, "Assignment");
        player.controllers.maps.SetMapsEnabled(true, "Default");

        playersMap.Add(new PlayerMap(rewiredPlayerId, string.Format("Player{0}", newJoinedPlayerId + 1), newJoinedPlayerId));
        UI.instance.NotifyNewPlayer(newJoinedPlayerId);

        Debug.Log(string.Format("Added Rewired Player id {0}:{1}", newJoinedPlayerId, rewiredPlayerId));
    }

    public void PlayerCanAssign(bool value)
    {
        foreach(Player player in ReInput.players.Players)
        {
            player.controllers.maps.SetMapsEnabled(value, "Assignment");
        }
    }
}
