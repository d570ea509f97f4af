/// <summary>
/// One match as the match list shows it. maxPlayers is the lobby's eight slots.
/// </summary>
[System.Serializable]
public class MatchInfo {

    public System.Guid matchId;
    public int players;
    public int maxPlayers = 8;

}
