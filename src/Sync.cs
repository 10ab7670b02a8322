/*
 * Queues game-server operations, each a command code with up to four string parameters, and sends
 * them together in one form post when Synchronize is called. Update and report methods add to a
 * post queue and save it to an encrypted file. Fetch methods add to a get queue that is kept only
 * in memory. Synchronize appends a hash token over the queue, posts every operation under indexed
 * field names, and retries on failure while attempts remain. A successful reply goes to
 * OnSyncSuccess, which removes each post operation the server acknowledged and saves the rest for
 * the next sync.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;

public class Sync : MonoBehaviour
{
    /// <summary>
    /// Both callbacks receive text: the raw response body on success, or the exception text on each
    /// failed attempt.
    /// </summary>
    public delegate void CallbackFunction(string data);
    /// <summary>
    /// Stored so that WaitForRequest and its retries reach the callbacks passed to the latest
    /// Synchronize call.
    /// </summary>
    CallbackFunction OnSuccess;
    CallbackFunction OnFailure;

    /// <summary>
    /// Fetch requests, held only in memory. They are cleared after a successful reply, or before
    /// sending when no retries remain.
    /// </summary>
    List<SyncOP> GetDataOperations;
    /// <summary>
    /// Outgoing changes. Save mirrors them to disk so they survive restarts until the server
    /// acknowledges them.
    /// </summary>
    List<SyncOP> PostDataOperations;

    /// <summary>
    /// True from the start of a request until its final outcome, and it stays set across retries.
    /// </summary>
    bool Syncing = false;
    /// <summary>
    /// Remaining attempts. Synchronize decrements it on each send, and WaitForRequest retries only
    /// while it is above zero.
    /// </summary>
    int NumberOfSynchronizeAttempts = 0;

    /// <summary>
    /// Must run before any queue method, because the lists are created here. The lists are made
    /// only when missing, so a second Init keeps queued work, and Load's duplicate removal keeps a
    /// reload from doubling the post queue.
    /// </summary>
    public void Init()
    {
        // Keeps this object alive across scene loads, so queued work and a running request are not
        // dropped on a scene change.
        DontDestroyOnLoad(this);   
        if(GetDataOperations == null)
            GetDataOperations = new List<SyncOP>();
        if(PostDataOperations == null)
            PostDataOperations = new List<SyncOP>();

        Load();
    }
    public bool IsSyncing() { return Syncing; }
    /// <summary>
    /// A token entry left in the post queue after a sync also makes this true.
    /// </summary>
    public bool NeedSyncing()
    {
        return PostDataOperations.Count > 0 || GetDataOperations.Count > 0;
    }

    //////////////////////////////////////////////////////////////////////////
    // OPERATIONS

    public void RemoveGetOperation(string Command, string P1 = null, string P2 = null, string P3 = null, string P4 = null)
    {

        // A null argument acts as a wildcard and a non-null one must match exactly, so an empty
        // string matches only an empty field. Walking backwards lets RemoveAt run without skipping
        // the element that shifts into slot i. For example, ("GP") removes each queued GP whatever
        // its UID.
        for (int i = GetDataOperations.Count - 1; i >= 0; i--)
        {
            if (Command != null && GetDataOperations[i].Command != Command)
                continue;
            if (P1 != null && GetDataOperations[i].P1 != P1)
                continue;
            if (P2 != null && GetDataOperations[i].P2 != P2)
                continue;
            if (P3 != null && GetDataOperations[i].P3 != P3)
                continue;
            if (P4 != null && GetDataOperations[i].P4 != P4)
                continue;

            GetDataOperations.RemoveAt(i);
        }
    }

    /// <summary>
    /// Uses the same matching on the post queue. For example, ("UB", "u1") removes every queued
    /// blade change for u1 whatever the blade, while ("UB", "u1", "") removes only those with an
    /// empty blade.
    /// </summary>
    public void RemovePostOperation(string Command, string P1 = null, string P2 = null, string P3 = null, string P4 = null)
    {
        for (int i = PostDataOperations.Count - 1; i >= 0; i--)
        {
            if (Command != null && PostDataOperations[i].Command != Command)
                continue;
            if (P1 != null && PostDataOperations[i].P1 != P1)
                continue;
            if (P2 != null && PostDataOperations[i].P2 != P2)
                continue;
            if (P3 != null && PostDataOperations[i].P3 != P3)
                continue;
            if (P4 != null && PostDataOperations[i].P4 != P4)
                continue;

            PostDataOperations.RemoveAt(i);
        }
    }

    public void GetServerTime()
    {
    }
    /// <summary>
    /// Unlike the other fetches, an earlier queued GIAB is not removed first, so repeated calls
    /// queue repeats.
    /// </summary>
    public void GetItemsIAB()
    {
        SyncOP Operation = new SyncOP();
        Operation.Command = "GIAB";

        GetDataOperations.Add(Operation);
    }
    public void GetPlayer(string UID)
    {
        // Keeps at most one pending GP, so only the latest UID is fetched. GetScores and
        // GetRequests follow the same pattern.
        RemoveGetOperation("GP", null, null, null, null);

        SyncOP Operation = new SyncOP();
        Operation.Command = "GP";
        Operation.P1 = UID;

        GetDataOperations.Add(Operation);
    }
    public void GetScores(string UIDs)
    {
        RemoveGetOperation("GSS", null, null, null, null);

        SyncOP Operation = new SyncOP();
        Operation.Command = "GSS";
        Operation.P1 = UIDs;

        GetDataOperations.Add(Operation);
    }
    public void GetRequests(string UID)
    {
        RemoveGetOperation("GRS", null, null, null, null);

        SyncOP Operation = new SyncOP();
        Operation.Command = "GRS";
        Operation.P1 = UID;

        GetDataOperations.Add(Operation);
    }

    /// <summary>
    /// Only the newest gold value stays queued. Each post-queue change is followed by Save so that
    /// the file matches the queue.
    /// </summary>
    public void UpdatePlayerGold(string UID, int Gold)
    {
        RemovePostOperation("UPG", null, null, null, null);

        SyncOP Operation = new SyncOP();
        Operation.Command = "UPG";
        Operation.P1 = UID;
        Operation.P2 = Gold.ToString();

        PostDataOperations.Add(Operation);

        Save();
    }
    /// <summary>
    /// Appended without removing earlier entries, so each blade change is kept and is acknowledged
    /// one by one through UB elements in the reply.
    /// </summary>
    public void UpdateBlade(string UID, string BladeName)
    {
        SyncOP Operation = new SyncOP();
        Operation.Command = "UB";
        Operation.P1 = UID;
        Operation.P2 = BladeName;

        PostDataOperations.Add(Operation);

        Save();
    }
    public void UpdateSword(string UID, string abilityName, int level)
    {
        SyncOP Operation = new SyncOP();
        Operation.Command = "USW";
        Operation.P1 = UID;
        Operation.P2 = abilityName;
        Operation.P3 = level.ToString();

        PostDataOperations.Add(Operation);

        Save();
    }

    /// <summary>
    /// Appended like blade changes. The reply's RP key clears every queued RP at once.
    /// </summary>
    public void RemovePlayer(string UID)
    {
        SyncOP Operation = new SyncOP();
        Operation.Command = "RP";
        Operation.P1 = UID;

        PostDataOperations.Add(Operation);

        Save();
    }

    public void UpdateDaily(string UID, string daily)
    {
        SyncOP Operation = new SyncOP();
        Operation.Command = "UD";
        Operation.P1 = UID;
        Operation.P2 = daily;

        // Earlier queued UD entries are dropped before the new one is appended, so normally only
        // the newest daily state waits to be sent. UA, UGT and LF below follow the same pattern.
        for (int i = 0; i < PostDataOperations.Count; i++)
        {
            if(PostDataOperations[i].Command == "UD")
            {
                PostDataOperations.Remove(PostDataOperations[i]);
            }
        }
        
        PostDataOperations.Add(Operation);

        Save();
    }
    public void UpdateAnalytics(string UID, string analytics)
    {
        SyncOP Operation = new SyncOP();
        Operation.Command = "UA";
        Operation.P1 = UID;
        Operation.P2 = analytics;

        for (int i = 0; i < PostDataOperations.Count; i++)
        {
            if (PostDataOperations[i].Command == "UA")
            {
                PostDataOperations.Remove(PostDataOperations[i]);
            }
        }

        PostDataOperations.Add(Operation);

        Save();
    }
    public void UpdateGate(string UID, DateTime time)
    {
        SyncOP Operation = new SyncOP();
        Operation.Command = "UGT";
        Operation.P1 = UID;
        // Formatted as year-month-day and 24-hour time. The reply's gatetime text must equal this
        // string exactly for OnSyncSuccess to remove the entry.
        Operation.P2 = time.ToString("yyyy-MM-dd HH:mm:ss");

        for (int i = 0; i < PostDataOperations.Count; i++)
        {
            if (PostDataOperations[i].Command == "UGT")
            {
                PostDataOperations.Remove(PostDataOperations[i]);
            }
        }

        PostDataOperations.Add(Operation);

        Save();
    }

    /// <summary>
    /// Builds a string from the Command, P1, P2 and P3 of each post operation and then each get
    /// operation, skipping empty parameters and leaving out P4. It then hashes a fixed salt prefix
    /// plus that string with Common.CalculateMd5Hash. For example, one post operation
    /// LD/u1/5/1200/3 contributes "LDu151200". Any earlier TKN is removed first so the hash never
    /// covers an old token, and the new TKN is appended last.
    /// </summary>
    public void Token()
    {
        RemovePostOperation("TKN", null, null, null, null);

        string InitialTokenString = "";
        for (int i = 0; i < PostDataOperations.Count; i++)
        {
            InitialTokenString += PostDataOperations[i].Command;
            // Length is read directly, relying on SyncOP fields starting as empty strings.
            if (PostDataOperations[i].P1.Length > 0)
                InitialTokenString += PostDataOperations[i].P1;
            if (PostDataOperations[i].P2.Length > 0)
                InitialTokenString += PostDataOperations[i].P2;
            if (PostDataOperations[i].P3.Length > 0)
                InitialTokenString += PostDataOperations[i].P3;
        }
        for (int i = 0; i < GetDataOperations.Count; i++)
        {
            InitialTokenString += GetDataOperations[i].Command;
            if (GetDataOperations[i].P1.Length > 0)
                InitialTokenString += GetDataOperations[i].P1;
            if (GetDataOperations[i].P2.Length > 0)
                InitialTokenString += GetDataOperations[i].P2;
            if (GetDataOperations[i].P3.Length > 0)
                InitialTokenString += GetDataOperations[i].P3;
        }

        SyncOP TokenOperation = new SyncOP();
        TokenOperation.Command = "TKN";
        TokenOperation.P1 = Common.CalculateMd5Hash("TOKEN_SALT_PLACEHOLDER|" + InitialTokenString);

        PostDataOperations.Add(TokenOperation);

        Save();
    }

    /// <summary>
    /// Stars come from Common.getStars and travel in P4, but the acknowledgement in OnSyncSuccess
    /// matches only uid, level and score.
    /// </summary>
    public void LevelDone(string UID, int Level, int Score)
    {
        int Stars = Common.getStars(Level, Score);

        SyncOP Operation = new SyncOP();
        Operation.Command = "LD";
        Operation.P1 = UID;
        Operation.P2 = Level.ToString();
        Operation.P3 = Score.ToString();
        Operation.P4 = Stars.ToString();

        PostDataOperations.Add(Operation);

        Save();
    }
    /// <summary>
    /// Level goes in P2 and the time of the lost life in P3. Only the newest LF stays queued, and
    /// the acknowledgement matches uid and level without comparing the time.
    /// </summary>
    public void LevelFailed(string UID, DateTime TimeLostLife, int level)
    {
        SyncOP Operation = new SyncOP();
        Operation.Command = "LF";
        Operation.P1 = UID;
        Operation.P2 = level.ToString();
        Operation.P3 = TimeLostLife.ToString("yyyy-MM-dd HH:mm:ss");
        for (int i = 0; i < PostDataOperations.Count; i++)
        {
            if (PostDataOperations[i].Command == "LF")
            {
                PostDataOperations.Remove(PostDataOperations[i]);
            }
        }

        PostDataOperations.Add(Operation);

        Save();
    }

    public void UpdatePlayerInventory(string UID, string Item, int Count)
    {
        // Removes an earlier entry for the same player and item by matching the start of P2. The
        // prefix includes the closing quote and colon, so item "ab" does not match "abc". For
        // example, Item "ab" with Count 3 gives P2 {"ab":3}, and a later call with Count 5
        // replaces it with {"ab":5}.
        PostDataOperations.RemoveAll(op => op.Command == "UPI" && op.P1 == UID && op.P2.StartsWith("{\"" + Item + "\":", StringComparison.Ordinal));

        SyncOP Operation = new SyncOP();
        Operation.Command = "UPI";
        Operation.P1 = UID;
        Operation.P2 = "{\"" + Item + "\":" + Count + "}";

        PostDataOperations.Add(Operation);

        Save();
    }

    /// <summary>
    /// Appended on every call. An empty Reserved leaves P4 empty, so no p4 field is sent.
    /// </summary>
    public void SendRequest(string PlayerUID, string FriendUID, int Type, string Reserved = "")
    {
        SyncOP Operation = new SyncOP();
        Operation.Command = "SR";
        Operation.P1 = PlayerUID;
        Operation.P2 = FriendUID;
        Operation.P3 = Type.ToString();
        Operation.P4 = Reserved;

        PostDataOperations.Add(Operation);

        Save();
    }
    public void DisableRequest(string PlayerUID, string FriendUID, int Type, string Reserved = "")
    {
        SyncOP Operation = new SyncOP();
        Operation.Command = "DR";
        Operation.P1 = PlayerUID;
        Operation.P2 = FriendUID;
        Operation.P3 = Type.ToString();
        Operation.P4 = Reserved;

        PostDataOperations.Add(Operation);

        Save();
    }
    /// <summary>
    /// Searches only the unsent post queue, so it finds requests queued and not yet acknowledged.
    /// Entries with an empty P1, P2 or P3 are skipped. An empty Reserved ignores P4; otherwise P4
    /// must match.
    /// </summary>
    public bool RequestExists(string PlayerUID, string FriendUID, int Type, string Reserved = "")
    {
        for (int i = 0; i < PostDataOperations.Count; i++)
        {
            if (PostDataOperations[i].Command != "SR")
                continue;

            if (PostDataOperations[i].P1.Length == 0 || PostDataOperations[i].P2.Length == 0 || PostDataOperations[i].P3.Length == 0)
                continue;

            if (PostDataOperations[i].P1 != PlayerUID)
                continue;
            if (PostDataOperations[i].P2 != FriendUID)
                continue;
            if (PostDataOperations[i].P3 != Type.ToString())
                continue;

            if (Reserved.Length > 0 && PostDataOperations[i].P4 != Reserved)
                continue;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Sets how many sends the next sync may make. For example, 2 allows one retry, while 0 or less
    /// still sends once but clears the get queue first.
    /// </summary>
    public void SetNumberOfSynchronizeAttempts(int Number)
    {
        NumberOfSynchronizeAttempts = Number;
    }

    /// <summary>
    /// Once any old token is stripped, it returns without setting Syncing or calling either
    /// callback if both queues are empty.
    /// </summary>
    public void Synchronize(CallbackFunction OnSuccess, CallbackFunction OnFailure)
    {
        Debug.Log("Sync.Synchronize()");

        RemovePostOperation("TKN", null, null, null, null);

        if(PostDataOperations.Count == 0 && GetDataOperations.Count == 0)
        {
            return;
        }

        Syncing = true;
        this.OnSuccess = OnSuccess;
        this.OnFailure = OnFailure;

        // The token is added after the old one was stripped, so it becomes the last post operation
        // and its hash covers everything before it in the form.
        Token();

        // Falls back to a built-in address when the environment variable is unset.
        string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://gamecenter.example/pizzaninja/Insert";
        bool Empty = true;

        WWWForm wwwForm = new WWWForm();

        // Fields are named c{index}c for the command and c{index}p1 to p4 for non-empty
        // parameters. Get operations continue the numbering after the post ones. For example, with
        // post operations LD and TKN and one GP, the form carries c0c=LD, c1c=TKN and c2c=GP plus
        // their parameters.
        for (int i = 0; i < PostDataOperations.Count; i++)
        {
            wwwForm.AddField("c" + i + "c", PostDataOperations[i].Command);

            if (PostDataOperations[i].P1.Length > 0)
                wwwForm.AddField("c" + i + "p1", PostDataOperations[i].P1);
            if (PostDataOperations[i].P2.Length > 0)
                wwwForm.AddField("c" + i + "p2", PostDataOperations[i].P2);
            if (PostDataOperations[i].P3.Length > 0)
                wwwForm.AddField("c" + i + "p3", PostDataOperations[i].P3);
            if (PostDataOperations[i].P4.Length > 0)
                wwwForm.AddField("c" + i + "p4", PostDataOperations[i].P4);

            Empty = false;
        }
        for (int i = 0; i < GetDataOperations.Count; i++)
        {
            wwwForm.AddField("c" + (PostDataOperations.Count + i) + "c", GetDataOperations[i].Command);

            if (GetDataOperations[i].P1.Length > 0)
                wwwForm.AddField("c" + (PostDataOperations.Count + i) + "p1", GetDataOperations[i].P1);
            if (GetDataOperations[i].P2.Length > 0)
                wwwForm.AddField("c" + (PostDataOperations.Count + i) + "p2", GetDataOperations[i].P2);
            if (GetDataOperations[i].P3.Length > 0)
                wwwForm.AddField("c" + (PostDataOperations.Count + i) + "p3", GetDataOperations[i].P3);
            if (GetDataOperations[i].P4.Length > 0)
                wwwForm.AddField("c" + (PostDataOperations.Count + i) + "p4", GetDataOperations[i].P4);

            Empty = false;
        }

        if (Empty)
        {
            Syncing = false;
            return;
        }

        // Trace with attempts set to 2: the first send leaves 1 and a failure retries; the second
        // send leaves 0 and a second failure stops. When the count is already 0 or below, the get
        // queue is cleared after the form is built, so those fetches go out this once but are not
        // retried.
        if(NumberOfSynchronizeAttempts <= 0)
            GetDataOperations.Clear();

        NumberOfSynchronizeAttempts--;

        HTTP.Request HTTPRequest = new HTTP.Request(url, wwwForm);
        HTTPRequest.timeout = 3.0f;

        // The reply is handled on a coroutine, so Synchronize returns before the request finishes
        // and IsSyncing reports progress meanwhile.
        StartCoroutine(WaitForRequest(HTTPRequest));
    }
    private System.Collections.IEnumerator WaitForRequest(HTTP.Request HTTPRequest)
    {
        yield return HTTPRequest.Send();
        if (HTTPRequest.exception != null)
        {
            // OnFailure fires on every failed attempt, including ones that will be retried, one
            // second before the retry.
            OnFailure(HTTPRequest.exception.ToString());

            yield return new WaitForSeconds(1.0f);
            if(NumberOfSynchronizeAttempts > 0)
            {
                // Retrying exits early, so Syncing stays true and the dialog flag stays set for
                // the retried attempt's outcome.
                Synchronize(OnSuccess, OnFailure);
                yield break;
            }

            Syncing = false;
            if (SocialWrapper.facebookDialog.wasShowed)
                SocialWrapper.facebookDialog.ShowDialog(FacebookDialog.DialogType.Failed);
        }
        else
        {
            HTTP.Response MyResponse = HTTPRequest.response;
            // The caller's callback sees the raw reply before OnSyncSuccess prunes acknowledged
            // operations from the post queue.
            OnSuccess(MyResponse.Text);
            OnSyncSuccess(MyResponse.Text);
            // Get operations are treated as answered by this reply and are cleared whether or not
            // the reply mentions them.
            GetDataOperations.Clear();

            Syncing = false;
            if (SocialWrapper.facebookDialog.wasShowed)
                SocialWrapper.facebookDialog.ShowDialog(FacebookDialog.DialogType.Success);
        }

        Syncing = false;
        // Resetting the flag here means that, once set, it produces a dialog for only one sync
        // outcome.
        SocialWrapper.facebookDialog.wasShowed = false;
    }

    /// <summary>
    /// The reply is a JSON object keyed by command code. UPG, RP and USW clear every queued entry
    /// of that command, while list-valued keys remove entries matching the uid and values of each
    /// element. Missing fields stay empty strings, and for LD, LF, SR and DR the guards skip
    /// incomplete elements. A reply that does not parse returns early without saving.
    /// </summary>
    private void OnSyncSuccess(string data)
    {
        Debug.Log("Sync.OnSyncSuccess : " + data);

        SimpleJSON.JSONNode Result = SimpleJSON.JSONNode.Parse(data);
        if (Result == null)
        {
            Syncing = false;
            return;
        }

        // UPDATE GOLD
        if (Result["UPG"] != null)
        {
            RemovePostOperation("UPG");
        }
        // REMOVE PLAYER
        if (Result["RP"] != null)
        {
            RemovePostOperation("RP");
        }
        // UPDATE SWORD
        if (Result["USW"] != null)
        {
            RemovePostOperation("USW");
        }
        // UPDATE PLAYER LIFE
        if (Result["UPL"] != null)
        {
            string UsedPlayer = string.Empty;
            string Time = string.Empty;

            if (Result["UPL"]["uid"] != null)
            {
                UsedPlayer = Result["UPL"]["uid"];
            }
            if (Result["UPL"]["time"] != null)
            {
                Time = Result["UPL"]["time"];
            }

            if (UsedPlayer.Length > 0 && Time.Length > 0)
            {
                RemovePostOperation("UPL");
            }
        }
        // UPDATE BLADE
        if (Result["UB"] != null)
        {
            for (int i = 0; i < Result["UB"].Count; i++)
            {
                string BladeName = string.Empty;
                string UsedPlayer = string.Empty;

                if (Result["UB"][i]["blade"] != null)
                {
                    BladeName = Result["UB"][i]["blade"];
                }
                if (Result["UB"][i]["uid"] != null)
                {
                    UsedPlayer = Result["UB"][i]["uid"];
                }

                // A missing blade or uid leaves an empty string, which must still equal P1 or P2
                // exactly. Such an element removes nothing unless a queued entry has that field
                // empty.
                RemovePostOperation("UB", UsedPlayer, BladeName);
            }
        }

        // UPDATE DAILY
        if (Result["UD"] != null)
        {
            for (int i = 0; i < Result["UD"].Count; i++)
            {
                string Daily = string.Empty;
                string UsedPlayer = string.Empty;

                if (Result["UD"][i]["daily"] != null)
                {
                    Daily = Result["UD"][i]["daily"];
                }
                if (Result["UD"][i]["uid"] != null)
                {
                    UsedPlayer = Result["UD"][i]["uid"];
                }

                RemovePostOperation("UD", UsedPlayer, Daily);
            }
        }
        if (Result["UA"] != null)
        {
            for (int i = 0; i < Result["UA"].Count; i++)
            {
                string Analytics = string.Empty;
                string UsedPlayer = string.Empty;

                if (Result["UA"][i]["analytics"] != null)
                {
                    Analytics = Result["UA"][i]["analytics"];
                }
                if (Result["UA"][i]["uid"] != null)
                {
                    UsedPlayer = Result["UA"][i]["uid"];
                }

                RemovePostOperation("UA", UsedPlayer, Analytics);
            }
        }
        if (Result["UGT"] != null)
        {
            for (int i = 0; i < Result["UGT"].Count; i++)
            {
                string Gatetime = string.Empty;
                string UsedPlayer = string.Empty;

                if (Result["UGT"][i]["gatetime"] != null)
                {
                    Gatetime = Result["UGT"][i]["gatetime"];
                }
                if (Result["UGT"][i]["uid"] != null)
                {
                    UsedPlayer = Result["UGT"][i]["uid"];
                }

                RemovePostOperation("UGT", UsedPlayer, Gatetime);
            }
        }

        // LEVEL DONE
        if (Result["LD"] != null)
        {
            for (int i = 0; i < Result["LD"].Count; i++)
            {
                int Level = 0;
                string UsedPlayer = string.Empty;
                int Score = 0;

                if (Result["LD"][i]["level"] != null)
                {
                    Level = Result["LD"][i]["level"].AsInt;
                }
                if (Result["LD"][i]["uid"] != null)
                {
                    UsedPlayer = Result["LD"][i]["uid"];
                }
                if (Result["LD"][i]["score"] != null)
                {
                    Score = Result["LD"][i]["score"].AsInt;
                }

                if (Level > 0 && Score > 0 && UsedPlayer.Length > 0)
                {
                    // P4 is not compared. For example, element {uid u1, level 5, score 1200}
                    // removes LD/u1/5/1200 whatever star count it holds. A missing level or score
                    // leaves 0 and skips removal.
                    RemovePostOperation("LD", UsedPlayer, Level.ToString(), Score.ToString());
                }
            }
        }

        // LEVEL FAILED
        if (Result["LF"] != null)
        {
            for (int i = 0; i < Result["LF"].Count; i++)
            {
                int Level = 0;
                string UsedPlayer = string.Empty;

                if (Result["LF"][i]["level"] != null)
                {
                    Level = Result["LF"][i]["level"].AsInt;
                }
                if (Result["LF"][i]["uid"] != null)
                {
                    UsedPlayer = Result["LF"][i]["uid"];
                }

                if (Level > 0 && UsedPlayer.Length > 0)
                {
                    // Only uid and level are compared, so a queued LF for that level is removed
                    // whatever its time.
                    RemovePostOperation("LF", UsedPlayer, Level.ToString());
                }
            }
        }

        // SEND / DISABLE REQUEST
        if (Result["SR"] != null)
        {
            for (int i = 0; i < Result["SR"].Count; i++)
            {
                string PlayerUID = string.Empty;
                string FriendUID = string.Empty;
                // -1 marks a missing type so the guard below skips incomplete elements, while type
                // 0 is still accepted.
                int Type = -1;

                if (Result["SR"][i]["player_uid"] != null)
                {
                    PlayerUID = Result["SR"][i]["player_uid"];
                }
                if (Result["SR"][i]["friend_uid"] != null)
                {
                    FriendUID = Result["SR"][i]["friend_uid"];
                }
                if (Result["SR"][i]["type"] != null)
                {
                    Type = Result["SR"][i]["type"].AsInt;
                }

                if (Type >= 0 && PlayerUID.Length > 0 && FriendUID.Length > 0)
                {
                    RemovePostOperation("SR", PlayerUID, FriendUID, Type.ToString());
                }
            }
        }
        if (Result["DR"] != null)
        {
            for (int i = 0; i < Result["DR"].Count; i++)
            {
                string PlayerUID = string.Empty;
                string FriendUID = string.Empty;
                int Type = -1;

                if (Result["DR"][i]["player_uid"] != null)
                {
                    PlayerUID = Result["DR"][i]["player_uid"];
                }
                if (Result["DR"][i]["friend_uid"] != null)
                {
                    FriendUID = Result["DR"][i]["friend_uid"];
                }
                if (Result["DR"][i]["type"] != null)
                {
                    Type = Result["DR"][i]["type"].AsInt;
                }

                if (Type >= 0 && PlayerUID.Length > 0 && FriendUID.Length > 0)
                {
                    RemovePostOperation("DR", PlayerUID, FriendUID, Type.ToString());
                }
            }
        }

        // Persists the pruned post queue. A TKN entry is not acknowledged here and stays until the
        // next Synchronize or Token removes it.
        Save();
    }

    /// <summary>
    /// Overwrites sync.data under the persistent data path with only the post queue, as JSON
    /// {"c":[{"c":command,"p1":...},...]} with empty parameters omitted. The text is encrypted with
    /// Common.Encrypt and a fixed key. Get operations and timestamps are not written.
    /// </summary>
    public void Save()
    {
        string SavePath = Application.persistentDataPath + "/sync.data";

        SimpleJSON.JSONClass Data = new SimpleJSON.JSONClass();

        for (int i = 0; i < PostDataOperations.Count; i++)
        {
            Data["c"][i]["c"] = PostDataOperations[i].Command;
            if (PostDataOperations[i].P1.Length > 0)
                Data["c"][i]["p1"] = PostDataOperations[i].P1;
            if (PostDataOperations[i].P2.Length > 0)
                Data["c"][i]["p2"] = PostDataOperations[i].P2;
            if (PostDataOperations[i].P3.Length > 0)
                Data["c"][i]["p3"] = PostDataOperations[i].P3;
            if (PostDataOperations[i].P4.Length > 0)
                Data["c"][i]["p4"] = PostDataOperations[i].P4;
        }

        string dataString = Data.ToString();

        dataString = Common.Encrypt(dataString, "ENCRYPTION_KEY_PLACEHOLDER");

        System.IO.File.WriteAllText(SavePath, dataString);
    }

    /// <summary>
    /// Returns false only when the file is missing. A file that does not parse still returns true
    /// and adds nothing, and omitted fields come back as empty strings.
    /// </summary>
    public bool Load()
    {
        string SavePath = Application.persistentDataPath + "/sync.data";

        if (!System.IO.File.Exists(SavePath))
            return false;

        string dataString = System.IO.File.ReadAllText(SavePath);
        dataString = Common.Decrypt(dataString, "ENCRYPTION_KEY_PLACEHOLDER");

        SimpleJSON.JSONNode Data = SimpleJSON.JSONNode.Parse(dataString);
        if (Data != null && Data["c"] != null)
        {
            for (int i = 0; i < Data["c"].Count; i++)
            {
                string Command = string.Empty;
                string P1 = string.Empty;
                string P2 = string.Empty;
                string P3 = string.Empty;
                string P4 = string.Empty;

                if (Data["c"][i]["c"] != null)
                {
                    Command = Data["c"][i]["c"];
                }
                if (Data["c"][i]["p1"] != null)
                {
                    P1 = Data["c"][i]["p1"];
                }
                if (Data["c"][i]["p2"] != null)
                {
                    P2 = Data["c"][i]["p2"];
                }
                if (Data["c"][i]["p3"] != null)
                {
                    P3 = Data["c"][i]["p3"];
                }
                if (Data["c"][i]["p4"] != null)
                {
                    P4 = Data["c"][i]["p4"];
                }

                SyncOP Operation = new SyncOP();
                Operation.Command = Command;
                Operation.P1 = P1;
                Operation.P2 = P2;
                Operation.P3 = P3;
                Operation.P4 = P4;

                // Removing exact matches before adding keeps a repeated Load, such as from a
                // second Init, from doubling entries already queued.
                RemovePostOperation(Command, P1, P2, P3, P4);
                PostDataOperations.Add(Operation);
            }
        }

        return true;
    }
}

/// <summary>
/// One queued server command with up to four string parameters.
/// </summary>
public class SyncOP
{
    /// <summary>
    /// Set when the object is created and never saved, so entries restored by Load carry the load
    /// time.
    /// </summary>
    public DateTime Timestamp;
    public string Command;
    public string P1;
    public string P2;
    public string P3;
    public string P4;

    /// <summary>
    /// Parameters start as empty strings rather than null, which the Length checks in Token,
    /// Synchronize and Save depend on.
    /// </summary>
    public SyncOP()
    {
        Timestamp = DateTime.Now;
        Command = string.Empty;
        P1 = string.Empty;
        P2 = string.Empty;
        P3 = string.Empty;
        P4 = string.Empty;
    }
}
