using System.Collections;
using System.Collections.Generic;
using Mirror;
using UnityEngine;

/// <summary>
/// The empty menu path keeps this manager out of Unity's Add Component menu.
/// </summary>
[AddComponentMenu("")]
public class MatchNetworkManager : NetworkManager {

    public static MatchNetworkManager instance;

    private NetworkManager manager;

    #region Events

    /// <summary>
    /// This is invoked when the manager is loaded.
    /// </summary>
    public override void Awake() {

        // Setando o Singleton da classe MatchNetworkManager
        if (instance != null && instance != this) {
            // Any later copy destroys itself and returns before base.Awake, so only the first
            // instance runs Mirror's setup and stays the singleton.
            Destroy(gameObject);
            return;
        }
        instance = this;

        base.Awake();
        // The manager survives scene loads, so instance stays valid across screens.
        DontDestroyOnLoad(gameObject);

    }

    private void OnEnable() {

        // Getting the NetworkManager
        manager = GetComponent<NetworkManager>();

    }

    public override void OnServerReady(NetworkConnectionToClient conn) {

        // Chamando o OnServerReady da próxima classe na hierarquia
        base.OnServerReady(conn);

        // Chamando o OnServerReady da Classe NetworkController
        NetworkController.instance.OnServerReady(conn);

    }

    public override void OnServerDisconnect(NetworkConnectionToClient conn) {

        // Runs as a coroutine so Mirror's base disconnect handling waits for NetworkController's
        // own routine.
        StartCoroutine(DoServerDisconnect(conn));

    }

    IEnumerator DoServerDisconnect(NetworkConnectionToClient conn) {

        // The yield waits until NetworkController's routine finishes; only then does the base call
        // below run.
        yield return NetworkController.instance.OnServerDisconnect(conn);

        base.OnServerDisconnect(conn);
    }

    public override void OnClientConnect() {

        // Chamando o OnClientConnect da próxima classe na hierarquia
        base.OnClientConnect();

        // Chamando o OnClientConnect da Classe NetworkController
        NetworkController.instance.OnClientConnect();
        
    }

    /// <summary>
    /// NetworkController is notified before the base teardown, the reverse of the connect order.
    /// </summary>
    public override void OnClientDisconnect() {

        // Chamando o OnClientDisconnect da Classe NetworkController
        NetworkController.instance.OnClientDisconnect();

        // Chamando o OnClientDisconnect da próxima classe na hierarquia
        base.OnClientDisconnect();
    }

    /// <summary>
    /// This is called when a server is started - including when a host is started.
    /// </summary>
    public override void OnStartServer() { NetworkController.instance.OnStartServer(); }

    /// <summary>
    /// This is called when a client is started.
    /// </summary>
    public override void OnStartClient() { NetworkController.instance.OnStartClient();  }

    /// <summary>
    /// This is called when the server stops, in addition to stopping the client and host.
    /// </summary>
    public override void OnStopServer() { NetworkController.instance.OnStopServer();  }

    /// <summary>
    /// This is called when a client stops.
    /// </summary>
    public override void OnStopClient() { NetworkController.instance.OnStopClient(); }
    #endregion

    public void StartConnect() {

        // Iniciando a conexão com o Servidor
        manager.StartClient();

    }
}
