/*
 * Builds a checklist of received friend requests inside a scrollable area and acts on the checked
 * ones when accepted. Init must run first: it caches the scroll area and clears old rows.
 * SetMessageList then clones one row per entry of PlayerData.ReceivedRequests, copies that entry
 * into a RequestData component, fills text and sprites through the title, description and icon
 * helpers, and checks every row. OnAcceptClick walks the same children, handles each checked row
 * by its request type, reloads the received list and closes the dialog. The check-all flag is
 * shared by both click handlers and kept in step with its toggle button.
 */
using System;
using UnityEngine;

public class MessageDialog : ScrollableDialog 
{
    public GameObject Messages; // Area for Instantiating messages: string, callback etc.
    private GameObject ScrollableArea; // Area where avatar, user name, time left, checkbox is located
    private tk2dUIScrollableArea Scroll;
    public GameObject MessageInstantiate; // Instance item of message to be instantiated (cloned)
    private bool isCheckAll = false;

    [SerializeField]
    tk2dUIToggleControl CheckAllButton;

    /// <summary>
    /// Setting the flag also moves the check-all toggle, so the button's visual state follows the
    /// flag.
    /// </summary>
    bool isCheckAllClicked 
    {
        get
        {
            return isCheckAll;
        }
        set
        {
            isCheckAll = value;
            CheckAllButton.IsOn = isCheckAll;
        }
    }

