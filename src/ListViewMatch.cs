/// <summary>
/// Holds a match's Id and its current and maximum player counts, all kept as strings.
/// </summary>
public class ListViewMatch {

    public string Id { get; set; }

    public string CurrentPlayers { get; set; }

    public string MaxPlayers { get; set; }

}
