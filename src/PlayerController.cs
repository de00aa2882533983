using UnityEngine;
using System.Collections;

public class PlayerController : MonoBehaviour {

	// ---------- Unity preferences (values by default) ----------
	private Rigidbody rigidBody;			// rigidbody reference
	public GameObject weaponAnchor;			// weapons anchor reference for empty gameobject that controls the weapons

	public GameObject gear;
	public GameObject pickUpRange;
	public GameObject particleUpgradeLevel;
	public GameObject particleUpgradeEnergy;
	private bool lastStatePlayerEnable = false;

	public bool isTutorial = false;
	// ---------- Internal preferences ----------
	private bool alive = true;						// player alive or not
	public bool playerEnabled = true;				// player controller active or not in the Game (virus)
	
	// internal variables for invulnerability
	private bool canShoot = true;					// can shoot or not
	private bool invulnerable = false;			// invulnerable value
	public float durationInvulnerability = 0.15f;	// time in seconds that player is invulnerable
	private float nextTimeVulnerable;				// last time of invulnerability to be above to compare with current
	public float energy;
	private float energyMax;
	public float energyNow;
	private Transform eyeTransform;
	private Transform lid1Transform;
	private Transform lid2Transform;
	private Animator gearAnimator;
	public Transform physicalParts;
	
	// beginning originals Materials
	private Material materialEyeOriginal;
	private Material materialGearOriginal;
	
	private bool isMoving;							// is moving or not
	public float movementSmooth;					// movement smooth factor
	[HideInInspector]
	public float speed;								// 'max' speed that player can achieve
	public float baseSpeed = 11f;

	[HideInInspector]
	public float internalSpeedIncrease;				// speed increase internal that can be used by skills or shield

	[HideInInspector]
	public float[] externalSpeedIncrease;			// speed increase variables for external events (like powerUps)
	[HideInInspector]
	public float[] externalSpeedIncreaseDuration;	// speed increase duration variables
	[HideInInspector]
	public float[] externalSpeedDecrease;			// speed decrease variables for external events
	[HideInInspector]
	public float[] externalSpeedDecreaseDuration;	// speed decrease duration variables
	private Vector3 auxMoveDirection;				// auxiliar variable for the movement direction

	public ParticleSystem particleDash;				// particle for the dash active skill
	public float dashCoolDown;						// dash reboot cool down in seconds
	public float dashSpeed;							// player speed for the duration of dash
	public float dashDuration;						// dash duration
	private bool isDashing = false;					// is player dashing or not
	private float nextDash;							// there is a time beetween dashes defined in cool down. Here the variables where the next element of time is stored.
	private float dashEnd;							// variables where we can see the time that end the duration of dash

	public ParticleSystem particleInvisible;		// particle for the invisible skill
	public ParticleSystem particleSpeedUp;			// particle for the speed

	public Material materialEyeInvisible;			// invisible eye material
	public Material materialGearInvisible;			// invisible gear material
	private bool isInvisible = false;				// is the player invisible or not
	private bool undoInvisible = false;				// is the player returning to visibility
	private float invisibleDelay;					// duration time of invisibility
	private float invisibleChange;					// useful to compare with the time in FixedUpdate

	private Animator animator;						// animator reference (virus movement etc)
	private float auxAngle;							// useful for quick angle change
	private Vector3 auxAngleVector;					// useful for quick vector change
	private float gearShootTimer = 0;				// timer for the shooting

	private SoundFXController fxController;			// virus sounds fx

	private Weapon weapon;							// main weapon of the player
	private ActiveSkill activeSkill;				// active skill of the player (choose one from initial 4 options)
	private Shield shield;							// shield of the player (protects the player from being killed)

	public GameObject radarEffect;					// Radar effect for the high scores
	public float RadarCurrentDuration {				// radar effect duration
		get{
			return this.radarCurrentDuration;
		}
		set{
			this.radarCurrentDuration = value;
		}
	}
	private float radarCurrentDuration;
	private bool isRadarEffectActive = false;		// bool to activate the effect
	private Color radarEffectColor;
	private float maxSpeedIncreaseFound;
	private float maxSpeedDecreaseFound;
	private bool hasSpeedIncrease;

