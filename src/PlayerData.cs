using UnityEngine;
using Mirror;

public class PlayerData : NetworkBehaviour
{
    // hook will invoke the specified function on the client when the SyncVar value changes
    [SyncVar(hook = nameof(OnNumberChangedHook))]
    public int playerNumber;
    private void OnNumberChangedHook(int _old, int _new)
    {
        Debug.Log(name + " - OnNumberChangedHook: " + playerNumber);
    }
    public int playerIndex = 1;
}
