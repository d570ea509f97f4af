using UnityEngine;
using Rewired;

/// <summary>
/// Reads one Rewired player's four option buttons each frame and routes presses by
/// UI.instance.currentScreen.
/// </summary>
public class PlayerController : MonoBehaviour {

	// Player Id 
    public int playerId = 0;

    // Objeto do Rewired para leitura dos Inputs
    private Player player;

    // Booleanas para verificar se a opção foi escolhida
    private bool option1, option2, option3, option4;

    void Awake() {

        // Pegando as informações do Rewired em relação aos players
        player = ReInput.players.GetPlayer(playerId);


    }

    void Update() {

        // Verificando se o Rewired está pronto
        if (!ReInput.isReady || player == null) return;

        GetInput();
        ProcessInput();
    }

    /// <summary>
    /// Flags are refreshed only on the four screens ProcessInput acts on. GetButtonDown is true
    /// only in the frame the button goes down.
    /// </summary>
    private void GetInput() {

        // Verificando se estamos na tela Offline ou Online, para poder selecionar o time 
        if (UI.instance.currentScreen.Equals("Offline") || UI.instance.currentScreen.Equals("Online")) {

            option1 = player.GetButtonDown("Option1");
            option2 = player.GetButtonDown("Option2");
            option3 = player.GetButtonDown("Option3");
            option4 = player.GetButtonDown("Option4");

        }

        // Verificando o Jogo Offline/Local está em execução, para poder escolher as instruções 
        else if (UI.instance.currentScreen.Equals("OfflineMatch") ||UI.instance.currentScreen.Equals("OnlineMatch")) {

            option1 = player.GetButtonDown("Option1");
            option2 = player.GetButtonDown("Option2");
            option3 = player.GetButtonDown("Option3");
            option4 = player.GetButtonDown("Option4");            

        }

        // Only player 0 writes watches, so the watch list gets one entry per screen rather than
        // one per controller.
        if (playerId.Equals(0)) {
            ConsoleProDebug.Watch(UI.instance.currentScreen + " option1", option1.ToString());
            ConsoleProDebug.Watch(UI.instance.currentScreen + " option2", option2.ToString());
            ConsoleProDebug.Watch(UI.instance.currentScreen + " option3", option3.ToString());
            ConsoleProDebug.Watch(UI.instance.currentScreen + " option4", option4.ToString());
        }
    }

    /// <summary>
    /// On the Offline and Online screens presses are only logged. In a match, at most one answer is
    /// sent per frame, with lower option numbers taking priority.
    /// </summary>
    private void ProcessInput() {

        // Verificando o Jogo Offline
        if (UI.instance.currentScreen.Equals("Offline") || UI.instance.currentScreen.Equals("Online")) {

            if (option1) {
                Debug.Log("Botão Y pressionado no player: " + player.name);
            }
            if (option2) {
                Debug.Log("Botão X pressionado no player: " + player.name);
            }
            if (option3) {
                Debug.Log("Botão B pressionado no player: " + player.name);
            }
            if (option4) {
                Debug.Log("Botão A pressionado no player: " + player.name);
            }
        }

        // Verificando o Jogo Offline/Local
        else if (UI.instance.currentScreen.Equals("OfflineMatch")) {

            // UI looks players up by the PlayerId of their join, not by the Rewired id
            PlayerMap joined = PlayersAssignment.instance.playersMap.Find(map => map.RewiredPlayerId.Equals(playerId));

            if (option1) {
                Debug.Log("PlayerId do Controller: " + playerId);
		// Answers are numbered 1 to 4, matching Option1 to Option4.
		UI.instance.ChoosenAnswer(joined.PlayerId, 1);                
            }
            else if (option2) {
                Debug.Log("PlayerId do Controller: " + playerId);
		UI.instance.ChoosenAnswer(joined.PlayerId, 2);               
            }
            else if (option3) {
                Debug.Log("PlayerId do Controller: " + playerId);
		UI.instance.ChoosenAnswer(joined.PlayerId, 3);                
            }
            else if (option4) {
                Debug.Log("PlayerId do Controller: " + playerId);
		UI.instance.ChoosenAnswer(joined.PlayerId, 4);                
            }

        }

        // Vendo se o jogo está sendo Online
        if (UI.instance.currentScreen.Equals("OnlineMatch")) {

            if (option1) {
                Debug.Log("PlayerId do Controller: " + playerId);
                // Online answers go to NetworkController instead of the local UI.
                NetworkController.instance.ChoosenAnswer(playerId, 1);                
            }
            else if (option2) {
                Debug.Log("PlayerId do Controller: " + playerId);
                NetworkController.instance.ChoosenAnswer(playerId, 2);                
            }
            else if (option3) {
                Debug.Log("PlayerId do Controller: " + playerId);
                NetworkController.instance.ChoosenAnswer(playerId, 3);               
            }
            else if (option4) {
                Debug.Log("PlayerId do Controller: " + playerId);
                NetworkController.instance.ChoosenAnswer(playerId, 4);                

            }

        }

    }
}