	private Coroutine radarEffectCoroutineVar;		// radar coroutine

	
	private void Awake(){
		// get main components
		this.rigidBody = GetComponent<Rigidbody>();
		this.animator = GetComponent<Animator> ();
		
		eyeTransform = transform.FindChild("PhysicalParts").transform.FindChild("Eye");
		lid1Transform = transform.FindChild("PhysicalParts").transform.FindChild("Lids").transform.FindChild("Lid1");
		lid2Transform = transform.FindChild("PhysicalParts").transform.FindChild("Lids").transform.FindChild("Lid2");
		gearAnimator = gear.GetComponent<Animator> ();
		auxAngleVector = new Vector3();
		
		// initialization of power ups collections
		externalSpeedIncrease = new float[10];
		for(int i = 0 ; i < externalSpeedIncrease.Length ; i++){
			externalSpeedIncrease[i] = -1;
		}
		
		externalSpeedIncreaseDuration = new float[10];
		
		externalSpeedDecrease = new float[10];
		for(int i = 0 ; i < externalSpeedDecrease.Length ; i++){
			externalSpeedDecrease[i] = -1;
		}
		
		externalSpeedDecreaseDuration = new float[10];
		
		auxMoveDirection = new Vector3();

		this.fxController  = GetComponent<SoundFXController>();
		
		RadarCurrentDuration = 0f;


		// check if it is tutorial or not ; different build to better controls
		if(isTutorial){
			this.initBuildTutorial();
		}else{
			this.initBuild();
		}

		// set the speed as the base speed
		this.speed = this.baseSpeed;
		
		// here we set some default particles as stopped
		this.particleDash.Stop();
		this.particleInvisible.Stop();
		this.particleSpeedUp.Stop();
		
		
		// energy is the inspector starting value; without a skill both max and current energy stay
		// at 0.
		if(ActiveSkill != null){
			this.EnergyMax = this.energy;
			this.energyNow = this.energyMax;
		}else{
			this.EnergyMax = 0f;
			this.energyNow = 0f;
		}
		
		// The radar sprite starts fully transparent and hidden; radarEffectCoroutine fades it in
		// from alpha 0.
		this.radarEffectColor = this.radarEffect.GetComponent<SpriteRenderer>().color;
		this.radarEffectColor.a = 0f;
		this.radarEffect.GetComponent<SpriteRenderer>().color = radarEffectColor;
		this.radarEffect.SetActive(false);
		
		// basic observing pause and unpause, neccessary for popusp
		NotificationCenter.DefaultCenter.AddObserver(this, "gamePaused");
		NotificationCenter.DefaultCenter.AddObserver(this, "gameUnpaused");
	}
	
	// Use this for initialization
	private void Start () {
		InputController.initializeInputController();
		this.fxController.playClip("virus_landing");
	}
	
	// Update is called once per frame
	private void Update () {
		// Dash and skill input are read in Update so a press is not missed between physics steps.
		if(playerEnabled == true){
			this.checkDash();
		
			// if the player has an active skill, we check the button pressed to call the skill
			if(ActiveSkill != null){
				this.rightAction();
			}
		}
	}
	
	private void FixedUpdate () {
		if(playerEnabled == true){
			// checking for speed changes.
			this.updateTotalSpeed();
			
			// move method for the virus.
			this.move();
			
			// if it is not IN any mode that requires not to shot
			if(canShoot == true){
				this.shoot();
			}
			
			// check if the player is invulnerable
			this.checkInvulnerable();
			
			// check if the player is invisible as active skill
			if(this.isInvisible){
				this.invisible();
			}
		}else if(!this.alive){
			// if the player is dead, we stop shooting animations
			this.eyeShootAnimation(false);
		}
	}

	public void enablePlayer(){
		playerEnabled = true;
	}

