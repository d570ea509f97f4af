/// <summary>
/// Links a Rewired player id to a separate PlayerId, name and score, with Points set to zero when
/// built; PlayerController finds an entry by RewiredPlayerId and passes its PlayerId to
/// UI.ChoosenAnswer.
/// </summary>
public class PlayerMap {

    public int RewiredPlayerId { get; set; }

    public int PlayerId { get; set; }

    public string PlayerName { get; set; }

    public int Points { get; set; }

    public PlayerMap (int rewiredPlayerId, string playerName, int playerId) {

        this.RewiredPlayerId = rewiredPlayerId;
        this.PlayerName = playerName;
        this.PlayerId = playerId;
        this.Points = 0;        

    }
}
