/*
 * Runs the match lobby and quiz on both ends. Clients send ServerMatchMessage requests. The server
 * checks each one against its per-connection PlayerInfo, its matches and each started match's
 * current question, then replies with ClientMatchMessage updates, which the client side turns into
 * UI calls and a local roster. A match stays open until Start adds its id to matchQuestions. After
 * that its value alternates: a pending question, then null once an answer is taken and the next
 * question is three seconds away. Server handlers index serverPlayersInfos[conn] directly, so
 * OnServerReady must register a connection before any of its messages or AddSubPlayer are handled.
 * A matchId of Guid.Empty marks a connection that is in no match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mirror;
using UnityEngine;

public enum ServerMatchOperation { Create, Join, Leave, Cancel, Ready, Start, Answer }

public enum ClientMatchOperation { Index, List, Created, Joined, Room, Cancelled, Left, Started, Question, Answer }

// Pedido de um cliente ao servidor
public struct ServerMatchMessage : NetworkMessage {
    public ServerMatchOperation operation;
    public Guid matchId;
    public int playerId;
    public int optionId;
}

// Aviso do servidor a um cliente; só os campos da operação vêm preenchidos
public struct ClientMatchMessage : NetworkMessage {
    public ClientMatchOperation operation;
    public int playerIndex;
    public Guid matchId;
    public List<PlayerInfo> playersInfos;
    public Dictionary<Guid, MatchInfo> openMatches;
    public Question question;
    public int playerId;
    public int optionId;
}

/// <summary>
/// Holds the matches on the server and the client's side of them. MatchNetworkManager hands it
/// Mirror's callbacks; a server and a client never share one process.
/// </summary>
public class NetworkController : MonoBehaviour {

    /// <summary>
    /// Set in Awake; a second NetworkController finds it already taken and removes itself.
    /// </summary>
    public static NetworkController instance;

    // PlayerManager deste cliente, entregue no OnStartAuthority
    public PlayerManager PlayerManager;

    // No servidor é o contador de índices; no cliente, o próprio índice
    public int playerIndex;
    /// <summary>
    /// On the client, Guid.Empty whenever LeaveRoom has run or no Created/Joined has arrived yet.
    /// </summary>
    public Guid matchId;
    public bool isHost;
    public List<PlayerInfo> clientPlayersInfos = new List<PlayerInfo>();

    // Estado do servidor: os jogadores de cada conexão, as partidas e a pergunta de cada partida
    // iniciada (null enquanto espera a próxima)
    private readonly Dictionary<NetworkConnectionToClient, PlayerInfo> serverPlayersInfos = new Dictionary<NetworkConnectionToClient, PlayerInfo>();
    private readonly Dictionary<Guid, MatchInfo> serverMatches = new Dictionary<Guid, MatchInfo>();
    private readonly Dictionary<Guid, Question> matchQuestions = new Dictionary<Guid, Question>();

    void Awake() {
        // Setando o Singleton da classe NetworkController
        if (instance != null && instance != this) {
            // Destroy(this) removes only this component, not its GameObject.
            Destroy(this);
            return;
        }
        instance = this;
    }

    #region Server

    public void OnStartServer() {
        // As perguntas das partidas online são lidas no servidor
        QuestionsService.ReadData();
        NetworkServer.RegisterHandler<ServerMatchMessage>(OnServerMatchMessage);
    }

    public void OnServerReady(NetworkConnectionToClient conn) {
        // The server-side playerIndex counts up from 0 per ready connection (first 0, next 1) and
        // is never reused after a disconnect.
        serverPlayersInfos[conn] = new PlayerInfo { playerIndex = playerIndex++ };
        conn.Send(new ClientMatchMessage { operation = ClientMatchOperation.Index, playerIndex = serverPlayersInfos[conn].playerIndex });
        // A fresh PlayerInfo has matchId Guid.Empty, so this connection is now also among the
        // receivers of later SendMatchList calls.
        conn.Send(MatchList());
    }

    /// <summary>
    /// As an iterator, none of this body runs until the returned enumerator is advanced, for
    /// example by StartCoroutine.
    /// </summary>
    public IEnumerator OnServerDisconnect(NetworkConnectionToClient conn) {
        // Quem sai deixa a sua partida; a partida de um host é cancelada
        if (serverPlayersInfos.ContainsKey(conn)) {
            // LeaveMatch reads serverPlayersInfos[conn], so it must run before the entry is
            // removed; for a host it also sends Cancelled to every other member.
            LeaveMatch(conn);
            serverPlayersInfos.Remove(conn);
        }
        yield break;
    }

    public void OnStopServer() { serverMatches.Clear(); }

    /// <summary>
    /// Gives the connection's new sub-player the next playerId of its match.
    /// </summary>
    public void AddSubPlayer(NetworkConnectionToClient conn, Guid matchId) {
        PlayerInfo player = serverPlayersInfos[conn];
        // Ignored unless the match exists and this connection is in it.
        if (!serverMatches.ContainsKey(matchId) || !player.matchId.Equals(matchId)) return;

        // Ids run across the whole match: with sub-players 1 and 3 already present the new one
        // gets 4; with none, DefaultIfEmpty(0) gives 0 + 1 = 1.
        int playerId = PlayersOf(matchId).SelectMany(info => info.subPlayersInfo).Select(subPlayer => subPlayer.playerId).DefaultIfEmpty(0).Max() + 1;
        player.subPlayersInfo.Add(new SubPlayerInfo { playerId = playerId });
        SendRoom(matchId);
    }

    void OnServerMatchMessage(NetworkConnectionToClient conn, ServerMatchMessage message) {
        PlayerInfo player = serverPlayersInfos[conn];
        // A connection outside any match has matchId Guid.Empty, which keys no match since ids
        // come from Guid.NewGuid, so inMatch is false.
        bool inMatch = serverMatches.TryGetValue(player.matchId, out MatchInfo match);

        // Each case carries a guard; a request whose guard fails matches no case and is dropped
        // without any reply.
        switch (message.operation) {
            case ServerMatchOperation.Create when !inMatch:
                match = new MatchInfo { matchId = Guid.NewGuid() };
                serverMatches[match.matchId] = match;
                EnterMatch(conn, match, true);
                break;
            case ServerMatchOperation.Join when !inMatch:
                // Uma partida cheia, iniciada ou desconhecida não recebe ninguém
                if (serverMatches.TryGetValue(message.matchId, out match) && match.players < match.maxPlayers && !matchQuestions.ContainsKey(match.matchId)) {
                    EnterMatch(conn, match, false);
                }
                break;
            // Leave and Cancel both go to LeaveMatch, which branches on isHost, not on the
            // operation, so a host's Leave also cancels the match for everyone.
            case ServerMatchOperation.Leave when inMatch:
            case ServerMatchOperation.Cancel when inMatch && player.isHost:
                LeaveMatch(conn);
                break;
            case ServerMatchOperation.Ready when inMatch:
                // A toggle: two Ready requests give back not ready. Start does not read this flag.
                player.ready = !player.ready;
                SendRoom(match.matchId);
                break;
            case ServerMatchOperation.Start when inMatch && player.isHost && !matchQuestions.ContainsKey(match.matchId):
                // The null entry marks the match as started, which closes it to Join and drops it
                // from MatchList, before SendQuestion fills in a question.
                matchQuestions[match.matchId] = null;
                SendToMatch(match.matchId, new ClientMatchMessage { operation = ClientMatchOperation.Started, playersInfos = PlayersOf(match.matchId) });
                SendQuestion(match.matchId);
                // Lobby clients get a list without this match.
                SendMatchList();
                break;
            case ServerMatchOperation.Answer when inMatch && matchQuestions.TryGetValue(match.matchId, out Question question) && question != null:
                // Só a primeira resposta da pergunta conta
                matchQuestions[match.matchId] = null;
                // The server does not judge the option; playerId and optionId are relayed as sent,
                // and each client's UI handles them.
                SendToMatch(match.matchId, new ClientMatchMessage { operation = ClientMatchOperation.Answer, playerId = message.playerId, optionId = message.optionId });
                StartCoroutine(NextQuestion(match.matchId));
                break;
        }
    }

    void EnterMatch(NetworkConnectionToClient conn, MatchInfo match, bool host) {
        // A fresh PlayerInfo keeps only playerIndex, so ready and any earlier sub-players are
        // reset.
        serverPlayersInfos[conn] = new PlayerInfo { playerIndex = serverPlayersInfos[conn].playerIndex, matchId = match.matchId, isHost = host };
        // Join compares this count with maxPlayers (8) to turn away a full match.
        match.players++;
        conn.Send(new ClientMatchMessage { operation = host ? ClientMatchOperation.Created : ClientMatchOperation.Joined, matchId = match.matchId });
        // The room goes to every member, the newcomer included; the list goes to connections in no
        // match, since the player count changed.
        SendRoom(match.matchId);
        SendMatchList();
    }

    void LeaveMatch(NetworkConnectionToClient conn) {
        PlayerInfo player = serverPlayersInfos[conn];
        if (!serverMatches.TryGetValue(player.matchId, out MatchInfo match)) return;

        // A saída do host cancela a partida para todos
        List<NetworkConnectionToClient> leaving = player.isHost ? ConnectionsOf(match.matchId) : new List<NetworkConnectionToClient> { conn };
        if (player.isHost) {
            // With its matchQuestions entry gone, a pending NextQuestion for this match finds no
            // key and sends nothing.
            serverMatches.Remove(match.matchId);
            matchQuestions.Remove(match.matchId);
        }
        foreach (NetworkConnectionToClient leaver in leaving) {
            // Resets the leaver to matchId Guid.Empty, which puts it back among the list
            // receivers.
            serverPlayersInfos[leaver] = new PlayerInfo { playerIndex = serverPlayersInfos[leaver].playerIndex };
            match.players--;
            // The kind follows the leaving player: when the host leaves, each member, the host
            // too, gets Cancelled; otherwise only the leaver gets Left.
            leaver.Send(new ClientMatchMessage { operation = player.isHost ? ClientMatchOperation.Cancelled : ClientMatchOperation.Left });
        }
        // After a cancel no connection holds this matchId, so this sends nothing; after a guest
        // leaves, the remaining members get the new roster.
        SendRoom(match.matchId);
        SendMatchList();
    }

    void SendQuestion(Guid matchId) {
        // Replaces the null entry; the question stays pending until the first Answer clears it.
        matchQuestions[matchId] = QuestionsService.GetRandomQuestion();
        SendToMatch(matchId, new ClientMatchMessage { operation = ClientMatchOperation.Question, question = matchQuestions[matchId] });
    }

    IEnumerator NextQuestion(Guid matchId) {
        yield return new WaitForSeconds(3f);
        // Skips the question if the match was cancelled during the wait.
        if (matchQuestions.ContainsKey(matchId)) SendQuestion(matchId);
    }

    /// <summary>
    /// With Guid.Empty this yields every connection outside a match, which is how SendMatchList
    /// picks its receivers.
    /// </summary>
    List<PlayerInfo> PlayersOf(Guid matchId) => serverPlayersInfos.Values.Where(player => player.matchId.Equals(matchId)).ToList();

    List<NetworkConnectionToClient> ConnectionsOf(Guid matchId) => serverPlayersInfos.Where(pair => pair.Value.matchId.Equals(matchId)).Select(pair => pair.Key).ToList();

    void SendToMatch(Guid matchId, ClientMatchMessage message) {
        foreach (NetworkConnectionToClient conn in ConnectionsOf(matchId)) conn.Send(message);
    }

    void SendRoom(Guid matchId) => SendToMatch(matchId, new ClientMatchMessage { operation = ClientMatchOperation.Room, playersInfos = PlayersOf(matchId) });

    ClientMatchMessage MatchList() => new ClientMatchMessage {
        operation = ClientMatchOperation.List,
        openMatches = serverMatches.Values.Where(match => !matchQuestions.ContainsKey(match.matchId)).ToDictionary(match => match.matchId)
    };

    // Quem não está em partida está na lista de partidas
    void SendMatchList() => SendToMatch(Guid.Empty, MatchList());

    #endregion

    #region Client

    public void OnStartClient() { NetworkClient.RegisterHandler<ClientMatchMessage>(OnClientMatchMessage); }

    public void OnClientConnect() { }

    // Sem o servidor, volta ao menu principal
    public void OnClientDisconnect() { LeaveRoom("MainMenu"); }

    public void OnStopClient() { PlayerManager = null; }

    public void RequestCreateMatch() { Request(ServerMatchOperation.Create); }

    public void RequestJoinMatch(string matchId) {
        // A string that does not parse as a Guid sends nothing.
        if (Guid.TryParse(matchId, out Guid id)) {
            NetworkClient.Send(new ServerMatchMessage { operation = ServerMatchOperation.Join, matchId = id });
        }
    }

    public void RequestLeaveMatch() { Request(ServerMatchOperation.Leave); }

    public void RequestCancelMatch() { Request(ServerMatchOperation.Cancel); }

    public void RequestReadyChange() { Request(ServerMatchOperation.Ready); }

    public void RequestStartMatch() { Request(ServerMatchOperation.Start); }

    /// <summary>
    /// Sends the answer of the local controller's player, by its PlayerId in the match.
    /// </summary>
    public void ChoosenAnswer(int rewiredPlayerId, int optionId) {
        // Only a local controller with a PlayerMap in playersMap can answer; if none matches,
        // nothing is sent.
        PlayerMap player = PlayersAssignment.instance.playersMap.FirstOrDefault(map => map.RewiredPlayerId.Equals(rewiredPlayerId));
        if (player != null) {
            NetworkClient.Send(new ServerMatchMessage { operation = ServerMatchOperation.Answer, playerId = player.PlayerId, optionId = optionId });
        }
    }

    /// <summary>
    /// matchId, playerId and optionId go out as defaults; the server reads only the operation for
    /// these requests.
    /// </summary>
    void Request(ServerMatchOperation operation) { NetworkClient.Send(new ServerMatchMessage { operation = operation }); }

    void OnClientMatchMessage(ClientMatchMessage message) {
        switch (message.operation) {
            case ClientMatchOperation.Index:
                // Kept for SetRoster, which compares it with each PlayerInfo's playerIndex to find
                // this client's own sub-players.
                playerIndex = message.playerIndex;
                break;
            case ClientMatchOperation.List:
                UI.instance.RefreshMatchList(message.openMatches);
                break;
            case ClientMatchOperation.Created:
            case ClientMatchOperation.Joined:
                matchId = message.matchId;
                isHost = message.operation == ClientMatchOperation.Created;
                // A partir daqui, playersMap guarda as entradas deste lobby
                PlayersAssignment.instance.playersMap.Clear();
                UI.instance.ChangeScreen("Online", isHost);
                break;
            case ClientMatchOperation.Room:
                clientPlayersInfos = message.playersInfos;
                UI.instance.UpdateRoom();
                break;
            case ClientMatchOperation.Cancelled:
            case ClientMatchOperation.Left:
                LeaveRoom("Multiplayer");
                break;
            case ClientMatchOperation.Started:
                clientPlayersInfos = message.playersInfos;
                // SetRoster reads clientPlayersInfos, so the Started roster must be stored first.
                SetRoster();
                UI.instance.ChangeScreen("OnlineMatch");
                break;
            case ClientMatchOperation.Question:
                UI.instance.currentQuestion = message.question;
                UI.instance.RenderQuestion();
                break;
            case ClientMatchOperation.Answer:
                UI.instance.ChoosenAnswer(message.playerId, message.optionId);
                break;
        }
    }

    void LeaveRoom(string screen) {
        matchId = Guid.Empty;
        isHost = false;
        clientPlayersInfos.Clear();
        UI.instance.ChangeScreen(screen);
    }

    /// <summary>
    /// The match's roster: one PlayerMap per sub-player; this client's own ones take the Rewired ids
    /// of its joins in the lobby, in order, the others -1.
    /// </summary>
    void SetRoster() {
        // Holds the lobby joins before playersMap is replaced below.
        List<PlayerMap> joins = PlayersAssignment.instance.playersMap;
        // Advanced inside the lambda. OrderBy buffers the whole SelectMany before sorting, so
        // joins are handed out in player order and then sub-player order. Own sub-players beyond
        // the number of joins get -1. Example: own index 2 with sub-players 2 and 3 and joins with
        // Rewired ids 5 and 1 give (5, Player2, 2) and (1, Player3, 3), and player 1 of another
        // client gives (-1, Player1, 1).
        int own = 0;
        PlayersAssignment.instance.playersMap = clientPlayersInfos
            .SelectMany(player => player.subPlayersInfo.Select(subPlayer => new PlayerMap(
                player.playerIndex.Equals(playerIndex) && own < joins.Count ? joins[own++].RewiredPlayerId : -1,
                "Player" + subPlayer.playerId,
                subPlayer.playerId)))
            .OrderBy(map => map.PlayerId)
            .ToList();
    }

    #endregion
}