	private void initBuild(){

		// load the weapon that the player has equiped in the save game
		GameObject weaponPrefab = (GameObject)Resources.Load(SavedDataController.instance.GearSavedData.EquippedWeapon);
		GameObject weaponGameObject = (GameObject) Object.Instantiate(weaponPrefab, this.transform.position, weaponPrefab.transform.rotation);
		
		weaponGameObject.transform.parent = weaponAnchor.transform;
		this.weapon = weaponGameObject.GetComponent<Weapon>();
		this.weapon.gameObject.transform.localPosition = new Vector3(0, 0, this.weapon.distanceFromPlayer);
		this.weapon.anchorPoint = weaponAnchor.transform;
		this.weapon.player = this;
		this.weapon.IsMainWeapon = true;
		this.weapon.setLevel(SavedDataController.instance.gearSavedData.WeaponLevel);

		// same with the active skill (if there is one)
		GameObject activeSkillPrefab = (GameObject)Resources.Load(SavedDataController.instance.GearSavedData.EquippedSkill);
		if(activeSkillPrefab != null){
			GameObject activeSkillGameObject = (GameObject) Object.Instantiate(activeSkillPrefab, this.transform.position, Quaternion.identity);

			activeSkillGameObject.transform.parent = physicalParts;
			
			this.ActiveSkill = activeSkillGameObject.GetComponent<ActiveSkill>();
			this.ActiveSkill.initComponents(this);
			this.ActiveSkill.setLevel(SavedDataController.instance.GearSavedData.SkillLevel);
		}

		// same with shield (if there is one)
		GameObject shieldPrefab = (GameObject)Resources.Load(SavedDataController.instance.GearSavedData.EquippedShield);
		if(shieldPrefab != null){
			GameObject shieldGameObject = (GameObject) Object.Instantiate(shieldPrefab, this.transform.position, Quaternion.identity);

			shieldGameObject.transform.parent = physicalParts;
			
			this.Shield = shieldGameObject.GetComponent<Shield>();
			this.Shield.initComponents(this);

			// The shield's own scale is multiplied by the player's scale so it fits the body; a
			// player scale of 2 doubles a shield of scale 1.
			Vector3 aux = new Vector3();
			aux = this.Shield.transform.localScale;
			aux.Scale(transform.localScale);
			this.Shield.transform.localScale = aux;
			this.Shield.setLevel(SavedDataController.instance.gearSavedData.ShieldLevel);
		}

		// finally, here we get the paint for the shooter skin
		gear.transform.GetComponentInChildren<Renderer>().material.mainTexture = (Texture)Resources.Load(SavedDataController.instance.GearSavedData.EquippedSkinGear);
		eyeTransform.GetComponent<Renderer>().materials[0].mainTexture = (Texture)Resources.Load(SavedDataController.instance.GearSavedData.EquippedSkinEye);
		eyeTransform.GetComponent<Renderer>().materials[1].mainTexture = (Texture)Resources.Load(SavedDataController.instance.GearSavedData.EquippedSkinEye);
		lid1Transform.GetComponent<Renderer>().material.mainTexture = (Texture)Resources.Load(SavedDataController.instance.GearSavedData.EquippedSkinEye);
		lid2Transform.GetComponent<Renderer>().material.mainTexture = (Texture)Resources.Load(SavedDataController.instance.GearSavedData.EquippedSkinEye);

		// we have the paints now, so we can get the unchanged material, that will be useful when player is visible again after the invisibility. we store them
		this.materialGearOriginal = gear.GetComponentInChildren<Renderer>().material;
		this.materialEyeOriginal = eyeTransform.GetComponent<Renderer>().material;
	}

	private void initBuildTutorial(){

		// in the tutorial, we load the IonCannon and a basic shield, without an active skill.
		GameObject weaponPrefab = (GameObject)Resources.Load("Prefabs/Weapons/IonCannon");
		GameObject weaponGameObject = (GameObject) Object.Instantiate(weaponPrefab, this.transform.position, weaponPrefab.transform.rotation);
		
		weaponGameObject.transform.parent = weaponAnchor.transform;
		this.weapon = weaponGameObject.GetComponent<Weapon>();
		this.weapon.gameObject.transform.localPosition = new Vector3(0, 0, this.weapon.distanceFromPlayer);
		this.weapon.anchorPoint = weaponAnchor.transform;
		this.weapon.player = this;
		this.weapon.IsMainWeapon = true;
		this.weapon.setLevel(3);

		GameObject shieldPrefab = (GameObject)Resources.Load("Prefabs/Shields/SITM");
		if(shieldPrefab != null){
			GameObject shieldGameObject = (GameObject) Object.Instantiate(shieldPrefab, this.transform.position, Quaternion.identity);

			shieldGameObject.transform.parent = physicalParts;
			
			this.Shield = shieldGameObject.GetComponent<Shield>();
			this.Shield.initComponents(this);

			Vector3 aux = new Vector3();
			aux = this.Shield.transform.localScale;
			aux.Scale(transform.localScale);
			this.Shield.transform.localScale = aux;

			((SITM)this.Shield).setLife(1000000);
			((SITM) this.Shield).setTransparentColor();
		}

		gear.transform.GetComponentInChildren<Renderer>().material.mainTexture = (Texture)Resources.Load(SavedDataController.instance.GearSavedData.EquippedSkinGear);
		eyeTransform.GetComponent<Renderer>().materials[0].mainTexture = (Texture)Resources.Load(SavedDataController.instance.GearSavedData.EquippedSkinEye);
		eyeTransform.GetComponent<Renderer>().materials[1].mainTexture = (Texture)Resources.Load(SavedDataController.instance.GearSavedData.EquippedSkinEye);
		lid1Transform.GetComponent<Renderer>().material.mainTexture = (Texture)Resources.Load(SavedDataController.instance.GearSavedData.EquippedSkinEye);
		lid2Transform.GetComponent<Renderer>().material.mainTexture = (Texture)Resources.Load(SavedDataController.instance.GearSavedData.EquippedSkinEye);

		this.materialGearOriginal = gear.GetComponentInChildren<Renderer>().material;
		this.materialEyeOriginal = eyeTransform.GetComponent<Renderer>().material;
	}

