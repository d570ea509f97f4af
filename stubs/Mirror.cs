// Stand-in for Mirror, the networking library: a NetworkManager with its server and client callbacks,
// a player object per connection, message handlers and [Command] calls (see Weaver/), over TCP on this
// machine. A message goes as one line: its type's name and its JSON. What arrives is queued by the
// sockets' threads and handled in the frame loop, in NetworkManager.Update.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using UnityEngine;

namespace Mirror
{
    public interface NetworkMessage { }

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute { }

    /// <summary>
    /// Only a marker here: nothing is synchronised and no hook is called, unlike Mirror, which
    /// copies SyncVar values to clients and calls the hook.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute
    {
        public string hook;
    }

    /// <summary>
    /// A plain List in this stub; changes are not sent to clients as with Mirror's SyncList.
    /// </summary>
    public class SyncList<T> : List<T> { }

    /// <summary>
    /// Only holds an id here; in Mirror it works with match interest management to limit which
    /// clients see an object.
    /// </summary>
    public class NetworkMatch : MonoBehaviour
    {
        public Guid matchId;
    }

    struct ReadyMessage : NetworkMessage { }

    struct AddPlayerMessage : NetworkMessage { }

    struct SpawnMessage : NetworkMessage
    {
        public uint netId;
    }

    struct CommandMessage : NetworkMessage
    {
        public uint netId;
        public string method;
        public string[] args;
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public bool isServer { get; internal set; }
        public NetworkConnectionToClient connectionToClient { get; internal set; }
        internal uint netId;

        public virtual void OnStartAuthority() { }

        /// <summary>What a [Command] method does where isServer is false (the weaver puts the call in).</summary>
        protected void SendCommand(string method, object[] args) =>
            NetworkClient.Send(new CommandMessage { netId = netId, method = method, args = args.Select(a => JsonSerializer.Serialize(a)).ToArray() });
    }

    public class NetworkConnection
    {
        internal static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        /// <summary>Lines received, by connection; a null line: the connection is gone; an empty one: it is made.</summary>
        internal static readonly ConcurrentQueue<(NetworkConnection conn, string line)> received = new ConcurrentQueue<(NetworkConnection, string)>();
        readonly TcpClient client;
        readonly StreamWriter writer;
        internal readonly List<GameObject> owned = new List<GameObject>();

        internal NetworkConnection(TcpClient client)
        {
            this.client = client;
            writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
            new Thread(() =>
            {
                try
                {
                    var reader = new StreamReader(client.GetStream());
                    for (string line; (line = reader.ReadLine()) != null;) received.Enqueue((this, line));
                }
                catch (Exception) { }
                received.Enqueue((this, null));
            }) { IsBackground = true }.Start();
        }

        public void Send<T>(T message) where T : struct, NetworkMessage
        {
            try
            {
                lock (writer) writer.WriteLine(typeof(T).Name + " " + JsonSerializer.Serialize(message, options));
            }
            catch (Exception) { } // the peer is gone: its disconnect is on its way
        }

        internal void Disconnect() => client.Close();
    }

    public class NetworkConnectionToClient : NetworkConnection
    {
        public int connectionId;
        public bool isReady;

        internal NetworkConnectionToClient(TcpClient client, int connectionId) : base(client) { this.connectionId = connectionId; }
    }

    public static class NetworkServer
    {
        public static bool active;
        internal static readonly Dictionary<string, Action<NetworkConnectionToClient, string>> handlers = new Dictionary<string, Action<NetworkConnectionToClient, string>>();
        internal static readonly Dictionary<uint, GameObject> spawned = new Dictionary<uint, GameObject>();
        internal static readonly HashSet<NetworkConnectionToClient> connections = new HashSet<NetworkConnectionToClient>();

        public static void RegisterHandler<T>(Action<NetworkConnectionToClient, T> handler) where T : struct, NetworkMessage =>
            handlers[typeof(T).Name] = (conn, json) => handler(conn, JsonSerializer.Deserialize<T>(json, NetworkConnection.options));

        /// <summary>Spawns the object on the server, owned by the connection.</summary>
        public static void Spawn(GameObject obj, NetworkConnectionToClient ownerConnection)
        {
            uint netId = (uint)spawned.Count + 1;
            spawned[netId] = obj;
            ownerConnection.owned.Add(obj);
            foreach (NetworkBehaviour behaviour in obj.components.OfType<NetworkBehaviour>())
            {
                behaviour.isServer = true;
                behaviour.connectionToClient = ownerConnection;
                behaviour.netId = netId;
            }
        }
    }

    public static class NetworkClient
    {
        public static bool active;
        internal static NetworkConnection connection;
        internal static readonly Dictionary<string, Action<string>> handlers = new Dictionary<string, Action<string>>();

        public static void RegisterHandler<T>(Action<T> handler) where T : struct, NetworkMessage => handlers[typeof(T).Name] = json => handler(JsonSerializer.Deserialize<T>(json, NetworkConnection.options));

        public static void Send<T>(T message) where T : struct, NetworkMessage => connection?.Send(message);
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;
        public string networkAddress = "localhost";
        public int port = 7777;
        public GameObject playerPrefab;

