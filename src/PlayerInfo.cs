using System;
using System.Collections.Generic;

/// <summary>
/// One connection in the server's view: its index, its match and the sub-players its controllers
/// added there. Sent to the clients of a match as its room.
/// </summary>
[Serializable]
public class PlayerInfo {

    public int playerIndex;
    public bool ready;
    public bool isHost;
    public Guid matchId;
    public List<SubPlayerInfo> subPlayersInfo = new List<SubPlayerInfo>();

}