	private void move(){
		// we take the direction from the joystick and we put in our auxiliar moveDirection vector
		this.auxMoveDirection.Set(InputController.getInstance().MoveDirection.x * this.speed, 0, InputController.getInstance().MoveDirection.y * this.speed);
		
		// reduce speed while shooting
		if(this.IsShooting == true && this.isDashing == false){
			this.auxMoveDirection *= this.weapon.playerSpeedReduction;
		}
		
		// Velocity eases toward the target rather than snapping: with movementSmooth 10 and a
		// fixed step of 0.02 s, it closes 20% of the gap each physics step.
		this.rigidBody.velocity = Vector3.Lerp(this.rigidBody.velocity, this.auxMoveDirection, this.movementSmooth * Time.fixedDeltaTime);

		if(InputController.getInstance().MoveDirection.x != 0){
			this.IsMoving = true;
		}else if(InputController.getInstance().MoveDirection.y != 0){
			this.IsMoving = true;
		}else{
			this.IsMoving = false;
		}
	}

	// here we update the speed as a calc of base speed, the max external speed increase, decrease and the interal too.
	private void updateTotalSpeed(){
		this.maxSpeedIncreaseFound = 0f;
		this.maxSpeedDecreaseFound = 0f;
		this.hasSpeedIncrease = false;
		// during the dash seems cool this way
		if(IsDashing == false){
		
			// for the increases
			for (int i = 0; i < this.externalSpeedIncrease.Length ; i++) {
				// if there is an increase event
				if(this.externalSpeedIncrease[i] != -1f){
					this.hasSpeedIncrease = true;

					// if the duration is not specified
					if(this.externalSpeedIncreaseDuration[i] == -1f){
						if(this.externalSpeedIncrease[i] > this.maxSpeedIncreaseFound){
							this.maxSpeedIncreaseFound = this.externalSpeedIncrease[i];
						}
					// if it has time limit
					}else{
						// update as timer
						this.externalSpeedIncreaseDuration[i] -= Time.fixedDeltaTime;
						// still having time
						if(this.externalSpeedIncreaseDuration[i] > 0){
							if(this.externalSpeedIncrease[i] > this.maxSpeedIncreaseFound){
								this.maxSpeedIncreaseFound = this.externalSpeedIncrease[i];
							}
						// run out of time
						}else{
							// Freeing the slot with -1 lets addExternalSpeedIncrease reuse it.
							this.externalSpeedIncrease[i] = -1f;
						}
					}
				}
			}

			// The speed-up particle plays whenever any slot is in use, including slots that expire
			// during this pass.
			if(!this.hasSpeedIncrease && this.particleSpeedUp.isPlaying ){
				this.particleSpeedUp.Stop();
			}else if(this.hasSpeedIncrease && !this.particleSpeedUp.isPlaying){
				this.particleSpeedUp.Play();
			}
			
			// for the decreases. same process as the increases
			for (int i = 0; i < this.externalSpeedDecrease.Length ; i++) {
				if(this.externalSpeedDecrease[i] != -1f){
					if(this.externalSpeedDecreaseDuration[i] == -1f){
						if(this.externalSpeedDecrease[i] > this.maxSpeedDecreaseFound){
							this.maxSpeedDecreaseFound = this.externalSpeedDecrease[i];
						}
					}else{
						this.externalSpeedDecreaseDuration[i] -= Time.fixedDeltaTime;
						if(this.externalSpeedDecreaseDuration[i] > 0){
							if(this.externalSpeedDecrease[i] > this.maxSpeedDecreaseFound){
								this.maxSpeedDecreaseFound = this.externalSpeedDecrease[i];
							}
						}else{
							this.externalSpeedDecrease[i] = -1f;
						}
					}
				}
			}
			
			// here the speed is calculated. first we add the base variable. then we use the increase or decrease found. secondly we add the internal increase.
			this.speed = this.baseSpeed + this.baseSpeed * (this.maxSpeedIncreaseFound - this.maxSpeedDecreaseFound) + this.internalSpeedIncrease;
		}
	}
	
	// used to increase the speed in an external way, that has a duration and is found as active in the list of power ups and activated objects
	public void addExternalSpeedIncrease(float increase, float duration){
		for (int i = 0; i < this.externalSpeedIncrease.Length; i++){
			if(this.externalSpeedIncrease[i] == -1){
				this.externalSpeedIncrease[i] = increase;
				this.externalSpeedIncreaseDuration[i] = duration;
				break;
			}
		}
	}
	
