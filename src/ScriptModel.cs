/*
 * Drives one thrown item from launch until it is sliced. Start plays the throw sound, spins the
 * item and tints balloons; FixedUpdate keeps the shadow, the bubble drift and the bonus lift in
 * step with physics. Cut either deflects a bomb, breaks an ice shell, or, after a short delay in
 * WaitForCut, spawns the cut model and splashes and destroys the item. Freeze and Unfreeze swap
 * collision between the ice cube and the normal model, so only one of them can be hit. Touching a
 * BurnItem trigger either breaks the ice or burns the item, which changes how later cuts look.
 */
using System;
using UnityEngine;
using System.Collections;

public class ScriptModel : MonoBehaviour
{
	public delegate void OnCutEventHandler( ScriptModel sender );
	public event OnCutEventHandler OnCut;

	[SerializeField] FormationItem.ItemType itemType;
	public FormationItem.ItemType ItemType { get { return itemType; } }

	[SerializeField] FormationItem.BonusType bonusType;
	public FormationItem.BonusType BonusType { get { return bonusType; } }

	[SerializeField] ScriptModelCut item_cut;
	[SerializeField] ParticleSystem burned_cut;
	[SerializeField] ParticleSystem burned;
	[SerializeField] tk2dSprite shadow;
	[SerializeField] BubbleScript bubble;

	public int forceModifier = 1;
	public Vector3 bubbleModifier = Vector3.up;

	[SerializeField] GameObject normalModel;

	[HideInInspector][SerializeField] int splashCount_min = 1;
	[HideInInspector][SerializeField] int splashCount_max = 1;
	[SerializeField] Color splashColor;
	[SerializeField] ScriptSplash[] availableSplash;

	[SerializeField] AudioClip throwSound;
	[SerializeField] AudioClip[] cutSounds;
	[SerializeField] AudioClip[] impactSounds;
	[SerializeField] AudioClip burnedSound;
	[SerializeField] AudioClip deflectSound;
	[SerializeField] AudioClip pumpkinSound;

	[SerializeField] ScriptIceCube ice_cube;

	[SerializeField] GameObject bombGlow;
	readonly Color bombColor_green = new Color( 0.2f, 1.0f, 0.31f);
	readonly Color bombColor_deflect = new Color( 0.0f, 0.68f, 0.93f);
	readonly Color bombColor_deflect_glow = new Color( 0.0f, 0.44f, 0.50f);

	private Vector3 shadowRelativePosition;


	/// <summary>
	/// Freeze state is stored only as whether the ice cube object is active, so items with no ice
	/// cube are never frozen.
	/// </summary>
	public bool isFreezed
	{
		get
		{
			return ice_cube != null && ice_cube.gameObject.activeSelf;
		}
	}

	public void Freeze()
	{
		if( ice_cube != null )
		{
			ice_cube.gameObject.SetActive( true );
			ice_cube.GetComponent<Collider>().enabled = true;
			// Turns the model's colliders off so cuts hit only the ice; Unfreeze reverses both
			// steps.
			SetColliderActive( false );
		}
	}

	public void Unfreeze()
	{
		if( ice_cube != null )
		{
			ice_cube.gameObject.SetActive( false );
			ice_cube.GetComponent<Collider>().enabled = false;
			SetColliderActive( true );
		}
	}

	public void SetColliderActive( bool active )
	{
		Collider[] cols = normalModel.GetComponents<Collider>();

		foreach( Collider col in cols )
			col.enabled = active;
	}

	private bool _isDeflectable = false;
	public bool isDeflectable
	{
		get
		{
			return _isDeflectable;
		}
		// Setting this does nothing for non-bombs. It writes sharedMaterial, so the color reaches
		// every renderer that uses those materials, not just this bomb.
		set
		{
			if( isBomb )
			{
				_isDeflectable = value;

				if( _isDeflectable )
				{
					bombGlow.GetComponent<Renderer>().sharedMaterial.color = bombColor_deflect_glow;
					normalModel.GetComponent<Renderer>().sharedMaterial.color = bombColor_deflect;
				}
				else
				{
					bombGlow.GetComponent<Renderer>().sharedMaterial.color = bombColor_green;
					normalModel.GetComponent<Renderer>().sharedMaterial.color = bombColor_green;
				}
			}
		}
	}

	public bool isCritical { get; private set; }

	public bool isBurned { get; private set; }
	public bool canBurn { get { return !isBomb && !isBonus && ItemType != FormationItem.ItemType.Balloon; } }

	/// <summary>
	/// Set by BombRepel shortly after launch, and cleared when a deflectable bomb is cut.
	/// </summary>
	public bool CanRepel { get; private set; }
	public bool isBomb { get { return ItemType == FormationItem.ItemType.Bomba; } }
	private bool isBurning = false;

