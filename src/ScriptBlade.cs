/*
 * Drives a swipe trail that sweeps toward each position passed to MoveTo in 5-unit steps,
 * raycasting at every step and cutting the models and features it hits. Cuts on ordinary models
 * feed a combo counter that Update resolves once no cut has happened for COMBOTIME. Every instance
 * registers in a static list in Awake, so setting DefaultType reskins all live blades through the
 * Type setter.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ScriptBlade : MonoBehaviour 
{
	public enum BladeType
	{
		Default = 0,
		Freeze = 1,
		Freedom = 2,
		Double = 3,
	}

	public delegate void OnComboEventHandler(ScriptBlade sender);
	public delegate void OnModelHitEventHandler(ScriptBlade sender, ScriptModel hit);
	public delegate void OnFeatureHitEventHandler(ScriptBlade sender, ScriptFeature hit);

	//----------------------- Private Members -----------------------
	private const float MIN_MAGNITUDE = 5;
	private const float COMBOTIME = 0.2f;
	/// <summary>
	/// This is the layer mask for the raycast in MoveTo. HandleHit acts only on hits in MODEL_LAYER
	/// or FEATURE_LAYER.
	/// </summary>
	private const int HIT_LAYER_MASK = 1792;
	private const int MODEL_LAYER = 8;
	private const int FEATURE_LAYER = 9;
	
	[SerializeField]
	private ScriptBladeFlash bladeFlashPrefab;

	[SerializeField]
	private ParticleSystem[] freezeParticles;
	[SerializeField]
	private ParticleSystem[] freedomParticles;
	[SerializeField]
	private ParticleSystem[] doubleParticles;

	[SerializeField]
	private SpriteRenderer bladeSpike;
	[SerializeField]
	private Sprite defaultSprite;
	[SerializeField]
	private Sprite freezeSprite;
	[SerializeField]
	private Sprite freedomSprite;
	[SerializeField]
	private Sprite doubleSprite;

	[SerializeField]
	private Material defaultMaterial;
	[SerializeField]
	private Material freezeMaterial;
	[SerializeField]
	private Material freedomMaterial;
	[SerializeField]
	private Material doubleMaterial;

	[SerializeField]
	private AudioClip[] swipeSounds;
	[SerializeField]
	private AudioClip[] sliceSounds;
	[SerializeField]
	private AudioClip[] comboSounds;

	private BladeType type;
	private float lastCutTime;
	private float whooshDistance;

	public event OnComboEventHandler OnCombo;
	public event OnModelHitEventHandler OnModelHit;
	public event OnFeatureHitEventHandler OnFeatureHit;

	/// <summary>
	/// Filled in Awake and emptied in OnDestroy; the DefaultType setter walks it.
	/// </summary>
	private static List<ScriptBlade> activeBlades = new List<ScriptBlade>();

	private static BladeType defaultType = BladeType.Default;

	public static BladeType DefaultType 
	{
		get { return defaultType; }
		set 
		{ 
			defaultType = value;
			foreach(ScriptBlade blade in ScriptBlade.activeBlades)
				blade.Type = ScriptBlade.defaultType;
		}
	}

	public BladeType Type
	{
		get { return type; }
		set 
		{
			type = value;
			// Only the chosen type's particles emit, and Default turns all three sets off. The
			// spike sprite and trail material follow the type.
			switch (type) 
			{
				case BladeType.Freeze:
					this.SetEnableEmissions (this.freezeParticles, true);
					this.SetEnableEmissions (this.freedomParticles, false);
					this.SetEnableEmissions (this.doubleParticles, false);
					this.bladeSpike.sprite = this.freezeSprite;
					this.GetComponent<Renderer>().material = this.freezeMaterial;
					break;
				case BladeType.Freedom:
					this.SetEnableEmissions (this.freezeParticles, false);
					this.SetEnableEmissions (this.freedomParticles, true);
					this.SetEnableEmissions (this.doubleParticles, false);
					this.bladeSpike.sprite = this.freedomSprite;
					this.GetComponent<Renderer>().material = this.freedomMaterial;
					break;
				case BladeType.Double:
					this.SetEnableEmissions (this.freezeParticles, false);
					this.SetEnableEmissions (this.freedomParticles, false);
					this.SetEnableEmissions (this.doubleParticles, true);
					this.bladeSpike.sprite = this.doubleSprite;
					this.GetComponent<Renderer>().material = this.doubleMaterial;
					break;
				default:
					this.SetEnableEmissions (this.freezeParticles, false);
					this.SetEnableEmissions (this.freedomParticles, false);
					this.SetEnableEmissions (this.doubleParticles, false);
					this.bladeSpike.sprite = this.defaultSprite;
					this.GetComponent<Renderer>().material = this.defaultMaterial;
					break;
			}
		}
	}

	public void DisableAllEmissions() 
	{
		// Only the current type's set is turned off, so Default does nothing here. The sprite and
		// material are kept.
		switch (type) 
		{
			case BladeType.Freeze:
				this.SetEnableEmissions (this.freezeParticles, false);
				break;
			case BladeType.Freedom:
				this.SetEnableEmissions (this.freedomParticles, false);
				break;
			case BladeType.Double:
				this.SetEnableEmissions (this.doubleParticles, false);
				break;
		}
	}

	private void SetEnableEmissions(ParticleSystem[] particles, bool enableEmissions) 
	{
		foreach (ParticleSystem particle in particles) 
		{
			// Null array entries are skipped.
			if (particle != null)
				particle.enableEmission = enableEmissions;
		}
	}

	public int ItemsInCombo { get; private set; }
	//-------------------------------------------------
	/// <summary>
	/// Gets a value indicating whether this instance is interrupted.
	/// </summary>
	/// <value><c>true</c> if this instance is interrupted; otherwise, <c>false</c>.</value>
	public bool isInterrupted { get; private set; }
	
	//-------------------------------------------------
	public Vector3 LastCutPosition { get; private set; }

    //----------------------- Methods -----------------------	
	private void Awake()
	{
		// The blade starts hidden; MoveTo activates it on the first move longer than
		// MIN_MAGNITUDE.
		this.gameObject.SetActive(false);
		ScriptBlade.activeBlades.Add(this);
		this.Type = ScriptBlade.DefaultType;

		isInterrupted = false;
		lastCutTime = 0f;		
		whooshDistance = UnityEngine.Random.Range(800, 3000);
	}

	private void OnDestroy() 
	{
		ScriptBlade.activeBlades.Remove(this);
	}

	private void Update()
	{
		// Scale and trail width drop by 10% each frame, so ten idle frames leave about 35% of the
		// size MoveTo sets.
		transform.localScale *= 0.9f;
		(GetComponent<Renderer>() as TrailRenderer).startWidth *= 0.9f;
		
		// A combo ends once no counted cut has happened for 0.2 s. Three or more items then play a
		// sound and raise OnCombo, and the counter is cleared every frame while this stays true.
		if (Time.timeSinceLevelLoad - lastCutTime > COMBOTIME)
		{
			if (ItemsInCombo > 2) 
			{
				// Three items pick comboSounds[0] and four pick [1]; any count past the array
				// clamps to its last clip.
				ScriptAudio.PlaySound (this.comboSounds[(ItemsInCombo - 3) < this.comboSounds.Length? ItemsInCombo-3 : this.comboSounds.Length-1]);
				if (OnCombo != null) OnCombo(this);
			}
			ItemsInCombo = 0;
		}
	}

	public void MoveTo(Vector3 position)
	{
		RaycastHit hit = new RaycastHit();
		
		Vector3 distance = position - transform.position;
		// A move of MIN_MAGNITUDE or less leaves the blade in place, so small moves add up across
		// calls until the gap exceeds 5.
		if (distance.magnitude > MIN_MAGNITUDE)
		{
			gameObject.SetActive(true);

			float angle = Common.Angle(distance);
			transform.localEulerAngles = new Vector3(0,0,angle);
			this.transform.localScale = Vector3.one;
			(GetComponent<Renderer>() as TrailRenderer).startWidth = 49;
				
			do
			{
				// Casts along +z from the current point before each step. A 23-unit move tests
				// offsets 0, 5, 10, 15 and 20; the endpoint is tested at the start of the next
				// move.
				if (Physics.Raycast( transform.position, -Vector3.back, out hit, 5500, HIT_LAYER_MASK )) HandleHit(hit, distance, angle);
				// A non-deflectable bomb sets isInterrupted, which stops the sweep at the point of
				// the hit.
				if (isInterrupted) break;
				
				// MoveTowards lands exactly on the target once it is closer than one step, which
				// is what ends the loop.
				transform.position = Vector3.MoveTowards( transform.position, position, MIN_MAGNITUDE );
				// A swipe sound plays after a random 800 to 2999 units of travel, counted per
				// step.
				whooshDistance -= MIN_MAGNITUDE;
				if (whooshDistance <= 0) 
				{
					ScriptAudio.PlaySound ( this.swipeSounds[UnityEngine.Random.Range(0, this.swipeSounds.Length)] );
					whooshDistance = UnityEngine.Random.Range(800, 3000);
				}
			}
			while (transform.position != position);
		}
	}

	private void HandleHit(RaycastHit hit, Vector3 distance, float angle)
	{
		if (hit.collider.gameObject.layer == MODEL_LAYER)
		{ 
			ScriptModel model = hit.transform.GetComponent<ScriptModel>();
			
			bool isCritical = false;
			// Bombs, frozen or burned models and balloons are still cut, but only other models
			// count toward the combo and LastCutPosition.
			if (model.isBomb)
			{
				if (!model.isDeflectable) isInterrupted = true;				
			}
			else if (!model.isFreezed && !model.isBurned && model.ItemType != FormationItem.ItemType.Balloon)
			{
				// This gives a 5 in 100 chance of a critical cut.
				isCritical = UnityEngine.Random.Range(0, 100) < 5;
				lastCutTime = Time.timeSinceLevelLoad;
				LastCutPosition = hit.transform.position;
				ItemsInCombo++;
			}

			model.Cut(distance, angle, isCritical);
			// The flash is placed at the model's x and y but the blade's z, rotated to the swipe
			// angle.
			ScriptBladeFlash flash = UnityEngine.Object.Instantiate(bladeFlashPrefab, new Vector3(model.transform.position.x, model.transform.position.y, transform.position.z), Quaternion.Euler(0, 0, angle)) as ScriptBladeFlash;
			flash.isCritical = model.isFreezed || isCritical;
			ScriptAudio.PlaySound( this.sliceSounds[UnityEngine.Random.Range(0, this.sliceSounds.Length)] );

			if (OnModelHit != null) 
				OnModelHit (this, model);
		}
		else if (hit.collider.gameObject.layer == FEATURE_LAYER) 
		{
			ScriptFeature feature = hit.transform.GetComponent<ScriptFeature>();
			// Features get the blade position rather than the hit point.
			feature.Cut(transform.position, distance, angle);
			if (OnFeatureHit != null) OnFeatureHit (this, feature);
		}
	}
}