	// here we delete an increase without duration, using -1 in the collection variable
	public void deleteExternalSpeedIncrease(float increase){
		for (int i = 0; i < this.externalSpeedIncrease.Length; i++){
			if(this.externalSpeedIncrease[i] == increase && this.externalSpeedIncreaseDuration[i] == -1f){
				this.externalSpeedIncrease[i] = -1f;
				break;
			}
		}
	}
	
	// here we do it for the decrement but with the second variable separated
	public void addExternalSpeedDecrease(float decrease, float duration){
		for (int i = 0; i < this.externalSpeedDecrease.Length; i++){
			if(this.externalSpeedDecrease[i] == -1){
				this.externalSpeedDecrease[i] = decrease;
				this.externalSpeedDecreaseDuration[i] = duration;
				break;
			}
		}
	}
	
	// here we delete the external decrease the same way as the increase
	public void deleteExternalSpeedDecrease(float decrease){
		for (int i = 0; i < this.externalSpeedDecrease.Length; i++){
			if(this.externalSpeedDecrease[i] == decrease && this.externalSpeedDecreaseDuration[i] == -1f){
				this.externalSpeedDecrease[i] = -1f;
				break;
			}
		}
	}

	// this increase is used by the skills and the shield internally, that has no time
	public void setInternalSpeedIncrease(float increase){
		this.internalSpeedIncrease = increase;
	}

	private void shoot(){
		if(this.weapon.WeaponEnabled == true && IsShooting == true && this.isDashing == false){
			this.weapon.shoot();
			this.eyeShootAnimation(true);
		}else{
			this.eyeShootAnimation(false);
		}
	}
	
	// here we check if we should dash
	private void checkDash(){
		// if is already dashing we let the dash method 
		if(this.isDashing){
			this.dash();
		// else, we check with the input if the player pressed the dash button and if it has no cooldown time yet to use it again
		}else if(InputController.getInstance().Dashing && nextDash < Time.fixedTime){
			this.isDashing = true;
			this.dashEnd = Time.fixedTime + this.dashDuration;
			this.particleDash.Play();
			this.fxController.playClip("virus_dash");
		}
	}
	
	// here we check for the dash duration. if we are still dashing, we increase the speed, else, we finish the dash
	private void dash(){
		if(dashEnd > Time.fixedTime){
			// Dash speed is a multiple of baseSpeed and ignores boosts; dashSpeed 2 with baseSpeed
			// 11 gives 22.
			this.speed = dashSpeed * baseSpeed;
		}else{
			this.nextDash = Time.fixedTime + this.dashCoolDown;
			this.particleDash.Stop();
			this.isDashing = false;
		}
	}

	// here we check if the time for invulnerability is done and we make the player vulnerable again
	private void checkInvulnerable(){
		if(invulnerable == true){
			if(Time.unscaledTime >= this.nextTimeVulnerable){
				this.invulnerable = false;
			}
		}
	}

	// method to set the player as invulnerable or not
	private void setInvulnerable(bool invulnerable){
		if(invulnerable){
			this.invulnerable = true;
			// With the default 0.15, a hit blocks further hits for 0.15 real seconds.
			this.nextTimeVulnerable = Time.unscaledTime + this.durationInvulnerability;
		}else{
			this.invulnerable = false;
			this.nextTimeVulnerable = 0f;
		}
	}

	// this makes  the player invisible after the inicio delay, in seconds, showing the particle effect in the beginning
	public void makeInvisible(float initialDelay){
		if(this.isInvisible == false){
			this.isInvisible = true;
			this.invisibleDelay = initialDelay;
			this.invisibleChange = Time.fixedTime + invisibleDelay;
			this.particleInvisible.Play();
		}
	}

	// here we make the player visible again
	public void makeVisible(float initialDelay){
		if(this.isInvisible){
			this.undoInvisible = true;
			this.invisibleDelay = initialDelay;
			this.invisibleChange = Time.fixedTime + invisibleDelay;
			this.particleInvisible.Play();
		}
	}

	// we change the materials, useful for when the player buys another invisibility ability or has a more advanced one
	public void changeInvisibleMaterials(Material mat_ojo, Material mat_gear){
		this.materialGearInvisible = mat_gear;
		this.materialEyeInvisible = mat_ojo;
	}
	
	// same than materials, we change the particles for the effects
	public void changeInvisibleParticle(ParticleSystem particleInvisible){
		this.particleInvisible = particleInvisible;
	}
	