        public virtual void Awake() => singleton = this;

        public void StartServer()
        {
            NetworkServer.active = true;
            NetworkServer.RegisterHandler<ReadyMessage>((conn, message) => OnServerReady(conn));
            NetworkServer.RegisterHandler<AddPlayerMessage>((conn, message) => OnServerAddPlayer(conn));
            NetworkServer.RegisterHandler<CommandMessage>(OnCommand);
            TcpListener listener = TcpListener.Create(port);
            listener.Start();
            new Thread(() =>
            {
                for (int id = 1; ; id++)
                {
                    var conn = new NetworkConnectionToClient(listener.AcceptTcpClient(), id);
                    lock (NetworkServer.connections) NetworkServer.connections.Add(conn);
                }
            }) { IsBackground = true }.Start();
            OnStartServer();
        }

        public void StartClient()
        {
            NetworkClient.active = true;
            NetworkClient.RegisterHandler<SpawnMessage>(OnSpawn);
            OnStartClient();
            new Thread(() =>
            {
                try { NetworkConnection.received.Enqueue((new NetworkConnection(new TcpClient(networkAddress, port)), "")); }
                catch (Exception) { NetworkConnection.received.Enqueue((null, null)); }
            }) { IsBackground = true }.Start();
        }

        public void StopClient()
        {
            NetworkClient.active = false;
            NetworkClient.connection?.Disconnect();
            NetworkClient.connection = null;
            OnStopClient();
        }

        /// <summary>Handles what the connections received, in the frame loop.</summary>
        void Update()
        {
            while (NetworkConnection.received.TryDequeue(out var item))
            {
                (NetworkConnection conn, string line) = item;
                if (conn is NetworkConnectionToClient client)
                {
                    if (line != null) Dispatch(line, NetworkServer.handlers, (handler, json) => handler(client, json));
                    else if (Forget(client)) OnServerDisconnect(client);
                }
                else if (line == "")
                {
                    NetworkClient.connection = conn;
                    OnClientConnect();
                }
                else if (conn == NetworkClient.connection && NetworkClient.active)
                {
                    if (line == null) OnClientDisconnect();
                    else Dispatch(line, NetworkClient.handlers, (handler, json) => handler(json));
                }
            }
        }

        static bool Forget(NetworkConnectionToClient conn)
        {
            lock (NetworkServer.connections) return NetworkServer.connections.Remove(conn);
        }

        static void Dispatch<T>(string line, Dictionary<string, T> handlers, Action<T, string> call)
        {
            int space = line.IndexOf(' ');
            if (handlers.TryGetValue(line.Substring(0, space), out T handler)) PlayerLoop.Guard(() => call(handler, line.Substring(space + 1)));
        }

        void OnCommand(NetworkConnectionToClient conn, CommandMessage message)
        {
            if (!NetworkServer.spawned.TryGetValue(message.netId, out GameObject obj) || !conn.owned.Contains(obj)) return;
            foreach (NetworkBehaviour behaviour in obj.components.OfType<NetworkBehaviour>())
            {
                var method = behaviour.GetType().GetMethod(message.method);
                method?.Invoke(behaviour, method.GetParameters().Select((p, i) => JsonSerializer.Deserialize(message.args[i], p.ParameterType)).ToArray());
            }
        }

        void OnSpawn(SpawnMessage message)
        {
            // Unlike Mirror, isServer stays false and neither OnStartClient nor OnStartLocalPlayer
            // is called; only OnStartAuthority runs.
            GameObject player = Instantiate(playerPrefab);
            foreach (NetworkBehaviour behaviour in player.components.OfType<NetworkBehaviour>())
            {
                behaviour.netId = message.netId;
                behaviour.OnStartAuthority();
            }
        }

        /// <summary>
        /// Only sets the flag, whereas Mirror's base also marks the client ready on the server so
        /// that objects get spawned for it.
        /// </summary>
        public virtual void OnServerReady(NetworkConnectionToClient conn) => conn.isReady = true;

        public virtual void OnServerAddPlayer(NetworkConnectionToClient conn)
        {
            GameObject player = Instantiate(playerPrefab);
            NetworkServer.Spawn(player, conn);
            conn.Send(new SpawnMessage { netId = player.GetComponent<NetworkBehaviour>().netId });
        }

        /// <summary>Destroys the objects that the connection owned.</summary>
        public virtual void OnServerDisconnect(NetworkConnectionToClient conn)
        {
            foreach (GameObject obj in conn.owned) Destroy(obj);
            conn.Disconnect();
        }

        /// <summary>A client gets ready and asks for its player.</summary>
        public virtual void OnClientConnect()
        {
            NetworkClient.Send(new ReadyMessage());
            NetworkClient.Send(new AddPlayerMessage());
        }

        public virtual void OnClientDisconnect() => StopClient();

        public virtual void OnStartServer() { }

        public virtual void OnStartClient() { }

        /// <summary>
        /// This stub has no StopServer, so nothing here calls OnStopServer; in Mirror, StopServer
        /// does.
        /// </summary>
        public virtual void OnStopServer() { }

        public virtual void OnStopClient() { }
    }
}
