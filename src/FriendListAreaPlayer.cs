/*
 * Fills one leaderboard row with a rank, a shortened name, a score, an avatar and a medal that
 * shows only at rank 1. The three Init methods differ in text size, background and border sprites,
 * and where the avatar comes from. On a rank change, SwapStart shrinks the rank label (and the
 * medal at rank 1) to zero. The SetPosition coroutine then writes the new rank, pops the label
 * back and, if the row ends at rank 1, plays particles, a sound and a medal pop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FriendListAreaPlayer : MonoBehaviour
{
	[SerializeField]
	private tk2dSprite			Avatar;
	[SerializeField]
	private EasyFontTextMesh	Name;
	[SerializeField]
	private EasyFontTextMesh	Score;
	[SerializeField]
	private EasyFontTextMesh	Position;
	[SerializeField]
	private tk2dSprite			Background;
	[SerializeField]
	private tk2dSprite			SpriteMedal;
	[SerializeField]
	private tk2dSprite			SpritePhotoBorder;
	[SerializeField]
	private ParticleSystem		ParticlesCup;
	[SerializeField]
	private AudioClip			SoundCup;


	/// <summary>
	/// SetScoreText and SetPosition keep these in step with the displayed labels.
	/// </summary>
	public int			iScore		{ get; private set; }
	public int			iPosition	{ get; private set; }

	public void			InitAsFriend( int position, string name, int score, string Id )
	{
		iScore		= score;
		iPosition	= position;

		Position.Text	= position.ToString ();

		// Names are cut to 9 characters, and to 5 at rank 1: "abcdefghijk" becomes "abcdefghi", or
		// "abcde" at rank 1.
		if ( name.Length > 9 )
			name = name.Substring( 0, 9 );

		if ( position == 1 && name.Length > 5 )
			name = name.Substring( 0, 5 );

		Name.Text	= name;
		Name.Size	= 20f;

		Score.Text	= score.ToString ();
		Score.Size	= 20f;

		Background.SetSprite( "friendList_bg" );

		SpritePhotoBorder.SetSprite( "map_border2" );

		PlayerData.CreatePlayerSprite( Avatar, Id );

		SetMedal( position );
	}

	public void			InitAsPlayer( int position, string name, int score )
	{
		iScore		= score;
		iPosition	= position;

		Position.Text	= position.ToString ();

		if ( name.Length > 9 )
			name = name.Substring( 0, 9 );

		if ( position == 1 && name.Length > 5 )
			name = name.Substring( 0, 5 );

		Name.Text	= name;
		Name.Size	= 22f;

		Score.Text	= score.ToString ();
		Score.Size	= 22f;

		Background.SetSprite( "friendList_player" );

		SpritePhotoBorder.SetSprite( "map_border1" );

		// Without a login, the avatar sprite is left unchanged.
		if ( FB.IsLoggedIn )
			PlayerData.CreatePlayerSprite( Avatar, PlayerData.uid );

		SetMedal( position );
	}

	public void			InitAsVirtualFriend( int position, string name, int score, string avatar )
	{
		iScore		= score;
		iPosition	= position;

		Position.Text	= position.ToString ();

		if ( name.Length > 9 )
			name = name.Substring( 0, 9 );

		if ( position == 1 && name.Length > 5 )
			name = name.Substring( 0, 5 );

		Name.Text	= name;
		Name.Size	= 20f;

		Score.Text	= score.ToString ();
		Score.Size	= 20f;

		Avatar.SetSprite( avatar );
		// Only this variant resets the avatar scale.
		Avatar.scale = Vector3.one;

		Background.SetSprite( "friendList_bg" );

		SpritePhotoBorder.SetSprite( "map_border1" );

		SetMedal( position );
	}

	private void		SetMedal( int position )
	{
		if ( position == 1 )	SpriteMedal.gameObject.SetActive( true );
		else					SpriteMedal.gameObject.SetActive( false );
	}

	/// <summary>
	/// Changes the score without touching the rank, which only SetPosition updates.
	/// </summary>
	public void			SetScoreText( int score )
	{
		Score.Text	= score.ToString ();
		iScore		= score;
	}
	
	public IEnumerator	SetPosition( int newPosition )
	{
		// Only crossing rank 1 toggles the medal, and a newly gained medal starts at zero scale so
		// the later pop grows it. A row that stays at rank 1 keeps its medal active, so it still
		// gets the celebration below.
		if ( iPosition == 1 && newPosition > 1 )
		{
			SpriteMedal.gameObject.SetActive( false );
		}
		else if ( iPosition > 1 && newPosition == 1 )
		{
			SpriteMedal.gameObject.SetActive( true );
			SpriteMedal.transform.localScale = Vector3.zero;
		}

		iPosition = newPosition;

		Position.Text	= newPosition.ToString ();

		yield return StartCoroutine( AnimScale( Position.transform, Vector3.one ) );

		if ( SpriteMedal.gameObject.activeInHierarchy )
		{
			yield return new WaitForSeconds( 0.35f );

			ParticlesCup.gameObject.SetActive( true );
			ParticlesCup.Play();
			ScriptAudio.PlaySound( SoundCup );

			yield return StartCoroutine( AnimScale( SpriteMedal.transform, Vector3.one * 0.7f ) );
		}
	}

	public void			SwapStart()
	{
		StartCoroutine( AnimScaleDown( Position.transform ) );
		// The medal shrinks only while the row holds rank 1, which matches the visibility SetMedal
		// gives it.
		if ( iPosition == 1 )
			StartCoroutine( AnimScaleDown( SpriteMedal.transform ) );
	}

	/// <summary>
	/// Always grows from zero scale, whatever the current scale is.
	/// </summary>
	IEnumerator		AnimScale( Transform obj, Vector3 finalScale )
	{
		float	startTime = Time.realtimeSinceStartup;

		// Real time is used so the animation still runs with Time.timeScale at zero; the 1.5
		// factor makes it last about 0.67 s.
		for ( float t = 0; t < 1; t = 1.5f * (Time.realtimeSinceStartup - startTime) )
		{
			obj.localScale = myTween.easeOutBack( Vector3.zero, finalScale, t );
			yield return null;
		}
		// The loop exits after a frame where t reaches 1 without applying that t, so the exact
		// final scale is set here.
		obj.localScale = finalScale;
	}

	IEnumerator		AnimScaleDown( Transform obj )
	{
		float	startTime = Time.realtimeSinceStartup;

		for ( float t = 0; t < 1; t = 1.5f * (Time.realtimeSinceStartup - startTime) )
		{
			obj.localScale = Vector3.Lerp( Vector3.one, Vector3.zero, t );
			yield return null;
		}
		obj.localScale = Vector3.zero;
	}
}