    public void OnAcceptClick()
    {
        // A child is handled only if it still has a toggle and that toggle is on; rows marked
        // completed in SetMessageList lost their toggle and are skipped.
        for (int i = 0; i < ScrollableArea.transform.childCount; i++)
        { 
            if (ScrollableArea.transform.GetChild(i).GetComponent<tk2dUIToggleControl>() != null)
            {
                if (ScrollableArea.transform.GetChild(i).GetComponent<tk2dUIToggleControl>().IsOn)
                {
                    RequestData dataMessage = ScrollableArea.transform.GetChild(i).GetComponent<RequestData>();
   
                    // Share and SendUnlocks only log analytics. AskLife and AskForUnlocks answer
                    // the sender and disable the request. SendLife grants a life.
                    switch (dataMessage.Type)
                    {
                        case (int)RequestType.Share: // Request I've got from my friend for helping beat a level
                            Analytics.LogShareResponded(1, 1);
                            break;
                        case (int)RequestType.AskLife: // Request my friend has got for help in lives
                            Analytics.LogShareResponded(2, 1);
                            Debug.Log("Messagedialog.AskLife");
                            // Answers the asker with a SendLife request addressed to their uid,
                            // then disables the original request.
                            PlayerData.SendRequest(PlayerData.uid, dataMessage.PlayerUID, (int)RequestType.SendLife, string.Empty);
                            PlayerData.DisableRequest(dataMessage.PlayerUID, dataMessage.FriendUID, dataMessage.Type, string.Empty);
                            break;
                        case (int)RequestType.SendLife:
                            // With five or more lives, no life is added and the request is not
                            // disabled.
                            if (PlayerData.Lives < 5)
                            {
                                Analytics.LogLifeReceived(1);
                                PlayerData.AddLife();
                                PlayerData.DisableRequest(dataMessage.PlayerUID, dataMessage.FriendUID, dataMessage.Type, string.Empty);
                            }
                            break;
                        case (int)RequestType.AskForUnlocks:
                            Analytics.LogShareResponded(4, 1);
                            Debug.Log("Messagedialog.AskUnlock");
                            PlayerData.SendRequest(PlayerData.uid, dataMessage.PlayerUID, (int)RequestType.SendUnlocks, dataMessage.Reserved); // should be in Reserved the level!
                            PlayerData.DisableRequest(dataMessage.PlayerUID, dataMessage.FriendUID, dataMessage.Type, dataMessage.Reserved); // dataMessage.Reserved = level
                            break;
                        case (int)RequestType.SendUnlocks:
                            Analytics.LogUnlockReceived(1);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        // The received list is reloaded only after every checked row has been handled.
        PlayerData.ReceivedRequests = PlayerData.GetReceivedMessage();
   
        ResultState = Dialog.Result.Close;
    }

    public void OnCheckAllClick()
    {
        // Sets every toggle to the opposite of the current flag, so clicks alternate between
        // checking and clearing all rows. The flag is assigned inside the loop, so with no rows
        // the flag and the button keep their old state.
        if (isCheckAllClicked == false)
        {
            for (int i = 0; i < ScrollableArea.transform.childCount; i++)
            {
                if (ScrollableArea.transform.GetChild(i).GetComponent<tk2dUIToggleControl>() != null)
                {
                    ScrollableArea.transform.GetChild(i).GetComponent<tk2dUIToggleControl>().IsOn = true;
                }
                isCheckAllClicked = true;
            }
        }
        else
        {
            for (int i = 0; i < ScrollableArea.transform.childCount; i++)
            {
                if (ScrollableArea.transform.GetChild(i).GetComponent<tk2dUIToggleControl>() != null)
                {
                    ScrollableArea.transform.GetChild(i).GetComponent<tk2dUIToggleControl>().IsOn = false;
                }
                isCheckAllClicked = false;
            }
        }
    }

    /// <summary>
    /// Should always run before you set anything else
    /// </summary>
    public void Init()
    {
        // ScrollableArea is looked up by name under Messages. Every other method uses it, which is
        // why Init must come first.
        ScrollableArea = Messages.transform.FindChild("ScrollableArea").gameObject;
        Scroll = base.transform.GetComponent<tk2dUIScrollableArea>();
        destroyAllChildren();
    }

    private void destroyAllChildren()
    {
        // Destroy is deferred until the end of the frame, so childCount and the indices stay
        // stable while this loop runs.
        for (int i = 0; i < ScrollableArea.transform.childCount; i++)
        {
            Destroy(ScrollableArea.transform.GetChild(i).gameObject);
        }
    }

    public void SetMessageList()
    {
        int contentLength = 0;
        for (int i = PlayerData.ReceivedRequests.Count - 1; i >= 0; i--) // start from end, which is the oldest item/friend
        {
            // contentLength grows by 80 for index 3 and by 105 for each higher index; lower
            // indices add nothing. With five requests, i=4 adds 105 and i=3 adds 80, giving 185.
            if (i == 3)
            {
                contentLength = contentLength + 80;
            }
            else if (i > 3)
            {
                contentLength = contentLength + 105;
            }

            // This spawn position is overwritten by the localPosition set after parenting.
            Vector3 v = new Vector3(-7, 1148 + (PlayerData.ReceivedRequests.Count - 1 - i) * -105, -5);
            GameObject messageObject = (GameObject)Instantiate(MessageInstantiate.gameObject, v, Quaternion.identity);
            // Assign the message data
            RequestData messageData = messageObject.AddComponent<RequestData>();
            // The row gets its own RequestData copy so OnAcceptClick can read it straight from the
            // child.
            RequestData receivedRequest = PlayerData.ReceivedRequests[i] as RequestData;
            messageData.PlayerUID = receivedRequest.PlayerUID;
            messageData.FriendUID = receivedRequest.FriendUID;
            messageData.Type = receivedRequest.Type;
            messageData.Reserved = receivedRequest.Reserved;

            // Parent the item to scrollable area
            messageObject.name = "Message" + (i - PlayerData.ReceivedRequests.Count);
            messageObject.transform.parent = ScrollableArea.transform;
            // Rows sit 105 units apart by index: index 0 at y 0, index 2 at y -210.
            messageObject.transform.localPosition = new Vector3(33, i * -105, -5);
            GameObject content = messageObject.transform.FindChild("Content").gameObject;

            // Variables for displaying data
            tk2dSprite spriteReason = content.transform.FindChild("SpriteReason").GetComponent<tk2dSprite>();
            tk2dSprite spriteRamcek = content.transform.FindChild("Ramcek").GetComponent<tk2dSprite>();
            tk2dSprite spriteAvatar = content.transform.FindChild("Ramcek").FindChild("Avatar").GetComponent<tk2dSprite>(); // small avatar should be
            SmartLocalization.Editor.LocalizedTextMesh spriteTitle = content.transform.FindChild("Title").GetComponent<SmartLocalization.Editor.LocalizedTextMesh>();
            EasyFontTextMesh spriteDescription = content.transform.FindChild("Description").GetComponent<EasyFontTextMesh>(); // about what friend does to me

            // Check if we already have sent request to this person. Assign it to the variable
            bool completed = false;
            // A row counts as completed when it is an AskLife request and any sent request targets
            // its sender's uid. The loop keeps scanning after a match.
            for (int j = 0; j < PlayerData.SentRequests.Count; j++)
            {
                RequestData sentMessage = PlayerData.SentRequests[j] as RequestData;
                if (messageData.PlayerUID == sentMessage.FriendUID
                    && messageData.Type == (int)RequestType.AskLife)
                {
                    completed = true;
                }
            }

            // If we have sent the help, so this is more for UI
            if (completed)
            {
                // Completed rows lose their checkbox, collider and toggle, and show the Time
                // object instead.
                content.transform.FindChild("CheckboxControl").gameObject.SetActive(false);
                content.transform.FindChild("Time").gameObject.SetActive(true);
                content.transform.GetComponent<Collider>().enabled = false;
                Destroy(messageObject.GetComponent<tk2dUIToggleControl>());
            }
            // Person still waits for the help, so this is more for UI
            string friendName = PlayerData.getFriendsByUID(messageData.PlayerUID).Name;
            SetMessageContent(messageData.Type, spriteAvatar, spriteTitle, spriteDescription, spriteReason, spriteRamcek, messageData.PlayerUID, friendName);

        }
        // Content length and mask sizes are set once, from the total accumulated over all rows.
        Scroll.ContentLength = contentLength;
        InitMaskSizes(contentLength);
        // Clearing the flag first makes the following OnCheckAllClick check every row, so the list
        // opens fully selected.
        isCheckAllClicked = false;
        OnCheckAllClick();
    }

    /// <summary>
    /// Share, SendUnlocks and unknown types yield an empty title.
    /// </summary>
    private string GetMessageTitle(int type)
    {
        string title = String.Empty;
        switch (type)
        {
            case (int)RequestType.Share:
                break;
            case (int)RequestType.AskLife:
                title = SmartLocalization.LanguageManager.Instance.GetTextValue("DialogMessages.Message.Title.AskLife");
                break;
            case (int)RequestType.SendLife:
                title = SmartLocalization.LanguageManager.Instance.GetTextValue("DialogMessages.Message.Title.SendLife");
                break;
            case (int)RequestType.AskForUnlocks:
                title = SmartLocalization.LanguageManager.Instance.GetTextValue("DialogMessages.Message.Title.AskUnlock");
                break;
            case (int)RequestType.SendUnlocks:
                break;
            default:
                break;
        }
        return title;
    }

    /// <summary>
    /// The description is the friend name followed by a localized phrase. Types without a phrase
    /// give an empty string, without the name.
    /// </summary>
    private string GetMessageDescription(int type, string friendName)
    {
        string description = String.Empty;
        switch (type)
        {
            case (int)RequestType.Share:
                break;
            case (int)RequestType.AskLife:
                description = friendName + " " + SmartLocalization.LanguageManager.Instance.GetTextValue("DialogMessages.Message.Desc.AskLife");
                break;
            case (int)RequestType.SendLife:
                description = friendName + " " + SmartLocalization.LanguageManager.Instance.GetTextValue("DialogMessages.Message.Desc.SendLife");
                break;
            case (int)RequestType.AskForUnlocks:
                description = friendName + " " + SmartLocalization.LanguageManager.Instance.GetTextValue("DialogMessages.Message.Desc.AskUnlock");
                break;
            case (int)RequestType.SendUnlocks:
                break;
            default:
                break;
        }

        return description;
    }

    /// <summary>
    /// Fills avatar, title, description and icons of a message item.
    /// </summary>
    private void SetMessageContent(int type, tk2dSprite spriteAvatar, 
        SmartLocalization.Editor.LocalizedTextMesh spriteTitle, 
        EasyFontTextMesh spriteDescription, 
        tk2dSprite icon,
        tk2dSprite ramcek,
        string friendUid, string nameFriend)
    {
        PlayerData.CreatePlayerSprite(spriteAvatar, friendUid);
        spriteTitle.ChangeText(GetMessageTitle(type));
        spriteDescription.Text = GetMessageDescription(type, nameFriend);
        SetIconOfType(type, icon, ramcek);
    }

    /// <summary>
    /// Share, SendUnlocks and unknown types leave both sprites as they came from the row prefab.
    /// The ask types use a red frame and SendLife uses a green one.
    /// </summary>
    private void SetIconOfType(int type, tk2dSprite icon, tk2dSprite ramcek)
    {
        switch (type)
        {
            case (int)RequestType.Share:
                break;
            case (int)RequestType.AskLife:
                icon.SetSprite("lives_ask");
                ramcek.SetSprite("message_red");
                break;
            case (int)RequestType.SendLife:
                icon.SetSprite("lives_plus");
                ramcek.SetSprite("message_green");
                break;
            case (int)RequestType.AskForUnlocks:
                icon.SetSprite("lock_open");
                ramcek.SetSprite("message_red");
                break;
            case (int)RequestType.SendUnlocks:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Switches a row to its accepted look. Title, description and checkbox are hidden, the
    /// completed marker is shown, and the content's BoxCollider is disabled so the row no longer
    /// takes clicks.
    /// </summary>
    private void SetMessageAccepted(GameObject Title, GameObject Description, GameObject Completed, GameObject Content, GameObject Checkbox)
    {
        Title.SetActive(false);
        Description.SetActive(false);
        Completed.SetActive(true);
        (Content.GetComponent("BoxCollider") as BoxCollider).enabled = false;
        Checkbox.SetActive(false);
    }

 
}
