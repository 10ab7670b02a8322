using UnityEngine;

public class RequestData : MonoBehaviour {

    public const int REQUEST_INVITE = 1;
    public const int REQUEST_ASK_LIFE = 2;
    public const int REQUEST_SEND_LIFE = 3;
    public const int REQUEST_ASK_UNLOCK = 4;
    public const int REQUEST_SEND_UNLOCK = 5;
    public const int REQUEST_UNLOCK = 6; // Friend unlock this user's level.
    public string PlayerUID;            // Player's UID.
    public string Reserved;             // Reserved.
    public string FriendUID;            // Friend's UID
    /// <summary>
    /// Holds one of the REQUEST_ constants above; the default zero matches none of them.
    /// </summary>
    public int Type;                    // Request type.
}
