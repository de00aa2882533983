/*
 * Runs a boss fight as a state machine of coroutines. Eight parts ring the player, one of them
 * secretly the real one. FixedUpdate drives calculateIA, which starts the next state only while
 * executingState is false. Each state's coroutine sets executingState back to false when it
 * finishes, so states never overlap: spawn, then idle, then either an attack or an opening for
 * damage, then idle again. Collision callbacks from the parts either end the close-in attack early
 * or, while the boss is open, route damage to doDamage. Damage per opening is capped, and low life
 * raises generalSpeed, which speeds up every timed coroutine.
 */
using UnityEngine;
using System.Collections;

public class TrickyCheaterBoss : EnemyController {
	/// <summary>
	/// Idle is re-entered after every attack and after every opening; Die is set only by
	/// dieCoroutine, and calculateIA has no case for it.
	/// </summary>
	private enum State {None, Spawn, Idle, LaunchAttack, GetCloseAttack, dropMineAttack, OpenForDamage, Die};
    private SoundFXController fxController;
    private FXClipController fxClipController;
    public ParticleSystem psDeathEffect;

    private Animator animator;

    private SkinnedMeshRenderer skinnedMeshCenter;

	/// <summary>
	/// Gate for the state machine. It is set true when a state starts and cleared by that state's
	/// final coroutine, so a state whose coroutine never finishes stalls the boss.
	/// </summary>
	private bool executingState = false;
	/// <summary>
	/// Rebuilt in resetStats from the children of child 0; launchAttack shuffles this array, so
	/// indices do not stay tied to scene order.
	/// </summary>
	private TrickyCheaterBossPart[] parts;
	/// <summary>
	/// Must match the number of children under child 0; with 8, preparateSpawn's 45-degree steps
	/// close a full circle.
	/// </summary>
	private int partsAmount = 8;

	public Pool minePool;

	//stats
	public float generalSpeed = 1;
	public float distanceFromPlayer = 8;
	
	/// <summary>
	/// Counts attacks since the last opening; calculateIA compares it with minAttackBetweenOpen and
	/// maxAttackBetweenOpen.
	/// </summary>
	private int currentAttackBetweenOpen = 0;
	/// <summary>
	/// Fraction of the remaining gap to the player covered per unit of deltaTime in move; changed
	/// only gradually through changeMovementSmooth.
	/// </summary>
	private float currentMovementSmooth;
	public float movementSmooth = 15;
	private int minAttackBetweenOpen = 1;
	private int maxAttackBetweenOpen = 3;

	//spawn
	private float spawnDuration = 2.5f;

	//idle
	private float idleDuration = 3.5f;
	private float idleDurationVariation = 1;
	public int idleMinRep = 1;
	public int idleMaxRep = 3;
	/// <summary>
	/// Turns per second at the peak of an idle spin; 0.85 turns is 306 degrees per second when
	/// generalSpeed is 1.
	/// </summary>
	private float idleMaxSpeed = 0.85f;

	//launch attack
	private float launchPartDuration = 0.6f;
	private float preLaunchPartDuration = 1f;
	private float postLaunchPartDuration = 0.5f;
	private float launchPartTimeBetweenLaunches = 0.5f;
	private float launchMovementSmooth = 4.5f;
	private State currentState = State.None;
	private Color normalMatColor;
	public Color launchAttackColorOut;
	public Color launchAttackColorCenter;


	//get close attack
	private float getCloseAttackDuration = 5f;
	private float postGetCloseAttackDuration = 2f;
	/// <summary>
	/// Set by a hit on the real part in partCollisionWithAmmo, partCollisionWithExplosion or
	/// partCollisionWithPlayer; stops every getClosePart loop at once.
	/// </summary>
	bool getCloseAttackForceEnd = false; 

	//drop mine attack
	private float preDropMineAttackDuration = 0.6f;
	private float postDropMineAttackDuration = 1.5f;
	private float dropMineAttackDuration = 2.5f;
	private float dropMineAttackDistance = 6.5f;
	private bool realMineKilled = false; //to play fake clip and prevent game breaking

	//open to damage
	private float maxDamageTaken = 0.35f; //only can take 35% x life in this part
	/// <summary>
	/// Damage cap for one opening, fixed from life at reset; for example, life 300 gives
	/// (int)(300*0.35) = 105.
	/// </summary>
	private int maxDamageTakenInt;
	/// <summary>
	/// Running total for the current opening, reset only in openForDamage.
	/// </summary>
	private int damageTakenThisTime = 0;
	/// <summary>
	/// Raised when the damage cap is passed; ends the open phase of every openForDamagePart early.
	/// </summary>
	bool openForDamageForceEnd = false; 
	/// <summary>
	/// True only between the end of the opening animation and the start of closing; collision
	/// callbacks ignore hits while it is false.
	/// </summary>
	private bool openForDamageOpened = false;
	private float preOpenForDamageDuration = 1f;
	private float openForDamageDuration = 4f;
	private float postOpenForDamageDuration = 1f;
	private float openForDamageDistance = 6.5f;

	//die
	private float dieAnimationDuration = 4;

	/// <summary>
	/// Life right after reset, used to pick generalSpeed thresholds after each opening.
	/// </summary>
	private int baseLife;

	//aux
	private float auxTimer2;
	private Vector3 auxPlayerPosition;


	/// <summary>
	/// Caches the sibling components before calling the base initializer, then puts the state
	/// machine back at its starting state.
	/// </summary>
	protected override void initStats(){
        fxController = GetComponent<SoundFXController>();
        fxClipController = GetComponent<FXClipController>();
        animator = GetComponent<Animator>();
		
		base.initStats();
		
		currentState = State.None;
		executingState = false;
	}
	
