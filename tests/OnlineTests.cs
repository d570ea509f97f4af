/*
 * Runs the networked game across separate processes: each test starts a dedicated server on a free
 * port plus two clients, host and guest, and adds more clients where needed. Dispose kills every
 * process. The tests act through typed commands and wait with Until for other processes to catch
 * up, because updates arrive over the network.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class OnlineTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own port and its own
    /// processes.
    /// </summary>
    readonly string port = Game.FreePort().ToString();
    readonly Game server, host, guest;
    readonly List<Game> clients = new List<Game>();

    public OnlineTests()
    {
        server = new Game("server", "--port", port);
        // Waiting for the server's first screen keeps the clients from connecting before the
        // server is running.
        server.Show();
        host = Client();
        guest = Client();
    }

    Game Client()
    {
        clients.Add(new Game("--port", port));
        return clients[^1];
    }

    public void Dispose() => clients.Append(server).ToList().ForEach(game => game.Dispose());

    static void Create(Game game)
    {
        game.Do("click MultiplayerButton");
        // Row0: appears as soon as the match list is shown, even when there are no matches.
        game.Until("Row0:");
        game.Do("click CreateButton");
        game.Until("ReadyButton");
    }

    /// <summary>The host creates a match and the guest joins it from the list.</summary>
    void Lobby()
    {
        Create(host);
        guest.Do("click MultiplayerButton");
        guest.Until("| 1 | 8");
        guest.Do("select 0", "click EnterButton");
        guest.Until("ReadyButton");
    }

    [Fact]
    public void TheListOpensEmptyAndBackGoesToTheMainMenu()
    {
        host.Do("click MultiplayerButton");
        Assert.Contains("Button EnterButton: Entrar [disabled]", host.Until("Row0: Não há partidas criadas no momento |  |"));
        // Entering with the empty-list row selected must leave the host on the list.
        host.Do("select 0", "click EnterButton", "wait 0.5");
        Assert.Contains("CreateButton", host.Show());
        host.Do("click BackButton");
        host.Until("OfflineButton");
    }

    [Fact]
    public void TheHostCreatesAndTheGuestJoins()
    {
        Lobby();
        Assert.Contains("Button StartButton: Iniciar [disabled]", host.Show());
        // Only the host's lobby shows a StartButton.
        Assert.DoesNotContain("StartButton", guest.Show());
    }

    [Fact]
    public void PlayersAddedAndReadinessReachEveryone()
    {
        Lobby();
        host.Do("press 0 JoinGame");
        guest.Until("Player 1 conectado");
        guest.Do("press 2 JoinGame");
        host.Until("Player 1 conectado", "Player 2 conectado");
        host.Do("click ReadyButton");
        // With only the host ready, Start stays disabled; the newline in the final wait means
        // Start has become enabled.
        Assert.Contains("Button StartButton: Iniciar [disabled]", host.Until("Desaprontar"));
        guest.Do("click ReadyButton");
        guest.Until("Desaprontar");
        host.Until("Button StartButton: Iniciar\n");
    }

    [Fact]
    public void EveryoneSeesTheSameQuestionAndTheFirstAnswer()
    {
        Lobby();
        host.Do("press 0 JoinGame");
        guest.Until("Player 1 conectado");
        guest.Do("press 2 JoinGame", "click ReadyButton");
        host.Do("click ReadyButton");
        host.Until("Player 2 conectado", "Button StartButton: Iniciar\n");
        host.Do("click StartButton");
        string question = host.Until("Answer1: Y:");
        Assert.Equal(2, Regex.Matches(question, "RankingTop").Count);
        // Both clients must print the same question screen, answers and ranking included.
        Assert.Equal(question, guest.Until("Answer1: Y:"));

        guest.Do("press 2 Option1");
        string answered = guest.Until("(Player2)");
        // The host answers after the guest, so both screens must keep the guest's (Player2) mark.
        host.Do("press 0 Option2", "wait 0.5");
        Assert.Equal(answered, host.Until("(Player2)"));
        Assert.Matches(@"RankingTop\d: Player2: (500|-250) pontos", answered);
        // Waiting for a white answer right before Answer2 waits for the round to reset, after
        // which all four answers must be white.
        Assert.Equal(4, Regex.Matches(host.Until("[white]\nLabel Answer2"), @"\[white\]").Count);
        Assert.Equal(host.Show(), guest.Show());
    }

    [Fact]
    public void ACancelledOrStartedMatchJoinsNobody()
    {
        Game other = Client();
        Create(other);
        Create(host);
        guest.Do("click MultiplayerButton");
        guest.Until("Row1:");
        guest.Do("select 1");
        host.Do("click ExitButton");
        host.Until("Row0:");
        host.Do("click CreateButton", "wait 0.5");
        guest.Do("wait 0.5");
        guest.Until("Row1:");
        guest.Do("click EnterButton", "select 0");
        other.Do("click ReadyButton");
        other.Until("Button StartButton: Iniciar\n");
        other.Do("click StartButton");
        other.Until("LabelQuestion");
        // The guest tries to enter the started match and must stay on the list, which now shows a
        // single row.
        guest.Do("click EnterButton", "wait 0.5");
        Assert.DoesNotContain("Row1", guest.Until("CreateButton", "Row0:"));
    }

    [Fact]
    public void AFullMatchJoinsNobody()
    {
        Lobby();
        Game[] others = { Client(), Client(), Client(), Client(), Client(), Client(), Client() };
        foreach (Game other in others)
        {
            other.Do("click MultiplayerButton");
            other.Until("| 8");
            other.Do("select 0", "click EnterButton", "wait 0.5");
            // Host and guest plus others[0] to others[5] make eight players, so only others[6]
            // must be sent back to the list screen.
            other.Until(other == others[6] ? "CreateButton" : "ReadyButton");
        }
    }

    [Fact]
    public void AGuestLeavesAndTheHostCancelsForAll()
    {
        Lobby();
        guest.Do("click ExitButton");
        guest.Until("| 1 | 8");
        // A guest leaving does not close the lobby for the host.
        Assert.Contains("ReadyButton", host.Show());
        guest.Do("select 0", "click EnterButton");
        guest.Until("ReadyButton");
        host.Do("click ExitButton");
        host.Until("Row0: Não há");
        guest.Until("Row0: Não há");
    }

    [Fact]
    public void LostConnectionsEndTheirMatchAndClientsGoBackToTheMenu()
    {
        Lobby();
        // Killing the host drops its connection, and the server must end its match; killing the
        // server then sends the guest back to the main menu.
        host.Dispose();
        guest.Until("Row0: Não há");
        server.Dispose();
        guest.Until("OfflineButton");
    }
}