	// again, same as invisible but with the Dash
	public void changeDashParticle(ParticleSystem particleDash){
		this.particleDash = particleDash;
	}

	/// <summary>
	/// invisibleChange is reset to 0 after the swap so the invisible materials are applied only
	/// once per activation.
	/// </summary>
	private void invisible(){
		if(!this.undoInvisible && this.invisibleChange != 0 && Time.fixedTime > this.invisibleChange){
			this.eyeTransform.GetComponent<Renderer>().material = materialEyeInvisible;
			this.lid1Transform.GetComponent<Renderer>().material = materialEyeInvisible;
			this.lid2Transform.GetComponent<Renderer>().material = materialEyeInvisible;
			this.gear.transform.GetComponentInChildren<Renderer>().material = materialGearInvisible;
			this.invisibleChange = 0;
		}else if(this.undoInvisible && this.invisibleChange != 0 && Time.fixedTime > this.invisibleChange){
			this.isInvisible = false;
			this.undoInvisible = false;
			// we load back the original materials
			this.eyeTransform.GetComponent<Renderer>().material = materialEyeOriginal;
			this.lid1Transform.GetComponent<Renderer>().material = materialEyeOriginal;
			this.lid2Transform.GetComponent<Renderer>().material = materialEyeOriginal;
			this.gear.transform.GetComponentInChildren<Renderer>().material = materialGearOriginal;
			// we return the target of the IA to be the player again
			IAGlobalController.changeTargetBackToPlayer();
		}
	}

	// here we call the active skill if there is one and we have energy
	private void rightAction(){
		// Requires some energy left; how much a use consumes is up to the skill.
		if(InputController.getInstance().UsingActive == true && this.energyNow > 0){
			this.ActiveSkill.useSkill();
		}
	}
	
	// here we hit the player
	private void hit(EnemyController enemy){
		// first we check if he is alive and we are not invulnerable
		if(this.alive && !this.invulnerable){
			// then if we dont have a shield
			if(this.Shield == null){
				// die
				this.die();
			// if we have a shield, it uses it and we receive a response
			}else if(this.Shield.useShield() == false){
				// if it is false, it has no more lives so the player dies
				this.die();
			// else, the player shakes the camera, and became invulnerable
			}else{
				CameraController.Instance.shakeCameraDamage();
				this.setInvulnerable(true);
			}
		}
	}

	// method to make the player die
	protected void die() {
		this.alive = false;
		this.playerEnabled = false;
		IAGlobalController.changeTarget(null);
		this.animator.SetTrigger ("die");
		this.fxController.playClip("virus_death");
		this.weaponAnchor.SetActive(false);
		
		// just making the gear a little zzlogged
		SpringJoint springGear = this.gear.GetComponent<SpringJoint>();
		springGear.spring = 4000;
		springGear.damper = 0;
		this.gear.transform.localPosition = Vector3.zero;
		CameraController.Instance.TrackRightJoystick = false;
		if(this.Shield != null){
			this.Shield.gameObject.SetActive(false);
		}
		
		GameStateController.instance.endGame();
	}
	
	// method to animate the eye and gear when shooting or not
	private void eyeShootAnimation(bool shooting){
		if(shooting){
			// animation when you look up or down. trigonometric thing
			if(this.eyeTransform.eulerAngles.x < 279f){
				this.auxAngleVector.x = Mathf.LerpAngle(this.eyeTransform.eulerAngles.x, 280f , 15f * Time.fixedDeltaTime);
			}else if(this.eyeTransform.eulerAngles.x < 294){
				this.auxAngleVector.x = Mathf.LerpAngle(this.eyeTransform.eulerAngles.x, 282f + Mathf.Abs(12f  *  Mathf.Sin(InputController.getInstance().WeaponRotation.eulerAngles.y * Mathf.Deg2Rad) ) , 15f * Time.fixedDeltaTime);
			}
			
			// this is for lateral animations
			this.auxAngleVector.y = Mathf.LerpAngle(this.eyeTransform.eulerAngles.y, InputController.getInstance().WeaponRotation.eulerAngles.y , 6f * Time.fixedDeltaTime);
			this.auxAngleVector.z = 0;

			// updating the animation for the eye
			this.eyeTransform.eulerAngles = this.auxAngleVector;
			
			// animating the gear when shooting
			if(this.gearShootTimer < 0.08f){
				this.gearShootTimer += Time.fixedDeltaTime;
			}else{
				this.gearShootTimer = 0;
				this.gear.transform.position = this.transform.position + Random.insideUnitSphere * 0.12f;
			}
			
			// this is for changing the animator speed while shooting
			if(this.gearAnimator.GetFloat("shootingSpeed") != this.weapon.playerSpeedReduction){
				this.gearAnimator.SetFloat("shootingSpeed", this.weapon.playerSpeedReduction);
			}
		}else{
			// When not shooting, the eye eases back down to a pitch of 270 degrees.
			if(this.eyeTransform.eulerAngles.x > 270f){
				this.auxAngleVector.Set(Mathf.LerpAngle(this.eyeTransform.eulerAngles.x, 270f , 6f * Time.fixedDeltaTime),this.eyeTransform.eulerAngles.y, 0);
				this.eyeTransform.eulerAngles = this.auxAngleVector;
			}
			
			// setting the animator speed back
			if(this.gearAnimator.GetFloat("shootingSpeed") != 1f){
				this.gearAnimator.SetFloat("shootingSpeed", 1f);
			}
		}
	}