	/// <summary>
	/// Restores a fresh fight: random real part, hidden renderers, default movement smoothing and
	/// damage cap. base.resetStats runs first, so life here is the value the base set.
	/// </summary>
	protected override void resetStats(){
		base.resetStats ();
		
		alive = true;
		currentState = State.None;
		executingState = false;
		damageOnCollision = true;
		skinedMeshRenderer.enabled = true;
        psDeathEffect.Stop(true);

        currentMovementSmooth = movementSmooth;
		currentAttackBetweenOpen = 0;
		
		parts = new TrickyCheaterBossPart[partsAmount];
		// Random.Range with int arguments excludes the max, so this is 0..7, stored as a float but
		// always a whole number; i == realPosition matches exactly one part.
		float realPosition = Random.Range (0, partsAmount);
		for (int i=0; i<parts.Length; i++) {
			parts [i] = transform.GetChild (0).GetChild (i).GetComponentInChildren<TrickyCheaterBossPart> ();
			parts [i].setUpPart (transform.GetChild (0).GetChild (i).gameObject, false, this);
			if (i == realPosition) {
				parts[i].IsReal = true;
				// The base class's renderer field is pointed at the real part's outer mesh,
				// replacing whatever it held before.
				skinedMeshRenderer = parts[i].SkinnedMeshRendererOut;
                skinnedMeshCenter = parts[i].SkinnedMeshRendererCenter;
			}

			// All parts stay invisible until preparateSpawn enables them.
			parts[i].SkinnedMeshRendererOut.enabled = false;
			parts[i].SkinnedMeshRendererCenter.enabled = false;
		}
		// Every part is later faded back to this one color, so the parts are taken to share their
		// starting center color.
		normalMatColor = parts[0].MatCenter.GetColor("_Color");

		maxDamageTakenInt = (int)(life * maxDamageTaken);
		baseLife = life;
	}
	
	/// <summary>
	/// move and checkPlayerPos run even after death, so the ring keeps following and bounding the
	/// player during the death animation. Inside FixedUpdate, Time.deltaTime is the fixed step.
	/// </summary>
	void FixedUpdate () {	
		if (alive) {
			calculateIA();
		}
		move ();
		checkPlayerPos ();
	}

	/// <summary>
	/// Picks the next state only when the previous one has released executingState. Every attack
	/// and opening returns to Idle, and Idle decides what comes next.
	/// </summary>
	protected override void calculateIA(){
		if (!executingState) {
			switch (currentState) {
			case State.None:
				preparateSpawn();
				// Stays true after spawning until spawnAnimationEnded starts postSpawn, which
				// clears it.
				executingState = true;
				currentState = State.Spawn;
				break;
			case State.Spawn:
				executingState = true;
				currentState = State.Idle;
				StartCoroutine(idle(idleMinRep, idleMaxRep));
				break;
			case State.Idle:
				executingState = true;
				float rand = Random.value;
				// Opening is forced after maxAttackBetweenOpen attacks in a row, otherwise it has
				// a 25% chance once at least minAttackBetweenOpen attacks have run; a fresh roll
				// then picks the attack.
				if(currentAttackBetweenOpen >= maxAttackBetweenOpen || (rand < 0.25f && currentAttackBetweenOpen >= minAttackBetweenOpen)){
					currentState = State.OpenForDamage;
					openForDamage();
					currentAttackBetweenOpen = 0;
				}else{	
					// Second roll: below 0.34 launches, below 0.67 closes in, otherwise drops
					// mines, roughly a third each.
					rand = Random.value;
					if(rand < 0.34f){
						currentState = State.LaunchAttack;
						StartCoroutine(launchAttack());
					}else if(rand < 0.67f){
						currentState = State.GetCloseAttack;
						getCloseAttack();
					}else{
						currentState = State.dropMineAttack;
						StartCoroutine(dropMineAttack());
					}
					currentAttackBetweenOpen ++;
				}
				break;
			case State.LaunchAttack:
				executingState = true;
				currentState = State.Idle;
				StartCoroutine(idle(idleMinRep, idleMaxRep));
				break;
			case State.GetCloseAttack:
				executingState = true;
				currentState = State.Idle;
				StartCoroutine(idle(idleMinRep, idleMaxRep));
				break;
			case State.dropMineAttack:
				executingState = true;
				currentState = State.Idle;
				StartCoroutine(idle(idleMinRep, idleMaxRep));
				break;
			case State.OpenForDamage:
				executingState = true;
				currentState = State.Idle;
				StartCoroutine(idle(idleMinRep, idleMaxRep));
				break;
			default:
				break;
			}
		}
	}

	/// <summary>
	/// Centers the boss on the player at height 0 and lays the parts out at 0, 45, ... 315 degrees,
	/// each pushed distanceFromPlayer along its local x.
	/// </summary>
	private void preparateSpawn(){
		transform.position = new Vector3 (IAGlobalController.getPlayerTransform().position.x, 0, IAGlobalController.getPlayerTransform().position.z);
		Vector3 auxVec = new Vector3 (distanceFromPlayer, 0, 0);
		for (int i=0; i<parts.Length; i++) {
			parts[i].Part.transform.GetChild (0).localPosition = auxVec;
			parts [i].Part.transform.localRotation = Quaternion.Euler (0, 45*i, 0);
			parts[i].SkinnedMeshRendererOut.enabled = true;
			parts[i].SkinnedMeshRendererCenter.enabled = true;
		}
		
		// Plays the spawn animation so that one clip length maps to spawnDuration; 1/2.5 gives
		// animator speed 0.4.
		animator.speed = 1/spawnDuration;
		animator.SetBool("spawning", true);
        fxController.playClip("trickyCheaterBoss_spawn");
    }

