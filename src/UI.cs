/*
 * Drives a quiz game's menus from one UI Toolkit document. Four containers are shown or hidden
 * according to a screen name kept in currentScreen, and clicks are routed by that screen plus the
 * clicked button's name. In the offline flow the lobby fills player slots locally; OfflineMatch
 * then loads questions, renders one, scores the first answer through ChoosenAnswer, re-sorts the
 * ranking and schedules the next question three seconds later. In the multiplayer flow clicks
 * become NetworkController requests, while RefreshMatchList and UpdateRoom redraw the match list
 * and lobby from match and player data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mirror;
using UnityEngine;
using UnityEngine.UIElements;

public class UI : MonoBehaviour
{
    /// <summary>
    /// Screen names the code acts on are MainMenu, Offline, Multiplayer, Online, OfflineMatch and
    /// OnlineMatch. The default makes OnEnable open the main menu.
    /// </summary>
    [HideInInspector] public string currentScreen = "MainMenu";
    public static UI instance;
    public Question currentQuestion;
    /// <summary>
    /// Row data for the matches list view. The same list object is handed to itemsSource, so the
    /// column binders index into it directly.
    /// </summary>
    [HideInInspector] List<ListViewMatch> matchesListViewData = new List<ListViewMatch>();

    /// <summary>
    /// Both score deltas are applied per answered question, so a player's Points can go below zero.
    /// For example, one wrong answer from 0 gives -250.
    /// </summary>
    private int pointsToCorrectAnswer = 500;
    private int pointsToWrongAnswer = -250;

    /// <summary>
    /// Gate that lets only the first answer per question count. RenderQuestion opens it and
    /// ChoosenAnswer closes it before scoring.
    /// </summary>
    private bool acceptingAnswers = false;

    /// <summary>
    /// Holds either the Id string of a list row that parsed as a Guid or an empty string. It is the
    /// value sent on join.
    /// </summary>
    [HideInInspector] string selectedMatch = string.Empty;

    public AudioClip hoverSound;
    public AudioClip clickSound;

    private AudioSource audioSource;

    private VisualElement root;
    private VisualElement mainContainer;
    private VisualElement lobbyContainer;
    private VisualElement multiplayerContainer;
    private VisualElement matchContainer;

    private MultiColumnListView matchesListView;

    void Awake()
    {
        // A second UI object destroys itself and returns before touching instance, so the first
        // one stays registered.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;

        DontDestroyOnLoad(gameObject);
    }

    void OnEnable()
    {
        // May be null if the object has no AudioSource; PlaySound checks for that.
        audioSource = GetComponent<AudioSource>();

        // Must run before RegisterCallbacks and ChangeScreen, since both read the container fields
        // it fills.
        ConfigureUIComponents();
        RegisterCallbacks();

        ChangeScreen(currentScreen);
    }

    void Start()
    {
        Application.targetFrameRate = 60;
    }

    public void RenderQuestion()
    {
        // Expects currentQuestion to have at least four options, read from indexes 0 to 3. Labels
        // Answer1 to Answer4 get the prefixes Y, X, B and A in that order.
        matchContainer.Q<Label>("LabelQuestion").text = currentQuestion.QuestionText;

        matchContainer.Q<Label>("Answer1").text = "Y: " + currentQuestion.Options[0].OptionText;
        // Resetting to white undoes the green or red that ChoosenAnswer left on the previous
        // question.
        matchContainer.Q<Label>("Answer1").style.color = new StyleColor(Color.white);

        matchContainer.Q<Label>("Answer2").text = "X: " + currentQuestion.Options[1].OptionText;
        matchContainer.Q<Label>("Answer2").style.color = new StyleColor(Color.white);

        matchContainer.Q<Label>("Answer3").text = "B: " + currentQuestion.Options[2].OptionText;
        matchContainer.Q<Label>("Answer3").style.color = new StyleColor(Color.white);

        matchContainer.Q<Label>("Answer4").text = "A: " + currentQuestion.Options[3].OptionText;
        matchContainer.Q<Label>("Answer4").style.color = new StyleColor(Color.white);

        // Answers are accepted only after the new question is on screen.
        acceptingAnswers = true;
    }

    public void NotifyNewPlayer(int playerId)
    {
        // Any other screen ignores the new player.
        if (currentScreen.Equals("Offline"))
        {
            PopulePlayerSlot(playerId);
        }
        else if (currentScreen.Equals("Online"))
        {
            NetworkController.instance.PlayerManager.CmdAddPlayer(NetworkController.instance.matchId);
        }
    }

    /// <summary>
    /// Maps a zero-based id to a one-based slot, so id 0 fills Player1 and id 7 fills Player8. Ids
    /// outside 0 to 7 change nothing.
    /// </summary>
    void PopulePlayerSlot(int playerId)
    {
        if (playerId == 0)
        {
            lobbyContainer.Q<VisualElement>("Player1").Q<Label>("Player1Label").text = "Player 1 conectado";
        }
        else if (playerId == 1)
        {
            lobbyContainer.Q<VisualElement>("Player2").Q<Label>("Player2Label").text = "Player 2 conectado";
        }
        else if (playerId == 2)
        {
            lobbyContainer.Q<VisualElement>("Player3").Q<Label>("Player3Label").text = "Player 3 conectado";
        }
        else if (playerId == 3)
        {
            lobbyContainer.Q<VisualElement>("Player4").Q<Label>("Player4Label").text = "Player 4 conectado";
        }
        else if (playerId == 4)
        {
            lobbyContainer.Q<VisualElement>("Player5").Q<Label>("Player5Label").text = "Player 5 conectado";
        }
        else if (playerId == 5)
        {
            lobbyContainer.Q<VisualElement>("Player6").Q<Label>("Player6Label").text = "Player 6 conectado";
        }
        else if (playerId == 6)
        {
            lobbyContainer.Q<VisualElement>("Player7").Q<Label>("Player7Label").text = "Player 7 conectado";
        }
        else if (playerId == 7)
        {
            lobbyContainer.Q<VisualElement>("Player8").Q<Label>("Player8Label").text = "Player 8 conectado";
        }
    }

    /// <summary>
    /// optionId and CorrectOption are one-based (1 to 4) and map to Answer1 to Answer4 and
    /// Options[0] to Options[3].
    /// </summary>
    public void ChoosenAnswer(int playerId, int optionId)
    {
        if (acceptingAnswers)
        {
            // Closed before any scoring, so answers from other players arriving before the next
            // RenderQuestion are dropped.
            acceptingAnswers = false;

            bool correct = currentQuestion.CorrectOption.Equals(optionId);

            // Relies on playerId being present in PlayersAssignment's playersMap, since the
            // player's name and Points are used below.
            PlayerMap player = PlayersAssignment.instance.playersMap.FirstOrDefault(player => player.PlayerId.Equals(playerId));

            // The correct option is always highlighted green. It also carries the answering
            // player's name only when that player chose it.
            if (currentQuestion.CorrectOption.Equals(1))
            {
                Label label = matchContainer.Q<Label>("Answer1");

                if (correct)
                {
                    label.text = "Y: " + currentQuestion.Options[0].OptionText + " (" + player.PlayerName + ")";
                }
                label.style.color = new StyleColor(Color.green);
            }
            else if (currentQuestion.CorrectOption.Equals(2))
            {
                Label label = matchContainer.Q<Label>("Answer2");
                if (correct)
                {
                    label.text = "X: " + currentQuestion.Options[1].OptionText + " (" + player.PlayerName + ")";
                }
                label.style.color = new StyleColor(Color.green);
            }
            else if (currentQuestion.CorrectOption.Equals(3))
            {
                Label label = matchContainer.Q<Label>("Answer3");
                if (correct)
                {
                    label.text = "B: " + currentQuestion.Options[2].OptionText + " (" + player.PlayerName + ")";
                }
                label.style.color = new StyleColor(Color.green);
            }
            else if (currentQuestion.CorrectOption.Equals(4))
            {
                Label label = matchContainer.Q<Label>("Answer4");
                if (correct)
                {
                    label.text = "A: " + currentQuestion.Options[3].OptionText + " (" + player.PlayerName + ")";
                }
                label.style.color = new StyleColor(Color.green);
            }

            // On a wrong answer the chosen option is also labelled with the player's name and
            // turned red. The player then loses 250 instead of gaining 500.
            if (!correct)
            {
                if (optionId.Equals(1))
                {
                    Label label = matchContainer.Q<Label>("Answer1");
                    label.text = "Y: " + currentQuestion.Options[0].OptionText + " (" + player.PlayerName + ")";
                    if (!correct)
                    {
                        label.style.color = new StyleColor(Color.red);
                    }

                }
                else if (optionId.Equals(2))
                {
                    Label label = matchContainer.Q<Label>("Answer2");
                    label.text = "X: " + currentQuestion.Options[1].OptionText + " (" + player.PlayerName + ")";
                    if (!correct)
                    {
                        label.style.color = new StyleColor(Color.red);
                    }
                }
                else if (optionId.Equals(3))
                {
                    Label label = matchContainer.Q<Label>("Answer3");
                    label.text = "B: " + currentQuestion.Options[2].OptionText + " (" + player.PlayerName + ")";
                    if (!correct)
                    {
                        label.style.color = new StyleColor(Color.red);
                    }
                }
                else if (optionId.Equals(4))
                {
                    Label label = matchContainer.Q<Label>("Answer4");
                    label.text = "A: " + currentQuestion.Options[3].OptionText + " (" + player.PlayerName + ")";
                    if (!correct)
                    {
                        label.style.color = new StyleColor(Color.red);
                    }
                }
                player.Points += pointsToWrongAnswer;
            }
            else
            {
                player.Points += pointsToCorrectAnswer;
            }

            Debug.Log($"PlayerId: {playerId}");
            Debug.Log($"Player detectado: {player.RewiredPlayerId}={player.PlayerId}={player.PlayerName}={player.Points}");

            UpdatePlayersPoints();

        }
    }

    public void UpdatePlayersPoints()
    {
        // OrderByDescending is a stable sort, so players tied on points keep their playersMap
        // order.
        List<PlayerMap> playersSorted = PlayersAssignment.instance.playersMap.OrderByDescending(player => player.Points).ToList();

        for (int i = 0; i < playersSorted.Count; i++)
        {
            // The i-th best player goes to label RankingTop(i+1). GetLabelRanking covers only the
            // first eight positions.
            GetLabelRanking(i).text = $"{playersSorted[i].PlayerName}: {playersSorted[i].Points} pontos";
        }

        if (currentScreen.Equals("OfflineMatch"))
        {
            // The next question is assigned at once, but it is drawn after three seconds.
            // acceptingAnswers stays false until then, so the old question stays visible and
            // cannot be answered again.
            this.currentQuestion = QuestionsService.GetRandomQuestion();
            Invoke("RenderQuestion", 3f);
        }
    }

    void ConfigureUIComponents()
    {
        // Each element below is found by name in the document's UXML, so renaming an element there
        // breaks the lookup.
        root = GetComponent<UIDocument>().rootVisualElement;

        mainContainer = root.Q<VisualElement>("MainContainer");
        lobbyContainer = root.Q<VisualElement>("LobbyContainer");
        multiplayerContainer = root.Q<VisualElement>("MultiplayerContainer");
        matchContainer = root.Q<VisualElement>("MatchContainer");

        matchesListView = multiplayerContainer.Q<MultiColumnListView>("MatchesListView");
        InitializeListView();
    }

    void InitializeListView()
    {
        // Binds the three columns to Id, CurrentPlayers and MaxPlayers of the row at the same
        // index. The cells are cast to Label.
        matchesListView.columns[0].bindCell = (VisualElement cell, int index) => (cell as Label).text = matchesListViewData[index].Id;
        matchesListView.columns[1].bindCell = (VisualElement cell, int index) => (cell as Label).text = matchesListViewData[index].CurrentPlayers;
        matchesListView.columns[2].bindCell = (VisualElement cell, int index) => (cell as Label).text = matchesListViewData[index].MaxPlayers;
    }

    void RegisterCallbacks()
    {
        // Lobby and main menu both have an element named ExitButton. ButtonClickEvent tells them
        // apart only by currentScreen.
        ConfigureButton(mainContainer.Q<Button>("OfflineButton"));
        ConfigureButton(mainContainer.Q<Button>("MultiplayerButton"));
        ConfigureButton(mainContainer.Q<Button>("OptionsButton"));
        ConfigureButton(mainContainer.Q<Button>("ExitButton"));

        ConfigureButton(lobbyContainer.Q<Button>("ReadyButton"));
        ConfigureButton(lobbyContainer.Q<Button>("StartButton"));
        ConfigureButton(lobbyContainer.Q<Button>("ExitButton"));

        ConfigureButton(multiplayerContainer.Q<Button>("EnterButton"));
        ConfigureButton(multiplayerContainer.Q<Button>("CreateButton"));
        ConfigureButton(multiplayerContainer.Q<Button>("BackButton"));

        ConfigureListView(matchesListView);
    }

    void ConfigureButton(Button button)
    {
        // The click handler receives the element's name, which is the key ButtonClickEvent
        // dispatches on.
        button.RegisterCallback<ClickEvent>(ev => ButtonClickEvent(button.name));
        button.RegisterCallback<PointerEnterEvent>(ev => ButtonHoverEvent());
    }

    void ConfigureListView(MultiColumnListView listView)
    {
        // Registers on the matchesListView field rather than on the listView argument.
        matchesListView.RegisterCallback<ClickEvent>(ListViewClickEvent);
    }

    void ListViewClickEvent(ClickEvent clickEvent)
    {
        ListViewMatch selectedMatch = matchesListView.selectedItem as ListViewMatch;

        // The placeholder row shown for an empty list has non-Guid text as its Id. Clicking it
        // therefore clears the selection and disables Enter.
        if (selectedMatch != null && Guid.TryParse(selectedMatch.Id, out _))
        {
            this.selectedMatch = selectedMatch.Id;
            multiplayerContainer.Q<Button>("EnterButton").SetEnabled(true);
        }
        else
        {
            this.selectedMatch = string.Empty;
            multiplayerContainer.Q<Button>("EnterButton").SetEnabled(false);
        }
    }

    /// <summary>
    /// Dispatches on the current screen first, then on the button name. A name with no branch for
    /// the current screen does nothing, but still plays the click sound.
    /// </summary>
    void ButtonClickEvent(string buttonName)
    {
        if (currentScreen.Equals("MainMenu"))
        {
            if (buttonName.Equals("OfflineButton"))
            {
                ChangeScreen("Offline");
            }
            else if (buttonName.Equals("MultiplayerButton"))
            {
                ChangeScreen("Multiplayer");
            }
            else if (buttonName.Equals("OptionsButton"))
            {

            }
            else if (buttonName.Equals("ExitButton"))
            {
                Application.Quit();
            }
        }
        else if (currentScreen.Equals("Offline"))
        {
            if (buttonName.Equals("StartButton"))
            {
                ChangeScreen("OfflineMatch");
            }
            else if (buttonName.Equals("ExitButton"))
            {
                ChangeScreen("MainMenu");
            }
        }
        else if (currentScreen.Equals("Multiplayer"))
        {
            if (buttonName.Equals("EnterButton"))
            {
                // Enter is enabled only after a row with a Guid Id was selected, so this normally
                // sends a match id string.
                NetworkController.instance.RequestJoinMatch(selectedMatch);
            }
            else if (buttonName.Equals("CreateButton"))
            {
                NetworkController.instance.RequestCreateMatch();
            }
            else if (buttonName.Equals("BackButton"))
            {
                ChangeScreen("MainMenu");
            }
        }
        else if (currentScreen.Equals("Online"))
        {
            if (buttonName.Equals("ReadyButton"))
            {
                NetworkController.instance.RequestReadyChange();
            }
            else if (buttonName.Equals("StartButton"))
            {
                NetworkController.instance.RequestStartMatch();
            }
            else if (buttonName.Equals("ExitButton"))
            {
                // The host cancels the whole match; any other client only leaves it.
                if(NetworkController.instance.isHost)
                {
                    NetworkController.instance.RequestCancelMatch();
                }
                else
                {
                    NetworkController.instance.RequestLeaveMatch();
                }
            }
        }
        else if (currentScreen.Equals("OfflineMatch"))
        {
        }

        PlaySound(clickSound);
    }

    /// <summary>
    /// isHost matters only for the Online screen, where it decides whether Start is shown.
    /// </summary>
    public void ChangeScreen(string screen, bool isHost = false)
    {
        Debug.Log("ChangeScreen: " + screen);

        // All four containers are hidden first so exactly one is visible afterwards. An
        // unrecognised screen name leaves them all hidden but is still stored in currentScreen.
        mainContainer.style.display = DisplayStyle.None;
        lobbyContainer.style.display = DisplayStyle.None;
        multiplayerContainer.style.display = DisplayStyle.None;
        matchContainer.style.display = DisplayStyle.None;

        if (screen.Equals("MainMenu"))
        {
            mainContainer.style.display = DisplayStyle.Flex;
        }
        else if (screen.Equals("Offline"))
        {
            // Offline and Online share the lobby container. Offline hides Ready and enables Start
            // at once, because there is no ready check.
            lobbyContainer.Q<Button>("ReadyButton").style.display = DisplayStyle.None;
            lobbyContainer.Q<Button>("ExitButton").style.display = DisplayStyle.Flex;
            lobbyContainer.Q<Button>("StartButton").style.display = DisplayStyle.Flex;
            lobbyContainer.Q<Button>("StartButton").SetEnabled(true);

            lobbyContainer.style.display = DisplayStyle.Flex;

            PlayersAssignment.instance.PlayerCanAssign(true);
        }
        else if (screen.Equals("Multiplayer"))
        {
            multiplayerContainer.style.display = DisplayStyle.Flex;
            // A connection is started only if the Mirror client is not already active, so
            // returning to this screen does not reconnect.
            if(!NetworkClient.active)
            {
                MatchNetworkManager.instance.StartConnect();
            }
        }
        else if (screen.Equals("Online"))
        {
            lobbyContainer.Q<Button>("ReadyButton").style.display = DisplayStyle.Flex;
            lobbyContainer.Q<Button>("ExitButton").style.display = DisplayStyle.Flex;
            lobbyContainer.Q<Button>("StartButton").style.display = isHost ? DisplayStyle.Flex : DisplayStyle.None;
            lobbyContainer.style.display = DisplayStyle.Flex;

            PlayersAssignment.instance.PlayerCanAssign(true);
        }
        else if (screen.Equals("OfflineMatch") || screen.Equals("OnlineMatch"))
        {
            // Player assignment is on in both lobbies and switched off for the duration of a
            // match.
            PlayersAssignment.instance.PlayerCanAssign(false);

            if (screen.Equals("OfflineMatch"))
            {
                // Questions are loaded here and a first one is shown immediately. For OnlineMatch
                // no question is set in this method.
                QuestionsService.ReadData();
                this.currentQuestion = QuestionsService.GetRandomQuestion();
                RenderQuestion();
            }

            matchContainer.style.display = DisplayStyle.Flex;

            Label rankingTop1, rankingTop2, rankingTop3, rankingTop4, rankingTop5, rankingTop6, rankingTop7, rankingTop8;

            rankingTop1 = matchContainer.Q<Label>("RankingTop1");
            rankingTop2 = matchContainer.Q<Label>("RankingTop2");
            rankingTop3 = matchContainer.Q<Label>("RankingTop3");
            rankingTop4 = matchContainer.Q<Label>("RankingTop4");
            rankingTop5 = matchContainer.Q<Label>("RankingTop5");
            rankingTop6 = matchContainer.Q<Label>("RankingTop6");
            rankingTop7 = matchContainer.Q<Label>("RankingTop7");
            rankingTop8 = matchContainer.Q<Label>("RankingTop8");

            // All eight ranking rows are hidden, then the first playersCount of them are shown
            // again.
            rankingTop1.style.display = DisplayStyle.None;
            rankingTop2.style.display = DisplayStyle.None;
            rankingTop3.style.display = DisplayStyle.None;
            rankingTop4.style.display = DisplayStyle.None;
            rankingTop5.style.display = DisplayStyle.None;
            rankingTop6.style.display = DisplayStyle.None;
            rankingTop7.style.display = DisplayStyle.None;
            rankingTop8.style.display = DisplayStyle.None;

            int playersCount;

            if (!screen.Equals("OfflineMatch"))
            {
                // Online, the count is all sub-players across clients, skipping clients whose
                // subPlayersInfo is null. For example, clients with 2, 3 and null sub-players give
                // 5 rows.
                playersCount = NetworkController.instance.clientPlayersInfos.Where(player => player.subPlayersInfo != null).SelectMany(player => player.subPlayersInfo).Count();
            }
            else
            {
                playersCount = PlayersAssignment.instance.playersMap.Count;
            }

            if (playersCount >= 1)
            {
                rankingTop1.style.display = DisplayStyle.Flex;
            }
            if (playersCount >= 2)
            {
                rankingTop2.style.display = DisplayStyle.Flex;
            }
            if (playersCount >= 3)
            {
                rankingTop3.style.display = DisplayStyle.Flex;
            }
            if (playersCount >= 4)
            {
                rankingTop4.style.display = DisplayStyle.Flex;
            }
            if (playersCount >= 5)
            {
                rankingTop5.style.display = DisplayStyle.Flex;
            }
            if (playersCount >= 6)
            {
                rankingTop6.style.display = DisplayStyle.Flex;
            }
            if (playersCount >= 7)
            {
                rankingTop7.style.display = DisplayStyle.Flex;
            }
            if (playersCount >= 8)
            {
                rankingTop8.style.display = DisplayStyle.Flex;
            }
        }

        // Set last, so calls made above, such as RenderQuestion, still see the previous screen
        // name.
        currentScreen = screen;
    }

    public void UpdateRoom()
    {
        Debug.Log($"Eu: {NetworkController.instance.playerIndex}");
        for (int slot = 1; slot <= 8; slot++)
        {
            // Every slot is cleared first, so players who left do not linger in the lobby.
            lobbyContainer.Q<Label>($"Player{slot}Label").text = "Vazio";
        }
        foreach (PlayerInfo player in NetworkController.instance.clientPlayersInfos)
        {
            Debug.Log($"Player {player.playerIndex}: {player.ready}");

            if (player.subPlayersInfo != null)
            {
                foreach (SubPlayerInfo subPlayer in player.subPlayersInfo)
                {
                    Debug.Log($"subPlayer {subPlayer.playerId}");
                    // Sub-player ids are one-based here, so id 1 fills Player1 through
                    // PopulePlayerSlot's zero-based mapping.
                    PopulePlayerSlot(subPlayer.playerId - 1);
                }
            }

            // Only the local client's entry sets the Ready button text, which toggles between
            // ready and not ready.
            if (player.playerIndex.Equals(NetworkController.instance.playerIndex))
            {
                lobbyContainer.Q<Button>("ReadyButton").text = player.ready ? "Desaprontar" : "Pronto";
            }
        }

        // All returns true for an empty list, so a host with no client entries would get Start
        // enabled.
        bool allPlayersReady = NetworkController.instance.clientPlayersInfos.All(player => player.ready);

        if (NetworkController.instance.isHost)
        {
            lobbyContainer.Q<Button>("StartButton").SetEnabled(allPlayersReady);
        }
    }

    public void RefreshMatchList(Dictionary<Guid, MatchInfo> openMatches)
    {
        matchesListViewData.Clear();

        if (openMatches.Count.Equals(0))
        {
            // A placeholder row is added so the table shows a message. Its Id is not a Guid and
            // cannot be joined.
            matchesListViewData.Add(new ListViewMatch
            {
                Id = "Não há partidas criadas no momento",
                CurrentPlayers = string.Empty,
                MaxPlayers = string.Empty
            });
        }
        else
        {
            foreach (var match in openMatches.Values)
            {
                matchesListViewData.Add(new ListViewMatch
                {
                    Id = match.matchId.ToString(),
                    CurrentPlayers = match.players.ToString(),
                    MaxPlayers = match.maxPlayers.ToString()
                });
            }
        }

        // Uma seleção cuja partida saiu da lista não entra mais
        if (!openMatches.Keys.Any(id => id.ToString().Equals(selectedMatch)))
        {
            selectedMatch = string.Empty;
            multiplayerContainer.Q<Button>("EnterButton").SetEnabled(false);
        }

        // itemsSource is set again and Rebuild forces every row to rebind, since the list was
        // changed in place.
        matchesListView.itemsSource = matchesListViewData;
        matchesListView.Rebuild();
    }

    #region AUDIO
    void ButtonHoverEvent()
    {
        PlaySound(hoverSound);
    }

    void PlaySound(AudioClip sound)
    {
        // Either an AudioSource missing from the object or an unassigned clip silently skips the
        // sound.
        if (audioSource != null && sound != null)
        {
            // PlayOneShot lets hover and click sounds overlap instead of cutting each other off.
            audioSource.PlayOneShot(sound);
        }
    }

    #endregion

    /// <summary>
    /// Turns a zero-based ranking position into its label, so 0 gives RankingTop1. Any id outside 0
    /// to 7 returns null.
    /// </summary>
    Label GetLabelRanking(int id)
    {
        if (id.Equals(0))
        {
            return matchContainer.Q<Label>("RankingTop1");
        }
        else if (id.Equals(1))
        {
            return matchContainer.Q<Label>("RankingTop2");
        }
        else if (id.Equals(2))
        {
            return matchContainer.Q<Label>("RankingTop3");
        }
        else if (id.Equals(3))
        {
            return matchContainer.Q<Label>("RankingTop4");
        }
        else if (id.Equals(4))
        {
            return matchContainer.Q<Label>("RankingTop5");
        }
        else if (id.Equals(5))
        {
            return matchContainer.Q<Label>("RankingTop6");
        }
        else if (id.Equals(6))
        {
            return matchContainer.Q<Label>("RankingTop7");
        }
        else if (id.Equals(7))
        {
            return matchContainer.Q<Label>("RankingTop8");
        }

        return null;
    }
}
