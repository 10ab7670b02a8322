using System;
using System.Collections;
using System.Collections.Generic;
using Vectrosity;
using UnityEngine;

/// <summary>
/// Class that handles the behavior of the page inside a dialog that displays the players' friends, those that also play the game and earn more coins
/// </summary>
public class FriendListArea : Area {
    #region public members
    public enum PositionResultChange {
        Cup,
        NoCup,
        None
    }
    public delegate void OnAnimationEndedHandler(PositionResultChange animationResult);
    /// <summary>
    /// Animation with the result of how the player changed his position in the dialog
    /// </summary>
    public event OnAnimationEndedHandler OnAnimationEnded;
    #endregion
    #region serialized members
    [SerializeField] FriendListAreaPlayer PrefabPlayer;				// The prebad of the player
    [SerializeField] GameObject WoodBottom;							// The bottom graphic of the wood border for the area
    [SerializeField] GameObject WoodTop;							// The top graphic of the wood border for the area
    [SerializeField] GameObject ScrollableArea;						// The area of the dialog in which the friends players are placed
    [SerializeField] GameObject ScrollableContent;					// The scrollable are of the dialog that holds all the player object that are placed inside it
    [SerializeField] tk2dUIScrollableArea t2dScroll;                    // The object that handles the scrolling of the dialog
    [SerializeField] GameObject Invite;								// The invite friends button of the dialog
    [SerializeField] FacebookConnectMessage FacebookConnectPrefab;	// The prefab message about logging in with facebook or with a guest
    #endregion
    #region private members
    private int GlobalPosition = 1;
    private int playerPosition;			// The position of the player according to his/hers level
    /// <summary>
    /// True while no entry animation runs; AnimateScoreChange waits on it so the score count starts
    /// only after the player row has popped in.
    /// </summary>
    private bool bStartAnimFinished = true;         // When the player's awards animation is finished, so that the animation for the other players can begin
    private List<Friend> SortedFriends;				// All the players sorted by the level
    private int level;							    // The current level of the player
    private FriendListAreaPlayer PlayerObject;      // The reference to the player's object in the table
    private List<FriendListAreaPlayer> Players;		// All the players object in the table
    private int animationScore;						// The player's score for the current level
    private bool skipAnim;							// In case the player has pressed the Skip Animation button, change the state of the dialog
    #endregion
    #region public methods
    /// <summary>
    /// Init the specified level. Create all the player's object according to his level and who is loged in with facebook
    /// </summary>
    /// <param name='level'>
    /// Player level
    /// </param>
    public void Init(int level) {
        this.level = level;
        this.skipAnim = false;
        // The handler is removed before it is added, so calling Init again keeps one subscription
        // and AnimPlayer starts once.
        OnStatusChanged -= new OnStatusChangedEventHandler(OnAreaStatusChanged);
        OnStatusChanged += new OnStatusChangedEventHandler(OnAreaStatusChanged);
        if (this.Players == null) {
            this.Players = new List<FriendListAreaPlayer>();
        }
        else {
            this.Players.Clear();
        }

        this.t2dScroll.Value = 0f;
        this.destroyAllChildren();
        this.SortedFriends = PlayerData.SortScoresByLevel(level);
        // Level 0 builds no rows, leaving PlayerObject unset; scrollToPlayerPosition and the
        // animations then dereference it.
        if (level != 0) {
            this.addFriendsToScroll(level);
        }
        
        if (!FB.IsLoggedIn) {
           this.Invite.SetActive(false);
        }


        this.InitWoodAndInvite();
        this.scrollToPlayerPosition();
    }
    /// <summary>
    /// Invites the players.
    /// </summary>
    public void InvitePlayers() {
        List<string> UserIDS = new List<string>();
        for (int i = 0; i < PlayerData.Friends.Count; i++) {
            UserIDS.Add(PlayerData.Friends[i].UID);
        }

        SocialWrapper.InviteFriends("Invite your friends to the game", "Invite Friends", null, UserIDS.ToArray());
        Analytics.LogShareIntent("PlayDialogPanel", 1, PlayerData.Friends.Count);
    }
    /// <summary>
    /// When the dialog is being animated, skip the animation
    /// </summary>
    public void SkipAnimation() {
        // Skipping rebuilds the list from saved data, so it is meant only while a rise is still
        // running (shown score below the target).
        if (this.skipAnim) {
            return;
        }
        if (this.PlayerObject.iScore >= this.animationScore) {
            return;
        }
        // Stops the counting and swap coroutines before rows are destroyed so none touches a
        // destroyed row.
        this.StopAllCoroutines();
        this.Players.Clear();
        this.t2dScroll.Value = 0f;
	    this.destroyAllChildren();
	    this.SortedFriends = PlayerData.SortScoresByLevel(this.level);
	    if (this.level != 0) {
		    this.addFriendsToScroll(level);
	    }
		this.scrollToPlayerPosition();
        this.skipAnim = true;
        if (this.OnAnimationEnded != null) {
            this.OnAnimationEnded(PositionResultChange.None);
        }
    }
   /// <summary>
   /// Starts the change position animation, for when the player is swapping position in the table
   /// </summary>
   /// <param name='score'>
   /// Score.
   /// </param>
    public void StartChangePositionAnimation(int score) {
        this.animationScore = score;
        // No gain over the current score means nothing to animate; listeners still get None so the
        // dialog can continue.
        if (this.PlayerObject.iScore >= score) {
            if (this.OnAnimationEnded != null) {
                this.OnAnimationEnded(PositionResultChange.None);
            }
            return;
        }
        int SwapNum = 0;
        // Counts friends the new score will pass, those strictly between old and new scores; e.g.
        // old 100, new 500, friends at 300 and 450 give 2 swaps.
        for (int i = this.Players.Count - 1; i >= 0; i--) {
            if (this.Players[i].iScore < score && !this.Players[i].Equals(this.PlayerObject) && this.Players[i].iScore > this.PlayerObject.iScore) {
                SwapNum++;
            }
        }

        this.StartCoroutine(AnimateScoreChange(score, SwapNum, this.PlayerObject.iScore));
    }