	//if player cannot move
	private void checkPlayerPos(){
		if (IAGlobalController.getPlayerTransform ().position.x + distanceFromPlayer > 100) {
			auxPlayerPosition = IAGlobalController.getPlayerTransform ().position;
			auxPlayerPosition.Set (99 - distanceFromPlayer, auxPlayerPosition.y, auxPlayerPosition.z);
			IAGlobalController.getPlayerTransform ().position = auxPlayerPosition;
		} 
		if (IAGlobalController.getPlayerTransform ().position.x - distanceFromPlayer < -100) {
			auxPlayerPosition = IAGlobalController.getPlayerTransform ().position;
			auxPlayerPosition.Set (-99 + distanceFromPlayer, auxPlayerPosition.y, auxPlayerPosition.z);
			IAGlobalController.getPlayerTransform ().position = auxPlayerPosition;
		}
		if (IAGlobalController.getPlayerTransform ().position.z + distanceFromPlayer > 100) {
			auxPlayerPosition = IAGlobalController.getPlayerTransform ().position;
			auxPlayerPosition.Set (auxPlayerPosition.x, auxPlayerPosition.y, 99 - distanceFromPlayer);
			IAGlobalController.getPlayerTransform ().position = auxPlayerPosition;
		}
		if (IAGlobalController.getPlayerTransform ().position.z - distanceFromPlayer < -100) {
			auxPlayerPosition = IAGlobalController.getPlayerTransform ().position;
			auxPlayerPosition.Set (auxPlayerPosition.x, auxPlayerPosition.y, -99 + distanceFromPlayer);
			IAGlobalController.getPlayerTransform ().position = auxPlayerPosition;
		}
	}

	/// <summary>
	/// Eases the whole boss toward the player; with smoothing 15 and a 0.02 step, it covers 30% of
	/// the gap each fixed update.
	/// </summary>
	private void move(){
		transform.position = Vector3.Lerp (transform.position, IAGlobalController.getPlayerTransform ().position, currentMovementSmooth * Time.deltaTime);
	}

	/// <summary>
	/// Ramps currentMovementSmooth linearly to newSmooth over duration, scaled by generalSpeed.
	/// Mathf.Lerp clamps its t at 1, so the value lands exactly on newSmooth and the loop ends.
	/// </summary>
	private IEnumerator changeMovementSmooth(float newSmooth, float duration){
        var oldSmooth = currentMovementSmooth;
        var timer = 0f;

        while(currentMovementSmooth != newSmooth){
            currentMovementSmooth = Mathf.Lerp(oldSmooth, newSmooth, timer/duration);
            timer += Time.deltaTime * generalSpeed;
            yield return null;
        }
    }