	public bool isFruit
	{
		get
		{
			return ( ItemType == FormationItem.ItemType.Jahoda ||
					 ItemType == FormationItem.ItemType.Pomaranc ||
					 ItemType == FormationItem.ItemType.Hruska );
		}
	}

	public bool isBonus { get { return bonusType != FormationItem.BonusType.None; } }


	void Start()
	{
		ScriptAudio.PlaySound( throwSound );

		// The shadow offset is taken once, so FixedUpdate can keep the shadow at the same place
		// relative to the item without parenting it.
		shadowRelativePosition = shadow.transform.position - transform.position;

		// Bombs and bonuses spin only about z and get a random value for the extra y spin in
		// FixedUpdate. Other items tumble on all axes, and their fixedRotation stays 0.
		if( isBomb || isBonus )
		{
			GetComponent<Rigidbody>().AddTorque( 0.0f, 0.0f, UnityEngine.Random.Range( -5.0f, 5.0f ), ForceMode.VelocityChange );

			fixedRotation = UnityEngine.Random.Range( -5.0f, 5.0f );

			if( isBomb )
			{
				StartCoroutine( BombRepel() );

				if( ScriptAudio.isSounds )
					GetComponent<AudioSource>().Play();
			}
		}
		else
		{
			GetComponent<Rigidbody>().AddTorque(
				UnityEngine.Random.Range( -5.0f, 5.0f ),
				UnityEngine.Random.Range( -5.0f, 5.0f ),
				UnityEngine.Random.Range( -5.0f, 5.0f ),
											ForceMode.VelocityChange );
			if(ItemType == FormationItem.ItemType.Balloon) {
				// The int form of Range excludes its upper bound, so id is 0 to 3, one case each.
				// Reading .material gives this balloon its own material copy.
				int id = UnityEngine.Random.Range (0, 4);
				switch (id) {
				case 0:
					normalModel.GetComponent<Renderer>().material.color = BalloonColor1;
					break;
				case 1:
					normalModel.GetComponent<Renderer>().material.color = BalloonColor2;
					break;
				case 2:
					normalModel.GetComponent<Renderer>().material.color = BalloonColor3;
					break;
				case 3:
					normalModel.GetComponent<Renderer>().material.color = BalloonColor4;
					break;
				}
			}
		}
	}

	public static readonly Color BalloonColor1 = new Color( 1.0f, 0.0f, 1.0f );
	public static readonly Color BalloonColor2 = new Color( 1.0f, 0.84f, 0.0f );
	public static readonly Color BalloonColor3 = new Color( 0.0f, 0.67f, 1.0f );
	public static readonly Color BalloonColor4 = new Color( 0.0f, 0.77f, 0f );

	IEnumerator BombRepel()
	{
		// Repelling becomes possible 0.4 s after Start.
		yield return new WaitForSeconds( 0.8f / 2f );

		CanRepel = true;
	}


	// Update.

	private float fixedRotation;

	void FixedUpdate()
	{
		// Degrees per step are fixedRotation × 60 × step time, so a value of 5 turns 300 degrees
		// per second at first. The value then shrinks by the rigidbody's angularDrag each step;
		// for example, drag 0.05 at 0.02 s steps multiplies it by 0.999.
		transform.Rotate( 0.0f, fixedRotation * 60.0f * Time.fixedDeltaTime, 0.0f, Space.Self );
		fixedRotation *= 1.0f - GetComponent<Rigidbody>().angularDrag * Time.fixedDeltaTime;


		shadow.transform.position = transform.position + shadowRelativePosition;

		if( bubble != null && bubble.gameObject.activeSelf )
		{
			// While the bubble is shown, the item is carried 360 units per second along
			// bubbleModifier.
			GetComponent<Rigidbody>().MovePosition( GetComponent<Rigidbody>().position + 360.0f * bubbleModifier * Time.fixedDeltaTime );
		}

		// These bonus types get an upward impulse every physics step: with forceModifier 1 that is
		// 700 × step time, for example 14 per step at 0.02 s.
		if( bonusType == FormationItem.BonusType.Double || bonusType == FormationItem.BonusType.Freedom || bonusType == FormationItem.BonusType.Freeze )
		{
			GetComponent<Rigidbody>().AddForce( Vector3.up * 700 * forceModifier * Time.fixedDeltaTime, ForceMode.Impulse );
		}
	}