    #endregion
    #region private methods
    /// <summary>
    /// Places the wood borders, the invite button and the scroll area according to the screen height
    /// </summary>
    void InitWoodAndInvite() {
        float ScreenExtentsHeight = UnityEngine.Camera.main.GetComponent<tk2dCamera>().ScreenExtents.height;
        this.WoodBottom.transform.position = new Vector3(this.WoodBottom.transform.position.x, -ScreenExtentsHeight / 2, this.WoodBottom.transform.position.z);
        this.WoodTop.transform.position = new Vector3(this.WoodTop.transform.position.x, ScreenExtentsHeight / 2, this.WoodTop.transform.position.z);
        // Leaves 200 units below the top wood for the invite button when it shows, otherwise only
        // 70.
        if (this.Invite.activeSelf) {
            this.Invite.transform.position = new Vector3(this.Invite.transform.position.x, ScreenExtentsHeight / 2 - this.WoodTop.GetComponent<Renderer>().bounds.size.y - 200.0f, this.Invite.transform.position.z);
            this.ScrollableArea.transform.position = new Vector3(this.ScrollableArea.transform.position.x, ScreenExtentsHeight / 2 - this.WoodTop.GetComponent<Renderer>().bounds.size.y - 200.0f, this.ScrollableArea.transform.position.z);
        }
        else {
            ScrollableArea.transform.position = new Vector3(ScrollableArea.transform.position.x, ScreenExtentsHeight / 2 - this.WoodTop.GetComponent<Renderer>().bounds.size.y - 70, ScrollableArea.transform.position.z);
        }
    }

    /// <summary>
    /// Call back for when the dialog's area is shown
    /// </summary>
    /// <param name='area'>
    /// Area.
    /// </param>
    void OnAreaStatusChanged(Area area) {
        if (area.CurrentState == State.On) {
        }
        else if (area.CurrentState == State.SlidingOn) {
            this.StartCoroutine(this.AnimPlayer());
        }
        else if (area.CurrentState == State.Off) {
           
        }
        
    }

   
    /// <summary>
    /// Animation of the player
    /// </summary>
    IEnumerator AnimPlayer() {
        this.bStartAnimFinished = false;     // wait with animation
        PlayerObject.gameObject.transform.localScale = Vector3.zero;
        float startTime = Time.realtimeSinceStartup;
        float t = 0.0f;
        while (t < 1.0f) {
            PlayerObject.gameObject.transform.localScale = myTween.easeOutBack(Vector3.zero, Vector3.one, t);
            yield return null;
            // t grows by 0.2 times the total elapsed time each frame, not the frame delta, so it
            // speeds up; at 60 fps it reaches 1 after about 1.8 s.
            t += 5.0f * 0.04f * (Time.realtimeSinceStartup - startTime);
        }
        yield return null;
        PlayerObject.gameObject.transform.localScale = Vector3.one;
        this.bStartAnimFinished = true;
    }

