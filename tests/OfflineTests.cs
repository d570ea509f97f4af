/*
 * Each test drives one offline game process with typed click, press and wait commands and then
 * checks the printed screen and the log.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class OfflineTests
{
    [Fact]
    public void StartShowsTheMainMenu()
    {
        using var game = new Game();
        string screen = game.Show();
        // Button names are read in screen order, so this also checks the order of the menu
        // buttons.
        Assert.Equal(new[] { "OfflineButton", "MultiplayerButton", "OptionsButton", "ExitButton" }, Regex.Matches(screen, @"Button (\w+)").Select(m => m.Groups[1].Value));
    }

    [Fact]
    public void ExitQuits()
    {
        using var game = new Game();
        game.Do("click ExitButton");
        Assert.True(game.Ended());
    }

    [Fact]
    public void ControllersJoinTheLobbyOnceEachAndOnlyThere()
    {
        using var game = new Game();
        // Controller 2 presses before the lobby opens and controller 1 presses twice, yet the
        // screen must show exactly two joined players and an empty third slot, and controller 0's
        // Option1 press in the lobby must be logged.
        game.Do("press 2 JoinGame", "click OfflineButton", "press 1 JoinGame", "press 0 JoinGame", "press 1 JoinGame", "press 0 Option1");
        string screen = game.Show();
        Assert.Contains("Player1Label: Player 1 conectado", screen);
        Assert.Contains("Player2Label: Player 2 conectado", screen);
        Assert.Contains("Player3Label: Vazio", screen);
        Assert.DoesNotContain("ReadyButton", screen);
        // The trailing newline tells an enabled StartButton apart from one printed with
        // [disabled].
        Assert.Contains("Button StartButton: Iniciar\n", screen);
        Assert.Contains("Botão Y pressionado no player: Player0", game.Log);
    }

    [Fact]
    public void LobbyExitGoesBackToTheMainMenu()
    {
        using var game = new Game();
        game.Do("click OfflineButton", "click ExitButton");
        Assert.Contains("OfflineButton", game.Show());
    }

    [Fact]
    public void StartingShowsAQuestionAndARankingLinePerPlayer()
    {
        using var game = new Game();
        game.Do("click OfflineButton", "press 0 JoinGame", "press 5 JoinGame", "click StartButton");
        string screen = game.Show();
        Assert.Matches(@"LabelQuestion: .+\?\nLabel Answer1: Y: .+\nLabel Answer2: X: .+\nLabel Answer3: B: .+\nLabel Answer4: A: .+", screen);
        Assert.Equal(2, Regex.Matches(screen, "RankingTop").Count);
    }

    [Fact]
    public void TheFirstAnswerCountsForTheControllerThatPressed()
    {
        using var game = new Game();
        game.Do("click OfflineButton", "press 1 JoinGame", "press 0 JoinGame", "click StartButton", "press 1 Option2", "press 0 Option1");
        string screen = game.Show();
        // Whether Player1's answer is right varies, so both outcomes are checked: right gives 500
        // and one green; wrong gives -250, ranks Player1 below Player2's 0 and shows one red
        // beside the green right answer. Controller 0's later Option1 press scores nothing, so
        // Player2 stays at 0.
        bool right = screen.Contains("(Player1) [green]");
        Assert.Matches(@"Answer2: X: .* \(Player1\) \[(green|red)\]", screen);
        Assert.Single(Regex.Matches(screen, @"\[green\]"));
        Assert.Equal(right ? 0 : 1, Regex.Matches(screen, @"\[red\]").Count);
        Assert.Contains(right ? "RankingTop1: Player1: 500 pontos\nLabel RankingTop2: Player2: 0 pontos" : "RankingTop1: Player2: 0 pontos\nLabel RankingTop2: Player1: -250 pontos", screen);
        // After 3.5 seconds all four answers must be white again, with no player marks.
        game.Do("wait 3.5");
        screen = game.Show();
        Assert.Equal(4, Regex.Matches(screen, @"Answer\d: .* \[white\]").Count);
        Assert.DoesNotContain("(Player", screen);
    }

    [Fact]
    public void ButtonsPlayTheirSounds()
    {
        using var game = new Game();
        game.Do("click OfflineButton");
        game.Show();
        Assert.Contains("Sound: hover\nChangeScreen: Offline\nSound: click", game.Log);
    }
}