	/// <summary>
	/// A frozen item only loses its ice collider here; WaitForCut later knocks it back and shatters
	/// the ice. Otherwise the item can no longer be sliced. A deflectable bomb is pushed 1000 along
	/// the cut direction and returns early, with no impact sound and no WaitForCut, so it survives.
	/// </summary>
	public void Cut( Vector3 distance, float angle, bool isCritical = false )
	{
		this.isCritical = isCritical;

		if( isFreezed )
		{
			ice_cube.GetComponent<Collider>().enabled = false;
		}
		else
		{
			SetColliderActive( false );

			canSlice = false;

			if( isBomb )
			{
				if( isDeflectable )
				{
					GetComponent<Rigidbody>().AddForce( distance.normalized * 1000.0f, ForceMode.Impulse );
					CanRepel = false;

					ScriptAudio.PlaySound( deflectSound );
					return;
				}
			}
			else if( isFruit )
			{
				if( isBurned )
				{
					ParticleSystem ps = Instantiate( burned_cut, transform.position, Quaternion.Euler( angle + 180.0f, -90.0f, 0 ) ) as ParticleSystem;
					// Particle speed grows with cut length; for example, a 200-unit cut triples
					// it.
					ps.startSpeed *= ( 1.0f + distance.magnitude / 100.0f );
					Destroy( ps.gameObject, ps.duration );
				}
				else
				{
					CreateSplash( distance, angle );
				}
			}

			if( impactSounds.Length > 0 )
			{
				if( BonusType == FormationItem.BonusType.DragonEgg )
					ScriptAudio.PlaySound( impactSounds[ SwordController.GetSword().GetFeature(SwordController.Type.Vajce).CurrentLevel - 1 ] );
				else
					ScriptAudio.PlaySound( impactSounds[ UnityEngine.Random.Range( 0, impactSounds.Length ) ] );
			}
		}

		// Runs for every cut except a deflected bomb.
		StartCoroutine( WaitForCut( distance, angle ) );
	}

	IEnumerator WaitForCut( Vector3 distance, float angle )
	{
		yield return new WaitForSeconds( 0.06f );

		// A frozen item survives: it is knocked back 150 along the cut, its ice shatters, and its
		// model colliders come back 0.06 s later. After that isFreezed is false, so the next cut
		// goes the normal way.
		if( isFreezed )
		{
			GetComponent<Rigidbody>().AddForce( distance.normalized * 150.0f, ForceMode.Impulse );

			ice_cube.Cut( distance, angle );

			yield return new WaitForSeconds( 0.06f );
			SetColliderActive( true );
		}
		else
		{
			// For fruit, Cut already created the splash or burned effect, so nothing more is
			// spawned here.
			if( isFruit )
			{

			}
			else if( ItemType == FormationItem.ItemType.Balloon )
			{
				// Balloons splash in their own random tint, placed in front.
				splashColor = normalModel.GetComponent<Renderer>().material.color;
				CreateSplash( distance, angle, true );
			}
			else if( isBurned )
			{
				ParticleSystem burned = Instantiate( burned_cut, transform.position, Quaternion.Euler( angle + 180.0f, -90.0f, 0 ) ) as ParticleSystem;
				burned.startSpeed *= ( 1.0f + distance.magnitude / 100.0f );
				Destroy( burned.gameObject, burned.duration );
			}
			else
			{
				// Other items leave a cut model that is turned along the slash and scaled like the
				// item.
				ScriptModelCut model_cut = Instantiate( item_cut, transform.position, Quaternion.identity ) as ScriptModelCut;

				model_cut.transform.Rotate( 0.0f, 0.0f, angle, Space.World );

				model_cut.transform.localScale = transform.localScale;

				model_cut.Init( distance, angle, isCritical );

				CreateSplash( distance, angle );

				if( bonusType == FormationItem.BonusType.Pumpkin || bonusType == FormationItem.BonusType.MoneyBag )
				{
					if( bonusType == FormationItem.BonusType.Pumpkin )
						ScriptAudio.PlaySound( pumpkinSound );

					Destroy( model_cut.gameObject, 2.0f );
				}
			}

			if( cutSounds.Length > 0 )
			{
				ScriptAudio.PlaySound( cutSounds[ UnityEngine.Random.Range( 0, cutSounds.Length ) ] );
			}

			// Every cut that reaches this point, meaning the item was not frozen, ends with the
			// item destroyed.
			Destroy( this.gameObject );
		}
	}