    /// <summary>
    /// Since the players objects are placed in a scroll list, we need to destroy all the object that are associated with it before filling it again
    /// </summary>
    private void destroyAllChildren() {
        GlobalPosition = 1;
        // Destroy takes effect at frame end, so childCount stays fixed and the index loop still
        // reaches every child.
        for (int i = 0; i < this.ScrollableArea.transform.childCount; i++) {
            Destroy(ScrollableArea.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Sets the friend star.
    /// </summary>
    /// <param name='sprite'>
    /// Sprite.
    /// </param>
    /// <param name='stars'>
    /// Stars.
    /// </param>
    void setFriendStar(tk2dClippedSprite sprite, int stars) {
        // Fills the star sprite by clipping: 0, 1, 2, 3 stars show 0, 30, 60, 100 percent; other
        // values leave the sprite as is.
        switch (stars) {
            case 0:
                sprite.clipBottomLeft = new Vector2(0, 0);
                break;
            case 1:
                sprite.clipBottomLeft = new Vector2(0, 0.3f);
                break;
            case 2:
                sprite.clipBottomLeft = new Vector2(0, 0.6f);
                break;
            case 3:
                sprite.clipBottomLeft = new Vector2(0, 1);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Adds friends to the dialogs scroll area
    /// </summary>
    /// <param name='level'>
    /// Level of the players
    /// </param>
    void addFriendsToScroll(int level) {
        Vector3 SpawningPosition = this.ScrollableArea.transform.position;
        SpawningPosition.z = SpawningPosition.z - 1.0f;
        SpawningPosition.x += 115.0f;
        SpawningPosition.y += 25.0f;
        // A local that shadows the field; row numbering restarts at 1 here, independent of the
        // field reset in destroyAllChildren.
        int GlobalPosition = 1;
        float LengthOfContent = 0.0f;
        if (!FB.IsLoggedIn) {
            foreach (Friend f in this.SortedFriends) {
                FriendListAreaPlayer go = Instantiate(this.PrefabPlayer, SpawningPosition, Quaternion.identity) as FriendListAreaPlayer;
                go.transform.parent = this.ScrollableArea.transform;
                
                if (f.UID.Equals(PlayerData.uid)) {
                    // Scores are stored by level from 0, so level 1 reads Scores[0]; level must be
                    // at least 1.
                    go.InitAsPlayer(GlobalPosition, f.Name, f.Scores[level - 1]);
                    PlayerObject = go;
                    Players.Add(PlayerObject);
                }
                else {
                    go.InitAsVirtualFriend(GlobalPosition, f.Name, f.Scores[level - 1], f.VirtualAvatar);
                    Players.Add(go);
                }
                // Each row is 95 units tall, so eight friends take 760 units of content.
                GlobalPosition++;       // The Base TileSize = 95
                LengthOfContent += 95.0f;
                SpawningPosition.y -= 95;
            }
            float ScreenHeight = UnityEngine.Camera.main.GetComponent<tk2dCamera>().ScreenExtents.height;
            // The scroll length is the rows' height minus the visible space between the wood
            // borders; a short list gives a negative value.
            t2dScroll.ContentLength = LengthOfContent - (ScreenHeight - this.WoodTop.GetComponent<Renderer>().bounds.size.y - this.WoodBottom.GetComponent<Renderer>().bounds.size.y);
            t2dScroll.Value = 0f;
        }
        else {
            foreach (Friend f in this.SortedFriends) {
                FriendListAreaPlayer go = Instantiate(this.PrefabPlayer, SpawningPosition, Quaternion.identity) as FriendListAreaPlayer;
                go.transform.parent = this.ScrollableArea.transform;
                

                if (f.UID.Equals(PlayerData.uid)) {
                    go.InitAsPlayer(GlobalPosition, f.Name, f.Scores[level - 1]);
                    PlayerObject = go;
                    Players.Add(PlayerObject);
                }
                else if (f.isVirtual == true) {
                    go.InitAsVirtualFriend(GlobalPosition, f.Name, f.Scores[level - 1], f.VirtualAvatar);
                    Players.Add(go);
                }
                else {
                    go.InitAsFriend(GlobalPosition, f.Name, f.Scores[level - 1], f.UID);
                    Players.Add(go);
                }
                GlobalPosition++;
                LengthOfContent += 95.0f;
                SpawningPosition.y -= 95;
            }
            float ScreenHeight = UnityEngine.Camera.main.GetComponent<tk2dCamera>().ScreenExtents.height;
            
            // The rows take 95 units each; 258 and 30 allow for the header area and a bottom
            // margin.
            t2dScroll.ContentLength = LengthOfContent - (ScreenHeight - this.WoodTop.GetComponent<Renderer>().bounds.size.y - this.WoodBottom.GetComponent<Renderer>().bounds.size.y - 258);
            t2dScroll.ContentLength += 30.0f;       // add some more length to the scrollable area
            t2dScroll.Value = 0f;
        }
    }

    /// <summary>
    /// Scrolls to player position.
    /// Base Tile Size = 95
    /// </summary>
    void scrollToPlayerPosition() {
        float InitialScroll = 0.0f;
        if (FB.IsLoggedIn) {
            // Positions 1 to 5 are visible without scrolling; from 6 on, scroll 135 plus 98 per
            // row past 5, so position 8 scrolls 135 + 2*98 = 331.
            if (this.PlayerObject.iPosition > 5) {
                InitialScroll += 135;       // offset 
                InitialScroll += (this.PlayerObject.iPosition - 6) * 98; // 6 because from 0-5 the player is origin and will always be seen
                this.ScrollableContent.transform.localPosition = new Vector3(0.0f, InitialScroll, 0.0f);
            }
        }
    }

    /// <summary>
    /// Animates the score change with is a count to coins from one number to the other
    /// </summary>
    /// <param name='score'>
    /// Score.
    /// </param>
    /// <param name='numOfSwaps'>
    /// Number of swaps.
    /// </param>
    /// <param name='oldScore'>
    /// Old score.
    /// </param>
    IEnumerator AnimateScoreChange(int score, int numOfSwaps, int oldScore) {
        int Swaps = 0;
        while (this.bStartAnimFinished == false) {
            yield return null;
        }
        // A short pause after the pop-in before the count so the two animations read as separate
        // steps.
        yield return new WaitForSeconds(0.1f);
        float startTime = Time.realtimeSinceStartup;
        {
            float t = 0.0f;
            while (t < 1.0f) {
                PlayerObject.SetScoreText((int)Mathf.Lerp(oldScore, score,t));
                yield return null;
                // Same accelerating timing as AnimPlayer; the number counts from the old score to
                // the new.
                t += 5.0f * 0.04f * (Time.realtimeSinceStartup - startTime);
            }
        }
        PlayerObject.SetScoreText(score);

        yield return new WaitForSeconds(0.3f);

        if (PlayerObject.iPosition > 1) {
            // Players is in rank order, so the row above the player is at index iPosition - 2
            // (position 3 is index 1).
            while (PlayerObject.iScore > Players[PlayerObject.iPosition - 2].iScore) {
                if (PlayerObject.iPosition > 1) {
                    Swaps++;
                    yield return StartCoroutine(AnimationSwapPlayers(PlayerObject, Players[PlayerObject.iPosition - 2], Swaps, numOfSwaps));
                    // Both positions update after the swap animation so iPosition and Players
                    // order stay in sync for the next compare.
                    StartCoroutine(Players[PlayerObject.iPosition - 2].SetPosition(Players[PlayerObject.iPosition - 2].iPosition + 1));      // The player position and players array are synced
                    StartCoroutine(PlayerObject.SetPosition(PlayerObject.iPosition - 1));
                    if (PlayerObject.iPosition <= 1) {
                        break;
                    }
                }
            }
        }

        // Ending in the top three scrolls back to the top so the rank is in view.
        if (FB.IsLoggedIn &&  PlayerObject.iPosition < 4) {
            startTime = Time.realtimeSinceStartup;
            {
                float t = 0.0f;
                while (t < 1.0f) {
                    ScrollableContent.transform.localPosition = Vector3.Lerp(ScrollableContent.transform.localPosition, new Vector3(ScrollableContent.transform.localPosition.x, 0, ScrollableContent.transform.localPosition.z), t);
                    yield return null;
                    t += 1.0f * (Time.realtimeSinceStartup - startTime);
                }
            }
        }
        //shot cup
        if (PlayerObject.iPosition == 1) {
            if (this.OnAnimationEnded != null) {
                this.OnAnimationEnded(PositionResultChange.Cup);
            }
        }
        else {
            if (this.OnAnimationEnded != null) {
                this.OnAnimationEnded(PositionResultChange.NoCup);
            }
        }
    }

    /// <summary>
    /// Animation of swapping player position with other
    /// </summary>
    /// <param name='player'>
    /// Player.
    /// </param>
    /// <param name='friend'>
    /// The player above that he has more coins than.
    /// </param>
    /// <param name='numSwap'>
    /// Number swap.
    /// </param>
    /// <param name='totalSwaps'>
    /// Total swaps.
    /// </param>
    IEnumerator AnimationSwapPlayers(FriendListAreaPlayer player, FriendListAreaPlayer friend, int numSwap, int totalSwaps) {
        // z of -25 draws the rising player above the friend it passes.
        player.transform.localPosition = new Vector3(player.transform.localPosition.x, player.transform.localPosition.y, -25);
        float PlayerFinalY = player.transform.localPosition.y + 95;
        float FriendFinalY = friend.transform.localPosition.y - 95;
        player.SwapStart();
        friend.SwapStart();
        float FinalY = 0.0f;
        // From the second swap on, the content scrolls down one row with the player so the player
        // stays in view, while scroll is above 95.
        if (ScrollableContent.transform.localPosition.y > 95 && numSwap > 1) {
            FinalY = ScrollableContent.transform.localPosition.y - 95;
        }
        // The player grows to 115% only on the first swap and shrinks back only on the last, so
        // the enlarged row lasts through the whole climb.
        if (numSwap == 1) {
            float startTimse = Time.realtimeSinceStartup;
            {
                float t = 0.0f;
                while (t < 1.0f) {
                    player.transform.localScale = Vector3.Lerp(Vector3.one, new Vector3(1.15f, 1.15f, 1.0f), t);
                    yield return null;
                    t += 0.8f * (Time.realtimeSinceStartup - startTimse);
                }
            }
            player.transform.localScale = new Vector3(1.15f, 1.15f, 1.0f);
        }
        float startTime = Time.realtimeSinceStartup;
        {
            float t = 0.0f;
            while (t < 1.0f) {

                // Lerping from the current position with growing t gives an ease-out; the final
                // lines then snap exactly to the 95-unit targets.
                player.transform.localPosition = Vector3.Lerp(player.transform.localPosition, new Vector3(player.transform.localPosition.x, PlayerFinalY, player.transform.localPosition.z), t);
                friend.transform.localPosition = Vector3.Lerp(friend.transform.localPosition, new Vector3(friend.transform.localPosition.x, FriendFinalY, friend.transform.localPosition.z), t);
                if (ScrollableContent.transform.localPosition.y > 95 && numSwap > 1) {
                    ScrollableContent.transform.localPosition = Vector3.Lerp(ScrollableContent.transform.localPosition, new Vector3(ScrollableContent.transform.localPosition.x, FinalY, ScrollableContent.transform.localPosition.z), t);
                }
                yield return null;
                t += 1.0f * (Time.realtimeSinceStartup - startTime);
            }
        }
        player.transform.localPosition = new Vector3(player.transform.localPosition.x, PlayerFinalY, player.transform.localPosition.z);
        friend.transform.localPosition = new Vector3(friend.transform.localPosition.x, FriendFinalY, friend.transform.localPosition.z);
        if (numSwap == totalSwaps) {
            startTime = Time.realtimeSinceStartup;
            {
                float t = 0.0f;
                while (t < 1.0f) {
                    player.transform.localScale = Vector3.Lerp(new Vector3(1.15f, 1.15f, 1.0f), Vector3.one, t);
                    yield return null;
                    t += 0.8f * (Time.realtimeSinceStartup - startTime);
                }
            }
            player.transform.localScale = Vector3.one;
        }
    }

    #endregion


}
