/// <summary>
/// A controller's player inside a match; playerId is 1-based, the lobby slot it fills.
/// </summary>
[System.Serializable]
public class SubPlayerInfo {

    public int playerId;

}
