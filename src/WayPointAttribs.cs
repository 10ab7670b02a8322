/*
 * Drives one level point on the map. It shows the Active, Inactive or Complete look, gives Vrchnak
 * and Krabica a material by level mode, marks levels that unlock a sword feature, and handles the
 * friend gate. Awake first collects this player's unlock requests for the level into Players, then
 * sets Bonus, then draws the point; SetState redraws after a change. A locked point shows up to
 * three gate slots as friend photos or key icons. UnlockGate and AnimShowFlag are coroutines that
 * callers can wait on.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

public class WayPointAttribs : MonoBehaviour 
{	
	public enum PointState { Active, Inactive, Complete }
	/// <summary>
	/// Read by UpdateWaypoint. Change it through SetState so the visuals follow.
	/// </summary>
	[SerializeField] public PointState State;
	/// <summary>
	/// Filled only for points that are not Inactive, from the level data.
	/// </summary>
	private LevelController.ModeType Mode;
	[SerializeField] private tk2dSprite PointInactive;
	[SerializeField] private GameObject PointActive;
	[SerializeField] private GameObject Shine;
	[SerializeField] private GameObject Vrchnak;
	[SerializeField] private GameObject Krabica;
	[SerializeField] private ParticleSystem ParticlesCup;
	[SerializeField] private EasyFontTextMesh LabelLevelActive;	
	[SerializeField] private GameObject Lock;
	[SerializeField] private tk2dSprite SpriteCup;
	[SerializeField] public int Level;
	
	//Materials
	[SerializeField] private Material[] materials;
	[SerializeField] private Material[] materialsBonus;
	
	/// <summary>
	/// One entry per gate slot, matched by index to the first three children of Lock/Gate.
	/// </summary>
	[SerializeField] private tk2dSprite[] keyIcons;
	/// <summary>
	/// Both entries play together. The end of the second one is what opens the gate.
	/// </summary>
	[SerializeField] private tk2dSpriteAnimator[] GateAnimations;
	
	[SerializeField] private SkeletonAnimation FlagSprite;	
	[SerializeField] private ParticleSystem FlagParticles;
	[SerializeField] private ParticleSystem ParticlesGateOpen;	
	[SerializeField] private ParticleSystem ParticlesGateToOpen;
	
	//Player positions
	public GameObject GatePlayerPosition;
	public GameObject PlayerPosition;
	
	//Players data
	public string[] Players;
	
	[SerializeField] private GameObject ParticlesBladeShine;	

	/// <summary>
	/// Set in the inspector or by CorrectLast. A locked point shows the gate.
	/// </summary>
	[SerializeField] private bool Locked = false;
	/// <summary>
	/// Set true by the Complete state, by three or more unlock requests, or by the end of the gate
	/// animation. Only CorrectLast clears it.
	/// </summary>
	[SerializeField] private bool Open = false;
	/// <summary>
	/// Only ever set true, never cleared.
	/// </summary>
	private bool Bonus;
	[SerializeField] private bool LastLevel;

	/// <summary>
	/// Keeps UnlockGate in its wait loop until OpenGateLevel clears it.
	/// </summary>
	private bool gateAnimInProgress;
	
	/// <summary>
	/// Order matters. Players must exist before UpdateWaypoint passes them to SetMiniPhoto, and
	/// Bonus must be set before the sprite choice at the end of UpdateWaypoint.
	/// </summary>
	void Awake () 
	{						
		InitializeRequestToScript();
		UpdateBonusLevels();
		UpdateWaypoint();
	}
	
	void Update () 
	{
	}
	
	void UpdateBonusLevels()
	{
		foreach(SwordFeature aFeature in SwordController.GetFeatureList())
		{
			if(Level == aFeature.UnlockLevel)
			{
				Bonus = true;	
			}
		}
	}
	
	#region Update Waypoint
	
	public void UpdateWaypoint()
	{
		// Active shows the shine and the level label and hides the cup. Inactive leaves the
		// Vrchnak angle and the cup as they were. Complete also sets Open, so a completed locked
		// point shows the open gate.
		if(State == PointState.Active)
		{
			PointInactive.gameObject.SetActive(false);
			PointActive.SetActive(true);
			Shine.SetActive(true);			
			Vrchnak.transform.localRotation = Quaternion.Euler(0,0,0);			
			SpriteCup.gameObject.SetActive(false);
			LabelLevelActive.gameObject.SetActive(true);
		}
			
		else if(State == PointState.Inactive)
		{
			PointInactive.gameObject.SetActive(true);
			PointActive.SetActive(false);
			Shine.SetActive(false);			
			LabelLevelActive.gameObject.SetActive(false);
		}
		
		else if(State == PointState.Complete)
		{	
			Open = true;
			PointInactive.gameObject.SetActive(false);
			PointActive.SetActive(true);
			Shine.SetActive(false);						
			Vrchnak.transform.localRotation = Quaternion.Euler(-120f,0,0);					
			LabelLevelActive.gameObject.SetActive(true);
			// The cup appears only for a top player. It is never hidden again here if that
			// changes.
			if(PlayerData.IsTopPlayer(Level)) {
				SpriteCup.gameObject.SetActive(true);
			}
		}
		
		if(Locked)
		{
			Lock.SetActive(true);
			
			// Only the current level's closed gate gets a live collider and the glow particles.
			if(Level == PlayerData.currentLevel && !Open)
			{
				Lock.transform.FindChild("Gate").GetComponent<Collider>().enabled = true;
				ParticlesGateToOpen.gameObject.SetActive(true);
			}
			else
			{
				ParticlesGateToOpen.gameObject.SetActive(false);
				Lock.transform.FindChild("Gate").GetComponent<Collider>().enabled = false;
			}
			
			if(Open)
			{
				Lock.transform.FindChild("Close").gameObject.SetActive(false);
				Lock.transform.FindChild("Open").gameObject.SetActive(true);	
			}
			else
			{
				Lock.transform.FindChild("Close").gameObject.SetActive(true);
				Lock.transform.FindChild("Open").gameObject.SetActive(false);
			}
			SetMiniPhoto(Players);
		}
		else
		{
			Lock.SetActive(false);
		}
		
		if(State != PointState.Inactive)
		{
			LevelController aLevel = ScriptLevelUpdater.GetLevel(Level);
			Mode = aLevel.LevelMode;

			// Material index by mode: Time 0, Energy 1, Lives 2, Order 3, Ingredients 4, Target
			// and Count 5, OrderByCount 7, LivesByCount 8. Any other mode keeps the current
			// material.
			if(Mode == LevelController.ModeType.Energy)
			{
				Vrchnak.GetComponent<Renderer>().material = materials[1];
				Krabica.GetComponent<Renderer>().material = materials[1];			
			}
			
			else if(Mode == LevelController.ModeType.Ingredients)
			{
				Vrchnak.GetComponent<Renderer>().material = materials[4];
				Krabica.GetComponent<Renderer>().material = materials[4];			
			}
			
			else if(Mode == LevelController.ModeType.Lives)
			{
				Vrchnak.GetComponent<Renderer>().material = materials[2];
				Krabica.GetComponent<Renderer>().material = materials[2];					
			}
			
			else if(Mode == LevelController.ModeType.Order)
			{
				Vrchnak.GetComponent<Renderer>().material = materials[3];
				Krabica.GetComponent<Renderer>().material = materials[3];			
			}
			
			else if(Mode == LevelController.ModeType.Time)
			{
				Vrchnak.GetComponent<Renderer>().material = materials[0];
				Krabica.GetComponent<Renderer>().material = materials[0];
			}
			
			else if(Mode == LevelController.ModeType.Target || Mode == LevelController.ModeType.Count)
			{
				Vrchnak.GetComponent<Renderer>().material = materials[5];
				Krabica.GetComponent<Renderer>().material = materials[5];
			}
			
			else if(Mode == LevelController.ModeType.LivesByCount)
			{
				Vrchnak.GetComponent<Renderer>().material = materials[8];
				Krabica.GetComponent<Renderer>().material = materials[8];
			}
			
			else if(Mode == LevelController.ModeType.OrderByCount)
			{
				Vrchnak.GetComponent<Renderer>().material = materials[7];
				Krabica.GetComponent<Renderer>().material = materials[7];					
			}
			
			LabelLevelActive.Text = Level.ToString();
			// For example, level 12 renames the object to WayPoint12.
			transform.name = "WayPoint"+Level;					
		}	
		if(Bonus)
		{
			PointInactive.SetSprite("no level_bladepoint");
			ParticlesBladeShine.SetActive(true);
		}
		else
		{
			PointInactive.SetSprite("no level");
			ParticlesBladeShine.SetActive(false);		
		}
	}	
	
	#endregion
	
	#region Change point state
	
	public void SetState(PointState state)
	{
		State = state;
		UpdateWaypoint();
	}
	
	/// <summary>
	/// Shows the completed look without changing State or Open and without touching the cup, gate
	/// or materials. A later UpdateWaypoint redraws the point from the real State.
	/// </summary>
	public void SetStateFakeComplete()
	{
		PointInactive.gameObject.SetActive(false);
		PointActive.SetActive(true);
		Shine.SetActive(false);						
		Vrchnak.transform.localRotation = Quaternion.Euler(-120f,0,0);
		LabelLevelActive.gameObject.SetActive(true);
		LabelLevelActive.Text = Level.ToString();
	}
	
	#endregion
	
	#region Initialisation
	
	/// <summary>
	/// Overrides the angle UpdateWaypoint sets, which is 0 for Active and -120 for Complete.
	/// </summary>
	public void InitAnim(float angle)
	{
		Vrchnak.transform.localRotation = Quaternion.Euler(angle,0,0);
	}
	
	/// <summary>
	/// Scales the cup to zero, so it stays invisible until something scales it back up.
	/// </summary>
	public void InitCupAnim()
	{
		SpriteCup.transform.localScale = Vector3.zero;
	}
	
	#endregion
	
	#region Getters
	
	public GameObject GetVrchnak()
	{
		return Vrchnak;
	}
	
	public tk2dSprite GetCup()
	{
		return SpriteCup;
	}	
	
	public ParticleSystem GetCupParticles()
	{
		return ParticlesCup;
	}
	
	public bool IsLocked()
	{
		return Locked;
	}
	
	public bool IsOpen()
	{
		return Open;
	}
	
	public bool IsLast()
	{
		return LastLevel;
	}
	
	/// <summary>
	/// Each friend unlock takes 666 off 1999: zero friends gives 1999, one gives 1333, two give
	/// 667, three give 1. Level 19 differs: if gold is below the price on a call while nothing is
	/// stored yet, gold + 10 is stored under the key and returned on every later call. For example,
	/// 500 gold gives 510. If gold covers the price, nothing is stored and later calls recompute.
	/// </summary>
	public int getUnlockPrice(){
		int playerPrice = 666;
	
		int reqPrice = 1999;
		
		for(int i = Players.Length ; i > 0 ; i--)
		{
			reqPrice -= playerPrice;
		}
		
		if(Level == 19){
			int price;
			if(PlayerPrefs.GetInt("key_ufgprice",-1)==-1){
				if(PlayerData.GetGold() < reqPrice){
					price = PlayerData.GetGold() + 10;
					PlayerPrefs.SetInt("key_ufgprice",price);
					
				}else{
					price = reqPrice;
				}
			}else{
				price = PlayerPrefs.GetInt("key_ufgprice",-1);
			}
			reqPrice = price;
		}	
		return reqPrice;
	}
	
	/// <summary>
	/// Keeps requests addressed to this player, of type 5, whose Reserved field holds this level as
	/// text. Walking backwards makes the result run in reverse of PlayerRequests order.
	/// </summary>
	ArrayList GetUnlocks()
	{
		ArrayList Unlocks = new ArrayList();
		ArrayList Requests = PlayerData.PlayerRequests;
		
		for(int i = Requests.Count - 1; i >= 0; i--)
		{
			
			RequestData req = Requests[i] as RequestData;
			
			if(req.FriendUID != PlayerData.uid)
				continue;
			
			if(req.Type == 5)
			{
				if(req.Reserved == Level.ToString())
					Unlocks.Add(req);
			}
		}
		
		return Unlocks;
	}
	
	#endregion
	
	/// <summary>
	/// Players[i] copies Unlocks[i], so the order of Unlocks is kept. Photos are drawn here only
	/// when logged in to Facebook; UpdateWaypoint draws them again for locked points either way.
	/// </summary>
	void InitializeRequestToScript()
	{		
		ArrayList Unlocks = GetUnlocks();		
		
		Players = new string[Unlocks.Count];
		
		for(int i = Unlocks.Count - 1; i >= 0; i--)
		{
			RequestData req = Unlocks[i] as RequestData;
			Players[i] = req.PlayerUID;
	  	}
		
		if(FB.IsLoggedIn)
		{
			SetMiniPhoto(Players);			
		}
		
		if(Unlocks.Count >= 3)
			Open = true;
	}
	
	/// <summary>
	/// With fewer than three entries, adds one empty slot at the end. For example, two entries
	/// become three with a null last entry. At three or more, nothing changes.
	/// </summary>
	public void InitPlayersUnlock() 
	{
		if(Players.Length < 3) 
		{
			string[] tmp = Players;
			Players = new string[tmp.Length+1];
			
			for(int i = 0; i < tmp.Length; i++) {
				Players[i] = tmp[i];
			}
		}
	}
	
	/// <summary>
	/// The parameter hides the field, so the caller chooses which list is drawn. A null list shows
	/// three off keys. Otherwise the first three entries at most are drawn: the listed IDs show an
	/// on key, and other IDs show a photo. Remaining slots show off keys, so a single entry of "2"
	/// gives one on key and two off keys.
	/// </summary>
	public void SetMiniPhoto(string[] Players)
	{		
		if(Players == null)
		{
			for(int i = 0; i < 3; i++)
			{
				tk2dSprite GatePart = Lock.transform.FindChild("Gate").GetChild(i).GetComponent<tk2dSprite> ();
				GatePart.gameObject.SetActive(false);
				keyIcons[i].gameObject.SetActive(true);
				keyIcons[i].SetSprite("gate_key_off");
			}
			return;
		}
		
		int keyCount;
		if(Players.Length > 3)
		{
			keyCount = 3;
		}
		else
		{
			keyCount = Players.Length;
		}
		
		for(int i=0; i<keyCount; i++)
		{
			if(Players[i] == "997" || Players[i] == "998" || Players[i] == "999" || Players[i] == "1" || Players[i] == "2" || Players[i] == "3")
			{
				tk2dSprite GatePart = Lock.transform.FindChild("Gate").GetChild(i).GetComponent<tk2dSprite> ();
				GatePart.gameObject.SetActive(false);
				keyIcons[i].gameObject.SetActive(true);
				keyIcons[i].SetSprite("gate_key_on");
			}
			else
			{
				tk2dSprite GatePart = Lock.transform.FindChild("Gate").GetChild(i).GetComponent<tk2dSprite> ();
				GatePart.gameObject.SetActive(true);
				keyIcons[i].gameObject.SetActive(false);
				PlayerData.CreatePlayerSprite(GatePart,Players[i]);	
			}
		}
		for(int i=keyCount; i<3; i++)
		{
			tk2dSprite GatePart = Lock.transform.FindChild("Gate").GetChild(i).GetComponent<tk2dSprite> ();
			GatePart.gameObject.SetActive(false);
			keyIcons[i].gameObject.SetActive(true);
			keyIcons[i].SetSprite("gate_key_off");
		}		
	}
	
	#region Unlock Gate

	/// <summary>
	/// Disables the gate collider first, so it cannot be triggered twice. It then runs the lock
	/// animation, redraws the slots and plays both gate clips. It finishes only after the second
	/// clip ends, plus 0.5 s.
	/// </summary>
	public IEnumerator UnlockGate()
	{
		ParticlesGateToOpen.gameObject.SetActive(false);
		Lock.transform.FindChild("Gate").GetComponent<Collider>().enabled = false;
		GameObject close = Lock.transform.FindChild("Close").gameObject;
		tk2dSprite lockSprite = close.transform.FindChild("Lock").GetComponent<tk2dSprite>();
		yield return StartCoroutine(AnimateLockOnGate(lockSprite, close));
		Lock.transform.FindChild("Open").gameObject.SetActive(true);
		SetMiniPhoto(Players);
		gateAnimInProgress = true;
		GateAnimations[0].Play();
		GateAnimations[1].Play();
		// Assigning with = replaces any earlier completion handler on this animator.
		GateAnimations[1].AnimationCompleted = (spr, clip) => HandleCompleteDelegate(spr, clip);
		while(gateAnimInProgress) {
			yield return null;
		}
	}
	
	/// <summary>
	/// Pulses the lock for about 0.67 s (rate 1.5), starts the particles, fades the lock out over 1
	/// s, then hides the whole closed group.
	/// </summary>
	private IEnumerator AnimateLockOnGate(tk2dSprite lockSprite, GameObject parent)
	{
		float t = 0;
		while(t < 1f)
		{
			lockSprite.transform.localScale = myTween.easePulse(Vector3.one, 0.25f, t);
			yield return null;
			t += 1.5f * Time.deltaTime;			
		}
		
		ParticlesGateOpen.Play();
		
		t = 0;
		while(t < 1f)
		{
			lockSprite.color = new Color(lockSprite.color.r, lockSprite.color.g, lockSprite.color.b, (1-t));
			yield return null;
			t += Time.deltaTime;			
		}
		
		parent.SetActive(false);
	}
	
	void HandleCompleteDelegate(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip)
	{
		StartCoroutine(OpenGateLevel());
	}
	
	IEnumerator OpenGateLevel()
	{
		yield return new WaitForSeconds(0.5f);
		Open = true;
		gateAnimInProgress = false;
	}
	
	#endregion

	/// <summary>
	/// Forces a closed, locked gate. UpdateWaypoint has to run afterwards for this to show, and a
	/// Complete state sets Open back to true there.
	/// </summary>
	public void CorrectLast()
	{
		Locked = true;
		Open = false;
	}

	/// <summary>
	/// Fades the flag in over 1 s, 100 units above its rest spot at triple scale. It then drops and
	/// shrinks with speed starting at 0.5 and rising by 8 per second, which takes about 0.44 s.
	/// Last comes a 1/3 s pulse, then particles and the looping animation.
	/// </summary>
	public IEnumerator  AnimShowFlag()
	{
		FlagSprite.gameObject.SetActive(true);
		
		Vector3 endPos = FlagSprite.transform.localPosition;
		
		Vector3 startPos = new Vector3(endPos.x, endPos.y + 100, endPos.z);
		
		FlagSprite.transform.localPosition = startPos;		
		FlagSprite.transform.localScale = Vector3.one * 3;
		
		FlagSprite.skeleton.SetColor(new Color(FlagSprite.skeleton.R, FlagSprite.skeleton.G, FlagSprite.skeleton.B, 0));
		
		float speed = 0.5f;
		
		float t = 0;
		while(t < 1f)
		{						
			FlagSprite.skeleton.SetColor(new Color(FlagSprite.skeleton.R, FlagSprite.skeleton.G, FlagSprite.skeleton.B, t));
			
			yield return null;
			
			t += Time.deltaTime;		
		}
		FlagSprite.skeleton.SetColor(new Color(FlagSprite.skeleton.R, FlagSprite.skeleton.G, FlagSprite.skeleton.B, 1));
		
		t = 0;
		while(t < 1f)
		{
			// Speed grows before each step, so the drop speeds up as it goes.
			speed+=Time.deltaTime*8;
			
			FlagSprite.transform.localPosition = Vector3.Lerp(startPos, endPos, t);
			FlagSprite.transform.localScale = Vector3.Lerp(Vector3.one*3, Vector3.one, t);
			
			yield return null;
			
			t += Time.deltaTime*speed;
		}
		
		FlagSprite.transform.localPosition = endPos;
		FlagSprite.transform.localScale = Vector3.one;
		
		t = 0;
		while(t < 1f)
		{
			FlagSprite.transform.localScale = myTween.easePulse(Vector3.one, 0.2f, t);
			yield return null;
			t +=  Time.deltaTime * 3;			
		}
		
		FlagSprite.transform.localPosition = endPos;
		FlagSprite.transform.localScale = Vector3.one;		
		FlagParticles.gameObject.SetActive(true);
		FlagParticles.Play();

		FlagSprite.state.SetAnimation(0, "animation", true);
	}
	
	/// <summary>
	/// Shows the flag where it is, with its loop running, and skips the intro animation.
	/// </summary>
	public void EnableFlag()
	{
		FlagSprite.gameObject.SetActive(true);
		
		FlagSprite.state.SetAnimation(0, "animation", true);
	}
}