	public void itemCollected(GameObject item){
		if(item.tag.Equals("Coin")){
			this.fxController.playClip("coin_taken");
		}else{
			this.fxController.playClip("item_taken");
		}
	}
	
	public void activateRadar(float duration){
		// RadarCurrentDuration holds an end time, not a length; it is only pushed later, never
		// shortened by a shorter activation.
		if(this.RadarCurrentDuration <= Time.time + duration){
			this.RadarCurrentDuration = Time.time + duration;
		}
		// While the effect is running, extending the end time is enough; the coroutine is only
		// restarted once it has finished.
		if(this.isRadarEffectActive == false){
			this.isRadarEffectActive = true;
			if(this.radarEffectCoroutineVar != null){
				StopCoroutine(this.radarEffectCoroutineVar);
			}
			this.radarEffectCoroutineVar = StartCoroutine(this.radarEffectCoroutine());
		}

	}
	
	private IEnumerator radarEffectCoroutine(){
		while(Time.time < this.RadarCurrentDuration){
			if(!this.radarEffect.activeSelf){
				this.radarEffect.SetActive(true);
			}
			// Fades in at 0.1 alpha per second up to about 0.1 while rotating 180 degrees per
			// second.
			if(this.radarEffectColor.a <= 0.1f){
				this.radarEffectColor.a += Time.deltaTime * 0.1f;
				this.radarEffect.GetComponent<SpriteRenderer>().color = this.radarEffectColor;
			}
			this.radarEffect.transform.rotation = Quaternion.Euler(90f, this.radarEffect.transform.rotation.eulerAngles.y - (Time.deltaTime * 360f/2f), 0);
			yield return null;
		}
		this.isRadarEffectActive = false;
		// After the end time the sprite fades out at the same rate, then is hidden.
		while(this.radarEffectColor.a > 0f){
			this.radarEffectColor.a -= Time.deltaTime * 0.1f;
			this.radarEffect.GetComponent<SpriteRenderer>().color = this.radarEffectColor;
			this.radarEffect.transform.rotation = Quaternion.Euler(90f, this.radarEffect.transform.rotation.eulerAngles.y - (Time.deltaTime * 360f/2f), 0);
			yield return null;
		}
		this.radarEffect.SetActive(false);
	}
	
	public void increaseEnergyMax(){
		// Max energy grows by one up to 6 only when a skill exists; current energy rises by one up
		// to the max.
		if(ActiveSkill != null && this.energyMax < 6){
			// Toggling off then on restarts the upgrade particle.
			this.particleUpgradeEnergy.SetActive(false);
			this.particleUpgradeEnergy.SetActive(true);
			this.energyMax++;
		}
		this.EnergyNow += 1;
	}
	
	// to disable the weapon when we need it for some reason
	private void setWeaponEnabled(bool enabled){
		this.weapon.WeaponEnabled = enabled;
	}
	
	// to check if it is enabled
	private bool isWeaponEnabled(){
		return this.weapon.WeaponEnabled;
	}
	
	// used in some powerUps. we set the active skill instead of the player weapon. this is useful for some active skills that are shooting skills like an iced ray,
	// so we add a kind of weapon that the player can see when is shooting
	public void setSkillAsWeapon(ActiveShootingSkill skill){
		// Passing null gives control back to the normal weapon and its turn smoothing.
		if(skill != null){
			this.weapon.WeaponEnabled = false;
			skill.gameObject.transform.parent = weaponAnchor.transform;
			skill.gameObject.transform.localPosition = this.Weapon.gameObject.transform.localPosition + skill.InternalDistance;
			this.Weapon.setSkillTurnSmooth(skill.turnSmooth);
		 }else{
			this.weapon.WeaponEnabled = true;
			this.Weapon.setWeaponTurnSmooth();
		}
	}
	