	void CreateSplash( Vector3 distance, float angle, bool front = false )
	{
		// The int Range excludes its upper bound, so the + 1 makes the maximum reachable; for
		// example, 1 and 3 gives 1, 2 or 3 splashes. With no splash prefabs the loop still counts
		// down and spawns nothing.
		int splashCount = UnityEngine.Random.Range( splashCount_min, splashCount_max + 1 );

		while( splashCount > 0 )
		{
			if( availableSplash.Length > 0 )
			{
				int splashIndex = UnityEngine.Random.Range( 0, availableSplash.Length );

				ScriptSplash splash = availableSplash[ splashIndex ];

				// Each splash is placed up to 200 units along the cut direction plus a sixth of
				// the cut vector. Its z is -300 in front or 5150 behind, and it is turned roughly
				// opposite the cut, within ±60 degrees.
				Vector3 position = transform.position + distance.normalized * UnityEngine.Random.Range( 0.0f, 200.0f ) + ( distance / 6.0f );

				position = new Vector3( position.x, position.y, front ? -300.0f : 5150.0f );

				ScriptSplash newSplash = Instantiate(
					splash,
					position,
					Quaternion.Euler(0.0f, 0.0f, angle - 180.0f + UnityEngine.Random.Range(-60.0f, 60.0f))
					) as ScriptSplash;

				newSplash.color = splashColor;

				if( front )
				{
					newSplash.scale = 2.5f;
					newSplash.Duration = UnityEngine.Random.Range( 5.0f, 10.0f );

				}
				else
				{
					newSplash.scale = UnityEngine.Random.Range( 0.6f, 1.3f );
				}

			}

			splashCount--;
		}
	}

	void OnTriggerEnter( Collider collider )
	{
		// Only the first contact starts burning, because isBurning stays set afterwards. Frozen
		// items instead lose their ice collider and go through WaitForCut with a zero cut. That
		// breaks the ice without a knock, since a zero vector normalizes to zero.
		if( collider.gameObject.tag == "BurnItem" && canBurn && !isBurning )
		{
			if( isFreezed )
			{
				ice_cube.GetComponent<Collider>().enabled = false;

				StartCoroutine( WaitForCut( Vector3.zero, 0.0f ) );
			}
			else
			{
				StartCoroutine( AnimBurn() );
               

                ScriptAudio.PlaySound( burnedSound );
			} 
		}
	}

	/// <summary>
	/// Blends _Blend from 0 to 1 on every child renderer over about half a second, as t grows by 2
	/// per second. isBurned is set only at the end, so a cut during the blend still uses the
	/// unburned effects.
	/// </summary>
	IEnumerator AnimBurn()
	{
		isBurning = true;
		burned.gameObject.SetActive( true );

		Renderer[] renderers = normalModel.GetComponentsInChildren<Renderer>();

		float t = 0;

		while( t < 1.0f )
		{
			foreach( Renderer renderer in renderers )
			{
				renderer.material.SetFloat( "_Blend", t );
			}


			yield return null;
			t += 2.0f * Time.deltaTime;
		}

		isBurned = true;
	}

	/// <summary>
	/// Clears any ice, optionally clamps x to ±540, then shows the bubble. Unlike FixedUpdate, this
	/// assumes bubble is assigned.
	/// </summary>
	public void Rebound( bool limitXPosition )
	{
		Unfreeze();

		if( limitXPosition )
		{
			Rigidbody rg = GetComponent<Rigidbody>();

			if( rg.position.x > 540.0f )
				rg.position = new Vector3( 540.0f, rg.position.y, rg.position.z );

			if( rg.position.x < -540.0f )
				rg.position = new Vector3( -540.0f, rg.position.y, rg.position.z );
		}

		bubble.gameObject.SetActive( true );

		Rebounded = true;

		StartCoroutine(ReboundCoroutine() );
	}

	public bool Rebounded { get; private set; }

	private IEnumerator ReboundCoroutine()
	{
		yield return null;

		Rigidbody rigidbody = GetComponent<Rigidbody>();

		// The item is kinematic for 2.2 s, so gravity and forces stop, while FixedUpdate's
		// MovePosition drifts it along with the bubble. After that it is released with a small
		// random spin.
		rigidbody.isKinematic = true;

		// The bubble sits 150 units along negative z and faces along the camera's back direction.
		bubble.transform.position = transform.position + Vector3.back * 150.0f;

		// Change bubble rotation

		bubble.transform.LookAt( bubble.transform.position + Camera.main.transform.rotation * Vector3.back, Camera.main.transform.rotation * Vector3.up );

		yield return new WaitForSeconds( 1.1f * 2f );

        rigidbody.isKinematic = false;

		bubble.Puk();

		rigidbody.AddTorque(
			UnityEngine.Random.Range( -1.0f, 1.0f ),
			UnityEngine.Random.Range( -1.0f, 1.0f ),
			UnityEngine.Random.Range( -1.0f, 1.0f ),
			ForceMode.VelocityChange );
	}

	/// <summary>
	/// Cleared at the start of any cut on an item that is not frozen, deflected bombs included.
	/// </summary>
	public bool canSlice = true;
}