	/// <summary>
	/// Spins the ring in place for a random number of rounds, then releases the state machine.
	/// </summary>
	private IEnumerator idle(int minRep, int maxRep){
		
		// The int overload of Random.Range excludes its max, so +1 makes maxRep reachable.
		var auxRep = Random.Range (minRep, maxRep + 1);
		float soundTimer = 0;
		
		// One duration is drawn for all rounds, e.g. 3.5 ± 1 seconds.
		var auxDuration = idleDuration + Random.Range (-idleDurationVariation, idleDurationVariation);
		for (int j = 0; j < auxRep; j++) {
			
			auxTimer2 = 0;
			var direction = 0;	//used to decide the direction
			if(Random.value < 0.5){
				direction = 1;
			}else{
				direction = -1;							
			}
			
			while(auxTimer2 < auxDuration){
				
				float currentRotationSpeed;
				// Speed profile per round: ramps up over the first 30%, holds at peak, and ramps
				// down over the last 30%, so each round starts and ends at rest before the
				// direction may flip.
				if(auxTimer2 < auxDuration*0.3f){
					currentRotationSpeed = Mathf.Lerp(0, idleMaxSpeed*generalSpeed, auxTimer2/(auxDuration*0.3f));
				}else if(auxTimer2 > auxDuration*0.7f){
					currentRotationSpeed = Mathf.Lerp(idleMaxSpeed*generalSpeed, 0, (auxTimer2-auxDuration*0.7f)/(auxDuration*0.3f));
				}else{
					currentRotationSpeed = idleMaxSpeed*generalSpeed;
				}
                transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y + direction * (currentRotationSpeed*360*Time.deltaTime), transform.rotation.eulerAngles.z);

                auxTimer2 += Time.deltaTime * generalSpeed;
				// Throttles the whirring sound to at most one clip every 0.1 scaled seconds, and
				// plays it only while spinning faster than 0.15 turns per second.
				if(currentRotationSpeed > 0.15 && soundTimer > 0.1f){
					soundTimer = 0;
                    fxController.playClip("trickyCheaterBoss_idle", Random.Range(0.3f, 3f));
                }else{
					soundTimer += Time.deltaTime * generalSpeed;
				}
				yield return null;					
			}
		}
		executingState = false;
	}

	/// <summary>
	/// Moves every part's radius from parts[0]'s current radius to distance over duration; all
	/// parts get the same x, so any per-part offset is overwritten.
	/// </summary>
	private IEnumerator changeDistanceFromPlayer(float distance, float duration){
		var timer = 0f;
		Vector3 auxVec = new Vector3();
		
		float startPosition = parts[0].Part.transform.GetChild (0).localPosition.x;
		while (timer < duration) {
			timer += Time.deltaTime*generalSpeed;
			auxVec.x = Mathf.Lerp(startPosition, distance, timer/duration);
			for(int i = 0; i < partsAmount; i ++){
				parts[i].Part.transform.GetChild (0).localPosition = auxVec;
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// Fires the parts at the player one after another in random order, slowing the follow to
	/// launchMovementSmooth for the duration.
	/// </summary>
	private IEnumerator launchAttack(){	
		
		//change parts order
		StartCoroutine (changeMovementSmooth (launchMovementSmooth, 0.3f));
		// Five random swaps shuffle the order; a swap may pick the same index twice and change
		// nothing.
		for (int i=0; i<5; i++) {
			int auxPos1 = Random.Range(0, partsAmount);
			int auxPos2 = Random.Range(0, partsAmount);
			TrickyCheaterBossPart auxPart = parts[auxPos1];
			parts[auxPos1] = parts[auxPos2];
			parts[auxPos2] = auxPart;
		}
		
		
		for (int i=0; i<parts.Length; i++) {
			// Launches are spaced 0.5/generalSpeed seconds apart; the final wait covers the last
			// part's pre, launch and post phases, so idle does not start mid-launch.
			yield return new WaitForSeconds(launchPartTimeBetweenLaunches/generalSpeed);
			StartCoroutine(launchPart(i));
		}
		
		yield return new WaitForSeconds((launchPartDuration + preLaunchPartDuration + postLaunchPartDuration)/generalSpeed);
		StartCoroutine (changeMovementSmooth (movementSmooth, 1));
		executingState = false;
	}
	
	/// <summary>
	/// Winds a part up, then throws it through the center, and fades it back in at its ring slot.
	/// Only the real part changes color while winding; only fakes fade out while flying.
	/// </summary>
	private IEnumerator launchPart(int partID){
		var timer = 0f;
		bool soundUsed = false;
		Vector3 auxVec = new Vector3();
		
		if (parts [partID].IsReal) {
            fxController.playClip("trickyCheaterBoss_preLaunchReal");
        } else {
            fxController.playClip("trickyCheaterBoss_preLaunchFake");
        }

        while(timer < preLaunchPartDuration + launchPartDuration){

			// Spin rate ramps from 50 to 600*generalSpeed degrees per second over the pre-launch
			// time, then keeps climbing because t is clamped at 1.
			parts[partID].Part.transform.GetChild (0).GetChild(0).localRotation = Quaternion.Euler(0, 0, parts[partID].Part.transform.GetChild (0).GetChild(0).localRotation.eulerAngles.z + Mathf.Lerp(50, 600*generalSpeed, timer/preLaunchPartDuration) * Time.deltaTime);
			
			if(parts[partID].IsReal && timer < preLaunchPartDuration){
				parts[partID].MatOut.SetColor("_Color", Color.Lerp(normalMatColor, launchAttackColorOut, timer/preLaunchPartDuration));
				parts[partID].MatCenter.SetColor("_Color", Color.Lerp(normalMatColor, launchAttackColorCenter, timer/preLaunchPartDuration));
			}else if(timer > preLaunchPartDuration){

				if(!soundUsed){
					soundUsed = true;
                    // Clip variant follows the speed tier set after openings: 1 (below 1.1), 1.3
                    // (below 1.5) and 1.6 (above).
                    if (generalSpeed < 1.1) {
                        fxController.playClip("trickyCheaterBoss_launch1");
                    } else if (generalSpeed < 1.5) {
                        fxController.playClip("trickyCheaterBoss_launch2");
                    } else {
                        fxController.playClip("trickyCheaterBoss_launch3");
                    }
                }
				// Travels from the ring radius to -2, past the center to the opposite side of the
				// ring.
				var currentPos = Mathf.Lerp(distanceFromPlayer, -2, (timer-preLaunchPartDuration)/launchPartDuration);
				auxVec.x = currentPos;
				parts[partID].Part.transform.GetChild (0).localPosition = auxVec;
				
				if(!parts[partID].IsReal){

				parts[partID].MatOut.SetFloat("_Cutoff", Mathf.Lerp(0.4f, 0.57f, (timer-preLaunchPartDuration)/launchPartDuration));
					parts[partID].MatCenter.SetFloat("_Cutoff", Mathf.Lerp(0.35f, 0.62f, (timer-preLaunchPartDuration)/launchPartDuration));
				}
			}
			
			timer += Time.deltaTime*generalSpeed;
			yield return null;
		}
		
		//reset
		auxVec.x = distanceFromPlayer;
		parts[partID].Part.transform.localPosition = Vector3.zero;
		parts[partID].Part.transform.GetChild (0).localPosition = auxVec;
		parts[partID].Part.transform.GetChild (0).GetChild(0).localRotation = Quaternion.Euler (0, 0, 0);
		// The real part's outer cutoff is snapped to the fake value 0.57, so the fade-in below
		// starts at the same point for real and fake parts.
		if(parts[partID].IsReal){
			parts[partID].MatOut.SetFloat("_Cutoff", 0.57f);
			parts[partID].MatOut.SetColor("_Color", normalMatColor);
			parts[partID].MatCenter.SetColor("_Color", normalMatColor);
		}
		
		timer = 0f;
		while(timer < postLaunchPartDuration){
			timer += Time.deltaTime * generalSpeed;
			parts[partID].MatOut.SetFloat("_Cutoff", Mathf.Lerp(0.57f, 0.4f, timer/postLaunchPartDuration));
			parts[partID].MatCenter.SetFloat("_Cutoff", Mathf.Lerp(0.62f, 0.35f, timer/postLaunchPartDuration));
			yield return null;
		}
		
	}
	
	/// <summary>
	/// Sends every part inward at once; the parts' own coroutines finish the attack and release the
	/// state machine.
	/// </summary>
	private void getCloseAttack(){
		getCloseAttackForceEnd = false;
		for(int i = 0; i < partsAmount; i ++){
			StartCoroutine(getClosePart(i));
		}
	}
	
	private IEnumerator getClosePart(int partID){
		var timer = 0f;
		Vector3 auxVec = new Vector3();
		
		// Only part 0 starts the looping clip, so it plays once per attack rather than eight
		// times.
		if(partID == 0){
			fxClipController.playClip(0);
		}

		while(!getCloseAttackForceEnd && timer < getCloseAttackDuration){

			// Spin and the blend-shape 1 opening both reach full ramp after one scaled second; the
			// real part's tint takes 75% of the attack time, 3.75 seconds.
			parts[partID].Part.transform.GetChild (0).GetChild(0).localRotation = Quaternion.Euler(0, 0, parts[partID].Part.transform.GetChild (0).GetChild(0).localRotation.eulerAngles.z + Mathf.Lerp(50, 400*generalSpeed, timer/1f) * Time.deltaTime);
			parts[partID].SkinnedMeshRendererOut.SetBlendShapeWeight(1, Mathf.Lerp(0, 55, timer/1f));
			if(parts[partID].IsReal){
				parts[partID].MatOut.SetColor("_Color", Color.Lerp(normalMatColor, launchAttackColorOut, timer/(getCloseAttackDuration*0.75f)));
				parts[partID].MatCenter.SetColor("_Color", Color.Lerp(normalMatColor, launchAttackColorCenter, timer/(getCloseAttackDuration*0.75f)));
			}
			
			// Closes from the ring radius to the center over the full attack time unless a hit on
			// the real part stops it first.
			var currentPos = Mathf.Lerp(distanceFromPlayer, 0, timer/getCloseAttackDuration);
			auxVec.x = currentPos;
			parts[partID].Part.transform.GetChild (0).localPosition = auxVec;
			timer += Time.deltaTime*generalSpeed;
			yield return null;
		}
		
		// Parts reset and fade back in whether the attack was stopped early or ran its full time.
		if(getCloseAttackForceEnd || timer >= getCloseAttackDuration){

			fxClipController.stopClip(0.3f);
            fxController.playClip("trickyCheaterBoss_getCloseStop");

			timer = 0f;
			Color currentMatColorOut = new Color();
			Color currentMatColorCenter = new Color();
			
			if(parts[partID].IsReal){
				currentMatColorOut = parts[partID].MatOut.GetColor("_Color");
				currentMatColorCenter = parts[partID].MatCenter.GetColor("_Color");
			}
			
			while(timer < postGetCloseAttackDuration){
				timer += Time.deltaTime*generalSpeed;
				
				// First half of the recovery: colors return to normal and the part fades out.
				// Second half: it jumps back to radius 8, straightens and fades in.
				if(timer <  postGetCloseAttackDuration*0.5f){
					if(parts[partID].IsReal){
						parts[partID].MatOut.SetColor ("_Color", Color.Lerp (currentMatColorOut, normalMatColor, timer / (postGetCloseAttackDuration*0.5f)));
						parts[partID].MatCenter.SetColor ("_Color", Color.Lerp (currentMatColorCenter, normalMatColor, timer / (postGetCloseAttackDuration*0.5f)));
					}
					
					parts[partID].MatOut.SetFloat("_Cutoff", Mathf.Lerp(0.4f, 0.57f, timer/(postGetCloseAttackDuration*0.5f)));
					parts[partID].MatCenter.SetFloat("_Cutoff", Mathf.Lerp(0.35f, 0.62f, timer/(postGetCloseAttackDuration*0.5f)));
				}else{
					if(auxVec.x != 8){
						auxVec.x = 8;
						parts[partID].Part.transform.GetChild (0).localPosition = auxVec;
						parts[partID].Part.transform.GetChild (0).GetChild(0).localRotation = Quaternion.Euler (0, 0, 0);
					}
					
					parts[partID].MatOut.SetFloat("_Cutoff", Mathf.Lerp(0.57f, 0.4f, (timer-postGetCloseAttackDuration*0.5f)/(postGetCloseAttackDuration*0.5f)));
					parts[partID].MatCenter.SetFloat("_Cutoff", Mathf.Lerp(0.62f, 0.35f, (timer-postGetCloseAttackDuration*0.5f)/(postGetCloseAttackDuration*0.5f)));
					
					parts[partID].SkinnedMeshRendererOut.SetBlendShapeWeight(1, Mathf.Lerp(55, 0, (timer-postGetCloseAttackDuration*0.5f)/(postGetCloseAttackDuration*0.5f)));
				}
				
				yield return null;
				
			}
			// All eight parts reach this point; the first one to finish clears the flag, and the
			// rest find it already false.
			if(executingState){
				executingState = false;
			}
		}
	}
	
	/// <summary>
	/// Pulls the ring in to 6.5, drops one mine under each part, and pushes the ring back out. The
	/// one-second waits are not scaled by generalSpeed, unlike the mine phases.
	/// </summary>
	private IEnumerator dropMineAttack(){
		StartCoroutine(changeDistanceFromPlayer(dropMineAttackDistance, 1));
		
		realMineKilled = false;

        fxController.playClip("trickyCheaterBoss_dropMine");

        yield return new WaitForSeconds (1);
		
		for(int i = 0; i < partsAmount; i ++){
			StartCoroutine(dropMine(i));
		}
		
		yield return new WaitForSeconds ((preDropMineAttackDuration + dropMineAttackDuration + postDropMineAttackDuration)/generalSpeed);
		StartCoroutine(changeDistanceFromPlayer(distanceFromPlayer, 1));
		
		yield return new WaitForSeconds (1);
		executingState = false;
	}

	/// <summary>
	/// Swaps a part for a mine, real only under the real part. The part fades out, stays hidden
	/// while the mine runs its explosion timer, then reappears.
	/// </summary>
	private IEnumerator dropMine(int partID){
		
		var mine = minePool.getObjectFromPool (PoolableEnum.MineTrickyCheaterBoss).GetComponent<TrickyCheaterBossMine>();
		mine.onSpawn ();
		mine.boss = this;
		mine.bossPool = minePool;
		mine.life = 1;
		if (parts [partID].IsReal) {
			mine.isFake = false;
		} else {
			mine.isFake = true;
		}
		// Uses the position of the part component's own transform, which sits at the part's
		// current radius.
		mine.transform.position = parts[partID].transform.position;
		
		mine.changeVisibilityTime = preDropMineAttackDuration*generalSpeed;
		StartCoroutine (mine.setVisible ());
		
		var timer = 0f;
		while (timer < preDropMineAttackDuration) {
			parts[partID].MatOut.SetFloat("_Cutoff", Mathf.Lerp(0.4f, 0.57f, timer/preDropMineAttackDuration));
			parts[partID].MatCenter.SetFloat("_Cutoff", Mathf.Lerp(0.35f, 0.62f, timer/preDropMineAttackDuration));
			timer += Time.deltaTime*generalSpeed;
			yield return null;
		}
		parts [partID].SkinnedMeshRendererOut.enabled = false;
		parts [partID].SkinnedMeshRendererCenter.enabled = false;
		// Explosion delay shrinks as generalSpeed grows: 2.5 seconds at speed 1, about 1.56
		// seconds at 1.6.
		mine.explosionTimer = dropMineAttackDuration / generalSpeed;
		StartCoroutine (mine.explode ());
        if (partID == 0)
        {
            if (generalSpeed < 1.1)
            {
                fxController.playClip("trickyCheaterBoss_mineExplode1");
            }
            else if (generalSpeed < 1.5)
            {
                fxController.playClip("trickyCheaterBoss_mineExplode2");
            }
            else
            {
                fxController.playClip("trickyCheaterBoss_mineExplode3");
            }
        }
        yield return new WaitForSeconds (dropMineAttackDuration/generalSpeed);
		
		// realMineKilled is raised from outside through realMineKill and cleared at the start of
		// each drop-mine attack.
		if(partID == 0 && realMineKilled){
            fxController.playClip("trickyCheaterBoss_fakeMineExplode");
        }

		parts [partID].SkinnedMeshRendererOut.enabled = true;
		parts [partID].SkinnedMeshRendererCenter.enabled = true;
		
		timer = 0f;
		while (timer < postDropMineAttackDuration) {
			timer += Time.deltaTime*generalSpeed;
			parts[partID].MatOut.SetFloat("_Cutoff", Mathf.Lerp(0.57f, 0.4f, timer/postDropMineAttackDuration));
			parts[partID].MatCenter.SetFloat("_Cutoff", Mathf.Lerp(0.62f, 0.35f, timer/postDropMineAttackDuration));
			yield return null;
		}
	}
	
	public void realMineKill(){
		realMineKilled = true;
	}
	
	/// <summary>
	/// Starts an opening: clears the per-opening damage counters, pulls the ring to 6.5, and after
	/// one second opens every part.
	/// </summary>
	private void openForDamage(){
		openForDamageOpened = false;
		openForDamageForceEnd = false;
		damageTakenThisTime = 0;
		StartCoroutine(changeDistanceFromPlayer(openForDamageDistance, 1));
		
		for(int i = 0; i < partsAmount; i ++){
			StartCoroutine(openForDamagePart(1, i));
		}
	}
	
	/// <summary>
	/// Opens a part, holds it open until the time runs out or the damage cap is hit, then closes it
	/// unless the boss is dying.
	/// </summary>
	private IEnumerator openForDamagePart(float initialDelay, int partID){
		
		yield return new WaitForSeconds(initialDelay);
		
		var timer = 0f;
		if(partID == 0){
            if (generalSpeed < 1.1)
            {
                fxController.playClip("trickyCheaterBoss_openForDamage1");
            }
            else if (generalSpeed < 1.5)
            {
                fxController.playClip("trickyCheaterBoss_openForDamage2");
            }
            else
            {
                fxController.playClip("trickyCheaterBoss_openForDamage3");
            }
        }
        while(timer < preOpenForDamageDuration){
			timer += Time.deltaTime*generalSpeed;
			// Opening pose is reached over preOpenForDamageDuration: 105 degrees of yaw on the
			// inner child and blend shape 1 at 100.
			parts[partID].Part.transform.GetChild (0).GetChild(0).localRotation = Quaternion.Euler(0, Mathf.Lerp(0, 105, timer/preOpenForDamageDuration), 0);
			parts[partID].SkinnedMeshRendererOut.SetBlendShapeWeight(1, Mathf.Lerp(0, 100, timer/preOpenForDamageDuration));
			yield return null;
		}
		
		timer = 0f;
		openForDamageOpened = true;
		// openForDamageForceEnd is raised by doDamage or doDamageExplosion once damage passes
		// maxDamageTakenInt.
		while(!openForDamageForceEnd && timer < openForDamageDuration){
			timer += Time.deltaTime*generalSpeed;
			yield return null;
		}
		
		if(currentState != State.Die){
			timer = 0f;
			var auxCutoffOut = parts[partID].MatOut.GetFloat("_Cutoff");
			var auxCutoffCenter = parts[partID].MatCenter.GetFloat("_Cutoff");
			openForDamageOpened = false;
			// Restores the collider that openForDamageSetPartInvisible turned off on fake parts
			// that were hit.
			parts[partID].SphereCollider.enabled = true;

			if(partID == 0){
                if (generalSpeed < 1.1)
                {
                    fxController.playClip("trickyCheaterBoss_closedForDamage1");
                }
                else if (generalSpeed < 1.5)
                {
                    fxController.playClip("trickyCheaterBoss_closedForDamage2");
                }
                else
                {
                    fxController.playClip("trickyCheaterBoss_closedForDamage3");
                }
            }
            while(timer < postOpenForDamageDuration){
				timer += Time.deltaTime*generalSpeed;
				parts[partID].SkinnedMeshRendererOut.SetBlendShapeWeight(1, Mathf.Lerp(100, 0, timer/postOpenForDamageDuration));
				
				// Only parts faded by a hit need their cutoff restored; the restore completes in
				// half the closing time.
				if(auxCutoffOut != 0.4f){
					parts[partID].MatOut.SetFloat("_Cutoff", Mathf.Lerp(auxCutoffOut, 0.4f, timer/(postOpenForDamageDuration*0.5f)));
					parts[partID].MatCenter.SetFloat("_Cutoff", Mathf.Lerp(auxCutoffCenter, 0.35f, timer/(postOpenForDamageDuration*0.5f)));
				}
				parts[partID].Part.transform.GetChild (0).GetChild(0).localRotation = Quaternion.Euler(0, Mathf.Lerp(105, 0, timer/postOpenForDamageDuration), 0);
				yield return null;
			}
			StartCoroutine(changeDistanceFromPlayer(distanceFromPlayer, 1));
			yield return new WaitForSeconds(1);
			if(executingState){
				//change speed
				if(life < baseLife*0.33f){
					generalSpeed = 1.6f;
				}else if(life < baseLife*0.66f){
					generalSpeed = 1.3f;
				}
				executingState = false;
			}
		}
	}
	
	/// <summary>
	/// Shows that a fake was hit: disables its collider, then fades it out over half a scaled
	/// second, stopping early if the part starts closing.
	/// </summary>
	private IEnumerator openForDamageSetPartInvisible(TrickyCheaterBossPart part){
		part.SphereCollider.enabled = false;
		var timer = 0f;
		fxController.playClip("trickyCheaterBoss_hitFalse");
		while(openForDamageOpened && timer <= 0.5f){
			timer += Time.deltaTime * generalSpeed;
			part.MatOut.SetFloat("_Cutoff", Mathf.Lerp(0.4f, 0.58f, timer/0.5f));
			part.MatCenter.SetFloat("_Cutoff", Mathf.Lerp(0.35f, 0.62f, timer/0.5f));
			yield return null;
		}
	}
    /// <summary>
    /// Flashes the damage blend shape to 100 and drains it linearly to about 0 over recoverTime;
    /// with recoverTime 0.5, that is 200 per second. It is started and stopped by name, so a new
    /// hit can restart it.
    /// </summary>
    protected virtual IEnumerator centerDamageAnimationCoroutine(float recoverTime)
    {
        isInDamageAnimation = true;

        auxTimer2 = 0;

        skinnedMeshCenter.SetBlendShapeWeight(blendShapeDamageIndex, 100);
        while (auxTimer2 < recoverTime)
        {
            auxTimer2 += Time.deltaTime;
            skinnedMeshCenter.SetBlendShapeWeight(blendShapeDamageIndex, skinnedMeshCenter.GetBlendShapeWeight(blendShapeDamageIndex) - 100 / recoverTime * Time.deltaTime);
            yield return null;
        }
        if (alive && currentState != State.Die)
        {
            skinnedMeshCenter.SetBlendShapeWeight(blendShapeDamageIndex, 0);
        }

        isInDamageAnimation = false;
    }

    /// <summary>
    /// Starts the death sequence at most once; dieCoroutine sets State.Die immediately, so later
    /// calls fall through.
    /// </summary>
    protected override void die(){
		//fix for remaining parts doing damage
		if (alive && currentState != State.Die) {
			StartCoroutine(dieCoroutine());
		}
	}
	
	/// <summary>
	/// Applies ammo damage up to the per-opening cap. Example: cap 105 with 90 taken and a hit of
	/// 30 gives 120 taken, 15 over, so life drops by 30 - min(30, 15) = 15; a further hit of 30 is
	/// 45 over, so life drops by 0.
	/// </summary>
	protected override void doDamage(AmmoController ammoInfo){
		damageTakenThisTime += ammoInfo.getTotalDamage ();
		if (damageTakenThisTime > maxDamageTakenInt) {
			life -= ammoInfo.getTotalDamage () - Mathf.Min (ammoInfo.getTotalDamage (), damageTakenThisTime - maxDamageTakenInt);
			openForDamageForceEnd = true;
		} else {
			life -= ammoInfo.getTotalDamage ();
		}
		if (life <= 0) {
			die();
		} else { 
            if(ammoInfo.getTotalDamage() > 0 && life > 0)
            {
                fxController.playClip("trickyCheaterBoss_hit", Random.Range(0.8f, 1.1f));
            }
			base.doDamage(ammoInfo);
            if (invencibilityTimer > Time.time)
            {
                // The string form of StopCoroutine only stops coroutines started with the string
                // form, which is why the coroutine below is started by name.
                StopCoroutine("centerDamageAnimationCoroutine");
            }
            if (gameObject.activeSelf)
            {
                StartCoroutine("centerDamageAnimationCoroutine", invencibilityTime);
            }

            if (!ammoInfo.isPersistent){
				ammoInfo.kill();
			}
		}
	}
	
	/// <summary>
	/// Same capped damage as doDamage, but explosions are rate-limited by invencibilityTimer here,
	/// and the timer is renewed on every hit that does not kill.
	/// </summary>
	protected override void doDamageExplosion(ExplosionController explosion){
		if(invencibilityTimer < Time.time){
			damageTakenThisTime += explosion.damage;
			if (damageTakenThisTime > maxDamageTakenInt) {
				life -= explosion.damage - Mathf.Min (explosion.damage, damageTakenThisTime - maxDamageTakenInt);
				openForDamageForceEnd = true;
			} else {
				life -= explosion.damage;
			}
			if (life <= 0) {
				die();
			} else { 
                if(explosion.damage > 0 && life > 0)
                {
                    fxController.playClip("trickyCheaterBoss_hit", Random.Range(0.8f, 1.1f));
                }
                base.doDamageExplosion(explosion);
                if (invencibilityTimer > Time.time)
                {
                    StopCoroutine("centerDamageAnimationCoroutine");
                }
                if (gameObject.activeSelf)
                {
                    StartCoroutine("centerDamageAnimationCoroutine", invencibilityTime);
                }
                invencibilityTimer = Time.time + invencibilityTime;
            }
		}
	}
	
	/// <summary>
	/// GetCloseAttack: a hit on the real part ends the attack early and consumes non-persistent
	/// ammo, while fakes let it pass. OpenForDamage: only while fully open, the real part takes
	/// damage and fakes fade out. Other states ignore hits.
	/// </summary>
	public void partCollisionWithAmmo(TrickyCheaterBossPart part, AmmoController ammoInfo){
		switch (currentState) {
		case State.GetCloseAttack:
			if(part.IsReal){
				getCloseAttackForceEnd = true;
				if(!ammoInfo.isPersistent){
					ammoInfo.kill();
				}
			}
		
			break;
		case State.OpenForDamage:
			if(openForDamageOpened){
				if(part.IsReal){
					if(ammoInfo.doDamageOverTime){
						// Damage-over-time ammo reports repeatedly while touching, so it is
						// limited to one hit per invincibility window; other ammo always hits.
						if(invencibilityTimer < Time.time){
							doDamage (ammoInfo);
							invencibilityTimer = Time.time + invencibilityTime;
						}
					}else{
						doDamage(ammoInfo);
					}
				}else{
					StartCoroutine(openForDamageSetPartInvisible(part));
					if(!ammoInfo.isPersistent){
						ammoInfo.kill();
					}
				}
			}
			break;
		}
	}

	/// <summary>
	/// Same rules as partCollisionWithAmmo, except that explosions are never consumed and their
	/// rate limit lives in doDamageExplosion.
	/// </summary>
	public void partCollisionWithExplosion(TrickyCheaterBossPart part, ExplosionController explosion){
		switch (currentState) {
		case State.GetCloseAttack:
			if(part.IsReal){
				getCloseAttackForceEnd = true;
			}
			break;
		case State.OpenForDamage:
			if(openForDamageOpened){
				if(part.IsReal){
					doDamageExplosion(explosion);
				}else{
					StartCoroutine(openForDamageSetPartInvisible(part));
				}
			}
			break;
		}
	}
	
	//collision player get closeAttack
	public void partCollisionWithPlayer(TrickyCheaterBossPart part){
		switch (currentState) {
		case State.GetCloseAttack:
			if(part.IsReal){
				getCloseAttackForceEnd = true;
			}
			break;
		}
	}
	
	/// <summary>
	/// Runs unscaled by generalSpeed: closes any open parts, spins up to 2.5 turns per second over
	/// 4 seconds, then hides the parts, plays the death particles, spins down and returns the boss
	/// to the pool.
	/// </summary>
	private IEnumerator dieCoroutine(){
		var timer = 0f;
		//move al center
		StartCoroutine(changeDistanceFromPlayer(8, 0.5f));
		
		// Setting Die here stops openForDamagePart from running its closing branch and blocks
		// repeated calls to die.
		currentState = State.Die;
		//set outs
		float [] auxCutoffOut = new float[partsAmount];
		float [] auxCutoffCenter = new float[partsAmount];
		for(int i = 0; i < partsAmount; i ++){
			auxCutoffOut [i] = parts [i].MatOut.GetFloat ("_Cutoff");
			auxCutoffCenter [i] = parts [i].MatCenter.GetFloat ("_Cutoff");
		}
        fxController.playClip("trickyCheaterBoss_death");

        //loop desactivate mate out and get center close
        float currentRotationSpeed;
		while (timer < dieAnimationDuration) {			
			timer += Time.deltaTime;
			// The lerps use 0.5 seconds and clamp, so the closing pose is complete by 0.5 seconds
			// and simply held until 0.7.
			if(timer < 0.7f){
				for(int i = 0; i < partsAmount; i ++){
					parts[i].Part.transform.GetChild (0).GetChild(0).localRotation = Quaternion.Euler(0, Mathf.Lerp(105, 0, timer/0.5f), 0);
					parts[i].SkinnedMeshRendererOut.SetBlendShapeWeight(1, Mathf.Lerp(100, 0, timer/0.5f));
					
					if(auxCutoffOut[i] != 0.4f){
						parts[i].MatOut.SetFloat("_Cutoff", Mathf.Lerp(auxCutoffOut[i], 0.4f, timer/0.5f));
						parts[i].MatCenter.SetFloat("_Cutoff", Mathf.Lerp(auxCutoffCenter[i], 0.35f, timer/0.5f));
					}
				}
			}
			
			//rotation
			currentRotationSpeed = Mathf.Lerp(0, 2.5f, timer/dieAnimationDuration);
            transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y + currentRotationSpeed * 360 * Time.deltaTime, transform.rotation.eulerAngles.z);
            yield return null;
		}
		
		//turn part off 
		for(int i = 0; i < partsAmount; i ++){
			parts[i].SkinnedMeshRendererCenter.enabled = false;
			parts[i].SkinnedMeshRendererOut.enabled = false;
		}

        psDeathEffect.Play(true);
        base.die ();
		
		//rotation decelerate
		timer = 0f;
		while (timer < 4) {
			timer += Time.deltaTime;
			// Starts at 0.4 turns per second and reaches 0 after 2 seconds; the loop then idles
			// for 2 more seconds before stopping the particles.
			currentRotationSpeed = Mathf.Lerp(0.4f, 0, timer/2);
            transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y + currentRotationSpeed * 360 * Time.deltaTime, transform.rotation.eulerAngles.z);
            yield return null;
		}

        psDeathEffect.Stop(true);
        dieAnimationEnded();
	}
	
	/// <summary>
	/// Public and not called within this class; clears the spawning flag and starts postSpawn,
	/// whose end releases the state machine into Idle.
	/// </summary>
	public void spawnAnimationEnded(){
		animator.SetBool("spawning", false);
		StartCoroutine (postSpawn ());
	}
	
	/// <summary>
	/// Holds the boss for 2 seconds in total, with the greeting sound half a second in, before the
	/// first idle.
	/// </summary>
	private IEnumerator postSpawn(){
		yield return new WaitForSeconds (0.5f);
        fxController.playClip("trickyCheaterBoss_hello");
        yield return new WaitForSeconds (1.5f);
		executingState = false;
	}
	
	/// <summary>
	/// Hands this object's Poolable to the global pool controller; the death coroutine calls it as
	/// its last step.
	/// </summary>
	public void dieAnimationEnded(){
		PoolsController.getInstance().putIntoPool (GetComponent<Poolable>());
	}
}