	// this is used instead when we want to save it as active skill for the player, and the player won't see visually that is a weapon
	public void setSkill(string prefabPath, int level){
		GameObject skillPrefab = (GameObject)Resources.Load(prefabPath);
		if(skillPrefab != null){
			GameObject skillGO = (GameObject) Object.Instantiate(skillPrefab, this.transform.position, Quaternion.identity);

			skillGO.transform.parent = physicalParts;

			this.ActiveSkill = skillGO.GetComponent<ActiveSkill>();
			this.ActiveSkill.initComponents(this);
			this.ActiveSkill.setLevel(level);
			// A newly granted skill gets at least one energy point so it can be used.
			if(this.EnergyMax == 0){
				this.EnergyMax = 1;
				this.energyNow = 1;
			}
		}
	}
	
	// method to handle collisions
	private void OnCollisionEnter(Collision collision) {
		if(collision.gameObject.tag.Equals("Enemy")){
			if(collision.gameObject.GetComponent<EnemyController>().DamageOnCollision && collision.gameObject.GetComponent<EnemyController>().Alive){
				this.hit(collision.gameObject.GetComponent<EnemyController>());
			}
		}else if(collision.gameObject.CompareTag("EnemyAlwaysCollision")){
			this.hit(null);
		}
	}
	
	// method to handle triggers
	private void OnTriggerEnter(Collider other) {
		switch (other.gameObject.tag){
			case "Enemy":
				if(other.gameObject.GetComponent<EnemyController>().DamageOnCollision && other.gameObject.GetComponent<EnemyController>().Alive){
					this.hit(other.gameObject.GetComponent<EnemyController>());
				}
				break;
			case "Explosion":
				// here we check which type of explosion hit us.
				if(other.GetComponentInParent<ExplosionController>().explosionDamageType == ExplosionController.ExplosionDamageType.All || other.GetComponentInParent<ExplosionController>().explosionDamageType == ExplosionController.ExplosionDamageType.Player){
					this.hit(null);
				}
				break;
			case "EnemyAlwaysCollision":
				this.hit(null);
                break;
		}
	}
	
	// methods to handle the pause event
	private void gamePaused(){
		// Remembers the state before the pause so a disabled (for example dead) player stays
		// disabled after unpausing.
		lastStatePlayerEnable = playerEnabled;
		playerEnabled = false;
	}
	
	private void gameUnpaused(){
		playerEnabled = lastStatePlayerEnable;
	}
	
	#region properties
	public bool Alive {
		get{
			return this.alive;
		}
		set{
			this.alive = value;
		}
	}

	public bool IsDashing{
		get{
			return this.isDashing;
		}
	}

	public bool IsShooting{
		get{
			return InputController.getInstance().Shooting;
		}
	}
	
	public Rigidbody RigidBody{
		get{
			return this.rigidBody;
		}
	}

	public float NextDashCool {
		get {
			return this.nextDash;
		}
	}

	public bool IsInvisible{
		get{
			return this.isInvisible;
		}
	}
	
	public Transform GearTransform{
		get{
			return this.gear.transform;
		}
	}
	
	public bool Invulnerable{
		get{
			return this.invulnerable;
		}
		set{
			this.invulnerable = value;
		}
	}

	// energy of the virus (useful for active skills)
	public float EnergyMax{
		get{ return this.energyMax; }
		// Max energy is clamped to the range 0 to 6.
		set{
			if(value <= 6f && value >= 0f){
				this.energyMax = value;
			}else if(value < 0f){
				this.energyMax = 0;
			}else if(value > 6f){
				this.energyMax = 6f;
			}
		}
	}

	public float EnergyNow{
		get{ return this.energyNow; }
		// Current energy is clamped between 0 and the current max.
		set{
			if(value > this.energyMax){
				this.energyNow = this.EnergyMax;
			}else if(value < 0f){
				this.energyNow = 0f;
			}else{
				this.energyNow = value;
			}
		}
	}
	
	public bool PlayerEnabled {
		get{
			return this.playerEnabled;
		}
		set{
			playerEnabled = value;
		}
	}

	public Weapon Weapon {
		get{
			return this.weapon;
		}
	}

	public bool CanShoot{
		get{
			return this.canShoot;
		}
		set{
			this.canShoot = value;
		}
	}

	public ActiveSkill ActiveSkill{
		get{
			return this.activeSkill;
		}
		set{
			this.activeSkill = value;
		}
	}

	public bool IsMoving {
		get {
			return this.isMoving;
		}
		set {
			this.isMoving = value;
		}
	}

	public Shield Shield{
		get{
			return this.shield;
		}
		set{
			this.shield = value;
		}
	}
	#endregion
}
