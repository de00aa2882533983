/*
 * A boss that orbits the player and moves through attack states on a repeating timer. Each physics
 * step advances a clock. Every iaRefreshTime seconds it may reverse its orbit and counts a tick,
 * and when the current state's ticks run out it picks the next state at random; otherwise it
 * repeats that state's per-tick action. State changes start coroutines that animate blend shapes,
 * swap colliders and toggle the isAnchored, doRotation and lookAtPlayer flags that calculateIA and
 * move read. Damage lands only while the shell is open, capped at maxLifePerOpen per opening, and
 * dropping below a fifth of its life shortens the cycle once.
 */
using UnityEngine;
using System.Collections;

public class CubeBoss : EnemyOrbitController {

    /// <summary>
    /// Upper limit on damage taken in one opening; reaching it forces the shell shut.
    /// </summary>
    public int maxLifePerOpen;
    /// <summary>
    /// Seconds per AI tick, and the base for most attack timings. appearAnimation overwrites it
    /// with 2, low life divides it by 1.5, and resetStats multiplies that back.
    /// </summary>
    public float iaRefreshTime = 3.5f;

    /// <summary>
    /// The closed collider is active while shut, the two open colliders while open, and the launch
    /// collider while aimed and bombarding.
    /// </summary>
    public BoxCollider closedCollider;
    public BoxCollider launchCollider;
    public SphereCollider openCollider;
    public BoxCollider openCollider_down;

    public SkinnedMeshRenderer centerMeshRenderer;
    public ParticleSystem particleDeath;
    public ParticleSystem particleAppear;
    public ParticleSystem particleAppearCenter;

    public int explosionDamage;
    public float explosionRange;
    public float explosionDuration;
    public float appearTime;
    public Color explosionRingColor;
    public ExplosionController.ExplosionDamageType explosionType;

    bool shellIsOpen;

    private Vector3 auxLookDirection = new Vector3();
    /// <summary>
    /// Unit XZ vector of the boss's yaw, e.g. 90 degrees gives (1, 0, 0). Because move turns the
    /// boss to face away from the player, this points away from the player.
    /// </summary>
    Vector3 LookDirection {
        get {
            auxLookDirection.Set(Mathf.Sin(transform.rotation.eulerAngles.y * Mathf.Deg2Rad), 0, Mathf.Cos(transform.rotation.eulerAngles.y * Mathf.Deg2Rad));
            return auxLookDirection.normalized;
        }
    }
    /// <summary>
    /// Atan2 gives the player's bearing from the boss in radians; less a half turn, it is the
    /// boss's bearing from the player, which auxAngle takes when the boss re-anchors.
    /// </summary>
    public override float AngleFromPlayer {
        get {
            return Mathf.Atan2(IAGlobalController.getPlayerTransform().position.x - transform.position.x, IAGlobalController.getPlayerTransform().position.z - transform.position.z) - Mathf.PI;
        }
    }

    GameObject physicalParts;

    float originalSmooth;
    /// <summary>
    /// Damage taken since the shell last opened; cleared when closeShell finishes and on reset.
    /// </summary>
    int damageTaken;

    /// <summary>
    /// Seconds since the last AI tick.
    /// </summary>
    float auxIaTimer;
    /// <summary>
    /// Ticks spent in the current state; ciclesTillRefresh is how many it lasts.
    /// </summary>
    int auxIaCicles;
    int ciclesTillRefresh;
    /// <summary>
    /// Set once the low-life speedup is applied, so it happens at most once per fight and
    /// resetStats can undo it.
    /// </summary>
    bool ciclesChanged;

   /// <summary>
   /// lastStateBeforeIdle keeps the last non-idle state so idle avoids reopening the shell twice in
   /// a row.
   /// </summary>
   IaState currentState, lastStateBeforeIdle;

    SoundFXController fxController;
    FXClipController fxClipController;

    protected override void initStats()
    {
        base.initStats();
        physicalParts = transform.FindChild("PhysicalParts").gameObject;
        fxController = GetComponent<SoundFXController>();
        fxClipController = GetComponent<FXClipController>();
    }

    /// <summary>
    /// Returns every per-fight field to its start value before the boss appears again.
    /// </summary>
    protected override void resetStats()
    {
        base.resetStats();

        alive = true;
        currentState = IaState.idle;
        lastStateBeforeIdle = IaState.openForDamage;
        shellIsOpen = false;

        if (ciclesChanged)
        {
            iaRefreshTime *= 1.5f;
            ciclesChanged = false;
        }

        auxIaCicles = 0;
        ciclesTillRefresh = 4;
        originalSmooth = rotationSmooth;
        damageTaken = 0;
        skinedMeshRenderer.SetBlendShapeWeight(0, 0);
        skinedMeshRenderer.SetBlendShapeWeight(1, 0);
        skinedMeshRenderer.SetBlendShapeWeight(2, 0);
        skinedMeshRenderer.SetBlendShapeWeight(3, 0);
        skinedMeshRenderer.SetBlendShapeWeight(4, 0);
        skinedMeshRenderer.SetBlendShapeWeight(5, 0);

        particleDeath.gameObject.SetActive(false);
        skinedMeshRenderer.enabled = true;
        centerMeshRenderer.enabled = true;

        physicalParts.transform.localScale = new Vector3(0.55f, 0.55f, 0.55f);

        // A value above any refresh time makes the first enabled physics step tick at once. With
        // ciclesTillRefresh 4, that first tick only counts 1 of 4 and stays idle.
        auxIaTimer = 100;
        lookAtPlayer = true;
        StartCoroutine(appearAnimation(appearTime));
    }

    protected override void onFixedUpdate()
    {
        base.onFixedUpdate();
        if (alive)
        {
            // AI clock, advanced once per physics step while alive.
            auxIaTimer += Time.fixedDeltaTime * Time.timeScale;
            if (auxIaTimer > iaRefreshTime)
            {
                // Random.value above 0.6 keeps the direction, so about 60% of ticks reverse the
                // orbit.
                direction = Random.value > 0.6f ? direction : direction * -1;
                auxIaTimer = 0;
                auxIaCicles++;
                if (auxIaCicles >= ciclesTillRefresh)
                {
                    auxIaCicles = 0;
                    float randomVal = Random.value;
                    switch (currentState)
                    {
                        case IaState.idle:
                            // After an opening, the first branch cannot match, so idle goes to
                            // aiming 85% of the time and exploding 15%. Otherwise it opens 65%,
                            // aims 20% and explodes 15%.
                            if (randomVal < 0.65f && lastStateBeforeIdle != IaState.openForDamage)
                            {
                                // Integer Random.Range excludes the upper bound, so the shell
                                // stays open for 3 to 5 ticks.
                                changeState(IaState.openForDamage, Random.Range(3, 6));
                            }
                            else if(randomVal < 0.85f)
                            {
                                changeState(IaState.aiming, 1);
                            }
                            else
                            {
                                changeState(IaState.exploding, Random.Range(2, 4));
                            }
                            break;
                        case IaState.openForDamage:
                            // From open: 30% idle, 10% aiming, 60% exploding.
                            if (randomVal < 0.3f)
                            {
                                changeState(IaState.idle, 1);
                            }
                            else if (randomVal < 0.4f)
                            {
                                changeState(IaState.aiming, 1);
                            }
                            else
                            {
                                changeState(IaState.exploding, Random.Range(2,3));
                            }
                            break;
                        case IaState.exploding:
                            changeState(IaState.idle, Random.Range(1,2));
                            break;
                        // Aiming, bombarding and bombardingStop always follow one another in that
                        // order, and the chain ends in idle.
                        case IaState.aiming:
                            changeState(IaState.bombarding, Random.Range(2,3));
                            break;
                        case IaState.bombarding:
                            changeState(IaState.bombardingStop, 1);
                            break;
                        case IaState.bombardingStop:
                            changeState(IaState.idle, Random.Range(1,2));
                            break;
                    }
                }
                else
                {
                    continueState();
                }
            }

            // Marks the boss as having left its orbit, so the next return to anchoring eases in
            // through smoothMovement instead of snapping back.
            if (!isAnchored)
            {
                smoothControl = true;
            }

            if (isAnchored && smoothControl)
            {
                smoothControl = false;
                StartCoroutine(smoothMovement());
            }
        }
    }

    bool smoothControl;
    protected override void calculateIA()
    {
        if (isAnchored)
        {
            // Target point on a circle of radius distanceFromPlayer around the player at angle
            // auxAngle. For example, auxAngle 0 gives the point directly +z of the player.
            iaMoveDirection.Set(Mathf.Sin(auxAngle) * distanceFromPlayer + IAGlobalController.getPlayerTransform().position.x, 0, Mathf.Cos(auxAngle) * distanceFromPlayer + IAGlobalController.getPlayerTransform().position.z);
            if (doRotation)
            {
                // direction is ±1 and sets which way the boss circles.
                auxAngle += direction * rotationSpeed * Time.deltaTime;
            }
        }
    }
    protected override void move()
    {
        if (isAnchored)
        {
            // Lerp by rotationSmooth * deltaTime eases toward the orbit point. smoothMovement
            // lowers that factor for half a second after re-anchoring.
            transform.position = Vector3.Lerp(transform.position, iaMoveDirection, rotationSmooth * Time.deltaTime);
        }
        if(lookAtPlayer)
        {
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(transform.position - IAGlobalController.getPlayerTransform().position), lookSmooth * Time.deltaTime);
        }
    }
    protected override void collisionWithWall()
    {
        // A wall hit while bombarding moves both counters to their limits. The next step then
        // ticks, the count passes ciclesTillRefresh, and the state becomes bombardingStop, which
        // also ends the bombard loop.
        if (currentState == IaState.bombarding)
        {
            auxIaTimer = iaRefreshTime;
            auxIaCicles = ciclesTillRefresh;
        }
    }

    /// <summary>
    /// Hits count only while open. A hit larger than the allowance left has its WeaponDamage cut.
    /// For example, with maxLifePerOpen 100 and damageTaken 80, a 30-point hit exceeds the 20 left
    /// and forces the shell closed.
    /// </summary>
    protected override void doDamage(AmmoController ammoInfo)
    {
        if (shellIsOpen)
        {
            bool forceClosing = false;
            if (ammoInfo.getTotalDamage() > maxLifePerOpen - damageTaken)
            {
                ammoInfo.WeaponDamage = maxLifePerOpen - damageTaken - ammoInfo.ammoDamage;
                forceClosing = true;
            }
            base.doDamage(ammoInfo);
            damageTaken += ammoInfo.getTotalDamage();
            // base.doDamage may kill the boss, so closing is skipped once alive is false.
            if (alive && forceClosing)
            {
                forceClose();
            }

            if (ammoInfo.getTotalDamage() > 0 && life > 0)
            {
                fxController.playClip("cubeBoss_hit", Random.Range(0.8f,1.1f));
            }
            // Below 20% of initLife, each tick shortens by a factor of 1.5 and an open shell shuts
            // at once.
            if (alive && !ciclesChanged && life < initLife * 0.2f)
            {
                iaRefreshTime /= 1.5f ;
                ciclesChanged = true;
                if (shellIsOpen)
                {
                    forceClose();
                }
            }
        }
    }

    protected override void doDamageExplosion(ExplosionController explosion)
    {
        if (shellIsOpen)
        {
            // Reduces the explosion's damage field in place to the allowance left in this opening.
            if (explosion.damage > maxLifePerOpen - damageTaken)
            {
                explosion.damage = maxLifePerOpen - damageTaken;
            }
            base.doDamageExplosion(explosion);
            damageTaken += explosion.damage;
            if (alive && damageTaken >= maxLifePerOpen)
            {
                forceClose();
            }

            if (explosion.damage > 0 && life > 0)
            {
                fxController.playClip("cubeBoss_hit", Random.Range(0.8f, 1.1f));
            }
        }
    }

    /// <summary>
    /// The alive guard makes repeat calls do nothing.
    /// </summary>
    protected override void die()
    {
        if (alive)
        {
            alive = false;
            
            Transform loot = transform.FindChild("Loot");
            // Iterates from the end because SetParent(null) removes each child from loot, which
            // shifts the indexes of the children after it.
            for (int i = loot.childCount; i > 0; i--)
            {
                loot.GetChild(i - 1).gameObject.SetActive(true);
                loot.GetChild(i - 1).position = transform.position;
                loot.GetChild(i - 1).transform.rotation = Quaternion.identity;
                loot.GetChild(i - 1).SetParent(null);
            }
            // Stops any running attack or shell coroutine so it cannot move the boss or change its
            // shapes during the death animation.
            StopAllCoroutines();
            StartCoroutine(dieAnimation(2f, 0.4f));
            GetComponent<ScorableItem>().addScore();         
        }
    }

    /// <summary>
    /// The timer at its limit and the count one short mean the next step ticks and leaves
    /// openForDamage.
    /// </summary>
    private void forceClose()
    {
        auxIaTimer = iaRefreshTime;
        auxIaCicles = ciclesTillRefresh - 1;
        // This also stops the damage flash, which is why its blend shape is zeroed by hand on the
        // next lines.
        StopAllCoroutines();
        shellIsOpen = false ;
        centerMeshRenderer.SetBlendShapeWeight(blendShapeDamageIndex, 0);
        StartCoroutine(closeShell(0.2f));
    }

    /// <summary>
    /// Sets how many ticks the new state lasts and starts the coroutine that plays it.
    /// </summary>
    private void changeState(IaState newState, int ciclesActive)
    {
        ciclesTillRefresh = ciclesActive;
        // lastStateBeforeIdle only changes when the state being left is not idle.
        lastStateBeforeIdle = currentState != IaState.idle ? currentState : lastStateBeforeIdle;

        currentState = newState;

        switch (newState)
        {
            case IaState.idle:
                rigidBody.velocity = Vector3.zero;
                break;
            case IaState.openForDamage:
                StartCoroutine(openShell(iaRefreshTime / 4));
                // Auto-close begins half a tick before the state ends. For example, with
                // iaRefreshTime 2 and 4 ticks, the shell opens over 0.5 s, begins closing at 7 s
                // and is shut by 7.5 s, before the 8-second state ends.
                StartCoroutine(autoCloseShell(ciclesTillRefresh * iaRefreshTime - (iaRefreshTime / 2) , iaRefreshTime / 4));                
                break;
            case IaState.exploding:
                StartCoroutine(makeExplosion(iaRefreshTime / 6, 0.05f));
                break;
            case IaState.aiming:
                StartCoroutine(aim(iaRefreshTime * 2 / 3, iaRefreshTime / 3));
                break;
            case IaState.bombarding:
                // Negative speed drives the boss against LookDirection, toward the player, at 8
                // units/s with three blasts per tick.
                StartCoroutine(bombard(-8, 3));
                break;
            case IaState.bombardingStop:
                StartCoroutine(bombardingStop(iaRefreshTime * 2 / 3));
                break;
        }
    }
    /// <summary>
    /// Only exploding and bombarding act again on each tick. The other states rely on coroutines
    /// already running.
    /// </summary>
    private void continueState()
    {
        switch (currentState)
        {
            case IaState.idle:
                rigidBody.velocity = Vector3.zero;
                break;
            case IaState.openForDamage:               
                break;
            case IaState.exploding:
                StartCoroutine(makeExplosion(iaRefreshTime / 6, 0.05f));
                break;
            case IaState.aiming:
                break;
            case IaState.bombarding:
                StartCoroutine(bombard(-8, 3));
                break;
            case IaState.bombardingStop:
                break;
        }
    }

    private bool checkIfCoroutinesAreBeingUsed()
    {
        return auxOpenTimer > 0 || auxCloseTimer > 0 || auxExplosionTimer > 0 || auxBombardExplosionTimer > 0 || auxAimTimer > 0 || auxBombardingStopTimer > 0;
    }

    float auxOpenTimer;
    /// <summary>
    /// Stops orbiting, then raises shape 1 at 100/openTime per second. For example, with openTime
    /// 0.5 the rate is 200/s and the weight passes 80 after about 0.4 s, when the open colliders
    /// take over.
    /// </summary>
    IEnumerator openShell(float openTime)
    {
        rigidBody.velocity = Vector3.zero;
        rigidBody.drag = 10;        
        doRotation = false;
        isAnchored = false;
        lookAtPlayer = false;
        auxOpenTimer = 0;
        fxController.playClip("cubeBoss_open");
        while (auxOpenTimer < openTime)
        {
            auxOpenTimer += Time.deltaTime;
            skinedMeshRenderer.SetBlendShapeWeight(1, skinedMeshRenderer.GetBlendShapeWeight(1) + 100 / openTime * Time.deltaTime);
            if(!shellIsOpen && skinedMeshRenderer.GetBlendShapeWeight(1) > 80)
            {
                shellIsOpen = true;
                closedCollider.enabled = false;
                openCollider.enabled = true;
                openCollider_down.enabled = true;
            }
            yield return null;
        }
        // Frame steps do not land exactly on 100, so the weight is set to 100 at the end.
        skinedMeshRenderer.SetBlendShapeWeight(1, 100);
        auxOpenTimer = 0;
    }

    float auxCloseTimer;
    /// <summary>
    /// Lowers shape 1 again, switching back to the closed collider below 80, then restores orbiting
    /// and gives the next opening a full damage allowance.
    /// </summary>
    IEnumerator closeShell(float closeTime)
    {
        rigidBody.velocity = Vector3.zero;
        auxCloseTimer = 0;
        fxController.playClip("cubeBoss_close");
        while (auxCloseTimer < closeTime)
        {
            auxCloseTimer += Time.deltaTime;
            skinedMeshRenderer.SetBlendShapeWeight(1, skinedMeshRenderer.GetBlendShapeWeight(1) - 100 / closeTime * Time.deltaTime);
            if (shellIsOpen && skinedMeshRenderer.GetBlendShapeWeight(1) < 80)
            {
                shellIsOpen = false;
                closedCollider.enabled = true;
                openCollider.enabled = false;
                openCollider_down.enabled = false;
            }
            yield return null;
        }
        skinedMeshRenderer.SetBlendShapeWeight(1, 0);
        auxCloseTimer = 0;
        rigidBody.drag = 0;
        doRotation = true;
        isAnchored = true;
        lookAtPlayer = true;
        damageTaken = 0;
    }
    IEnumerator autoCloseShell(float waitTime, float closeTime)
    {
        yield return new WaitForSeconds(waitTime);
        // The shell may already have been closed by forceClose, or the boss may have died during
        // the wait.
        if (shellIsOpen && alive)
        {
            StartCoroutine(closeShell(closeTime));
        }
    }

    float auxExplosionTimer;
    /// <summary>
    /// Swells shape 2, releases the orbit in the last third of the swell, spawns a pooled explosion
    /// at the boss, shrinks the shape back and waits two thirds of explosionDuration before
    /// rejoining the orbit.
    /// </summary>
    IEnumerator makeExplosion(float expansionTime, float compactTime)
    {
        rigidBody.velocity = Vector3.zero;
        doRotation = false;
        auxExplosionTimer = 0;
        fxController.playClip("cubeBoss_explosionAttack");
        while (auxExplosionTimer < expansionTime)
        {
            auxExplosionTimer += Time.deltaTime;
            skinedMeshRenderer.SetBlendShapeWeight(2, skinedMeshRenderer.GetBlendShapeWeight(2) + 100 / expansionTime * Time.deltaTime);
            if(isAnchored && auxExplosionTimer > expansionTime * 2 / 3)
            {
                isAnchored = false;
                lookAtPlayer = false;
            }
            yield return null;
        }
        CameraController.Instance.shakeCameraDamage(0.3f, false);
        PoolsController.instance.getFromPool(PoolableEnum.Explosion).GetComponent<ExplosionController>().createExplosion(transform.position, explosionDamage, explosionRange, explosionDuration, explosionRingColor, explosionType);
        auxExplosionTimer = 0;
        while (auxExplosionTimer < compactTime)
        {
            auxExplosionTimer += Time.deltaTime;
            skinedMeshRenderer.SetBlendShapeWeight(2, skinedMeshRenderer.GetBlendShapeWeight(2) - 100 / compactTime * Time.deltaTime);
            yield return null;
        }
        skinedMeshRenderer.SetBlendShapeWeight(2, 0);
        yield return new WaitForSeconds(explosionDuration * 2 / 3);
        // Takes the boss's current bearing from the player, so the orbit resumes where it stands
        // instead of jumping.
        auxAngle = AngleFromPlayer;
        isAnchored = true;
        lookAtPlayer = true;
        doRotation = true;
        auxExplosionTimer = 0;
    }

    float auxAimTimer;
    /// <summary>
    /// Morphs shape 3 fully, switches to the launch collider, waits aimTime, then stops anchoring
    /// and facing the player, so the bombard heading is fixed from here.
    /// </summary>
    IEnumerator aim(float transformTime, float aimTime)
    {
        rigidBody.velocity = Vector3.zero;
        auxAimTimer = 0;

        fxController.playClip("cubeBoss_bombardTransform");
        while (auxAimTimer < transformTime)
        {
            auxAimTimer += Time.deltaTime;
            skinedMeshRenderer.SetBlendShapeWeight(3, skinedMeshRenderer.GetBlendShapeWeight(3) + 100 / transformTime * Time.deltaTime);
            yield return null;
        }
        skinedMeshRenderer.SetBlendShapeWeight(3, 100);
        closedCollider.enabled = false;
        launchCollider.enabled = true;
        fxController.playClip("cubeBoss_aim");
        yield return new WaitForSeconds(aimTime);        
        isAnchored = false;
        lookAtPlayer = false;
        auxAimTimer = 0;
    }

    float auxBomberTimer;
    IEnumerator bombard(float speed, int explosionsPerCicle)
    {
        rigidBody.velocity = LookDirection * speed; 
        // Starting the timer at one interval fires the first blast on the first frame.
        float timer = iaRefreshTime / explosionsPerCicle;
        auxBomberTimer = 0;
        fxClipController.playClip(0);
        // Runs until just before the next tick or until the state is no longer bombarding. With
        // iaRefreshTime 2 and 3 blasts per tick, a blast starts about every 0.67 s and swells for
        // 0.4 s.
        while (auxBomberTimer < iaRefreshTime - 0.1f && currentState == IaState.bombarding)
        {
            timer += Time.deltaTime;
            auxBomberTimer += Time.deltaTime;

         
            if(timer > iaRefreshTime / explosionsPerCicle)
            {
                timer = 0;
                StartCoroutine(makeBombardExplosion(LookDirection, iaRefreshTime / explosionsPerCicle * 0.6f, iaRefreshTime / explosionsPerCicle * 0.05f));
            }
            

            yield return null;
        }
        fxClipController.stopClip(3f);
    }

    float auxBombardExplosionTimer;
    IEnumerator makeBombardExplosion(Vector3 direction, float expansionTime, float compactTime)
    {
        auxBombardExplosionTimer = 0;
        fxController.playClip("cubeBoss_bombardAttack");
        while (auxBombardExplosionTimer < expansionTime)
        {
            auxBombardExplosionTimer += Time.deltaTime;
            skinedMeshRenderer.SetBlendShapeWeight(2, skinedMeshRenderer.GetBlendShapeWeight(2) + 100 / expansionTime * Time.deltaTime);
            yield return null;
        }
        CameraController.Instance.shakeCameraDamage(0.3f, false);
        // The blast sits 1.5 units opposite LookDirection, on the side facing the player.
        PoolsController.instance.getFromPool(PoolableEnum.Explosion).GetComponent<ExplosionController>().createExplosion(transform.position + direction.normalized * -1.5f , explosionDamage, explosionRange, explosionDuration, explosionRingColor, explosionType);
        auxBombardExplosionTimer = 0;
        while (auxBombardExplosionTimer < compactTime)
        {
            auxBombardExplosionTimer += Time.deltaTime;
            skinedMeshRenderer.SetBlendShapeWeight(2, skinedMeshRenderer.GetBlendShapeWeight(2) - 100 / compactTime * Time.deltaTime);
            yield return null;
        }
        skinedMeshRenderer.SetBlendShapeWeight(2, 0);
        auxBombardExplosionTimer = 0;
    }

    float auxBombardingStopTimer;
    IEnumerator bombardingStop(float transformTime)
    {
        yield return new WaitForSeconds(iaRefreshTime / 2 - transformTime);
        // Re-anchors at the boss's current bearing and restores the closed collider, then folds
        // shape 3 away.
        auxAngle = AngleFromPlayer;
        isAnchored = true;
        lookAtPlayer = true;
        closedCollider.enabled = true;
        launchCollider.enabled = false;
        auxAimTimer = 0;
        while (auxAimTimer < transformTime)
        {
            auxAimTimer += Time.deltaTime;
            skinedMeshRenderer.SetBlendShapeWeight(3, skinedMeshRenderer.GetBlendShapeWeight(3) - 100 / transformTime * Time.deltaTime);
            yield return null;
        }
        skinedMeshRenderer.SetBlendShapeWeight(3, 0);
        auxBombardingStopTimer = 0;
        rigidBody.velocity = Vector3.zero;
    }

    /// <summary>
    /// rotationSmooth rises linearly from 0.8 to originalSmooth over 0.5 s.
    /// </summary>
    IEnumerator smoothMovement()
    {
        rotationSmooth = 0.8f;
        float timer = 0;
        while (timer < 0.5f)
        {
            timer += Time.deltaTime;
            rotationSmooth += (originalSmooth - 0.8f)/ 0.5f * Time.deltaTime;
            yield return null;
        }
        rotationSmooth = originalSmooth;
    }

    float auxDieTimer;
    /// <summary>
    /// Grows shapes 1 to 3 over dieTime, shape 4 in the second half and shape 5 in the final
    /// shrinkTime. It then scales the body by 0.9 each frame, reports EnemyDestroyed and returns to
    /// the pool.
    /// </summary>
    IEnumerator dieAnimation(float dieTime, float shrinkTime)
    {
        centerMeshRenderer.enabled = false;
        particleDeath.gameObject.SetActive(true);
        CameraController.Instance.shakeCameraDamage(0.3f, false);
        PoolsController.instance.getFromPool(PoolableEnum.Explosion).GetComponent<ExplosionController>().createExplosion(transform.position, explosionDamage, 4, 1f, explosionRingColor, explosionType);
        fxController.playClip("cubeBoss_death");
        auxDieTimer = 0;
        while (auxDieTimer < dieTime)
        {
            auxDieTimer += Time.deltaTime;
            skinedMeshRenderer.SetBlendShapeWeight(1, skinedMeshRenderer.GetBlendShapeWeight(1) + 100 / dieTime * Time.deltaTime);
            skinedMeshRenderer.SetBlendShapeWeight(2, skinedMeshRenderer.GetBlendShapeWeight(2) + 100 / dieTime * Time.deltaTime);
            skinedMeshRenderer.SetBlendShapeWeight(3, skinedMeshRenderer.GetBlendShapeWeight(3) + 100 / dieTime * Time.deltaTime);
            if (auxDieTimer > dieTime / 2)
            {
                skinedMeshRenderer.SetBlendShapeWeight(4, skinedMeshRenderer.GetBlendShapeWeight(4) + 100 / (dieTime / 2) * Time.deltaTime);
            }
            if (auxDieTimer > dieTime - shrinkTime)
            {
                skinedMeshRenderer.SetBlendShapeWeight(5, skinedMeshRenderer.GetBlendShapeWeight(5) + 100 / shrinkTime * Time.deltaTime);
            }

            yield return null;
        }
        auxDieTimer = 0;
        Vector3 originalScale = physicalParts.transform.localScale;
        while (auxDieTimer < shrinkTime)
        {
            auxDieTimer += Time.deltaTime;
            physicalParts.transform.localScale *= 0.9f;
            yield return null;
        }

        particleDeath.gameObject.SetActive(true);
        skinedMeshRenderer.enabled = false;
        auxDieTimer = 0;
        NotificationCenter.DefaultCenter.PostNotification(new NotificationCenter.Notification(this, "EnemyDestroyed"));
        PoolsController.getInstance().putIntoPool(GetComponent<Poolable>());
        // Scale is restored after pooling so the next use starts at full size.
        physicalParts.transform.localScale = originalScale;
    }

    /// <summary>
    /// Hides the meshes while particles play for 2.2 s. Over the remaining appearTime minus 2
    /// seconds, it widens the center emitter at a rate that covers the gap to its original radius
    /// in half that time.
    /// </summary>
    IEnumerator appearAnimation(float appearTime)
    {
        ParticleSystem.ShapeModule shapeMod = particleAppearCenter.shape;
        float originalRadius = shapeMod.radius;
        shapeMod.radius = 0.5f;

        centerMeshRenderer.enabled = false;
        skinedMeshRenderer.enabled = false;

        particleAppear.Play();
        particleAppearCenter.Play();
        yield return new WaitForSeconds(2.2f);
        float timer = 0;
        appearTime -= 2;
        while (timer < appearTime)
        {
            timer += Time.deltaTime;
            shapeMod.radius += (originalRadius - 0.5f) / (appearTime * 0.5f) * Time.deltaTime;
            if(timer > appearTime * 0.25f && particleAppear.isPlaying)
            {
                particleAppear.Stop();
            }
            // The meshes appear only when the center particles stop, at the halfway point.
            if (timer > appearTime * 0.5f && particleAppearCenter.isPlaying)
            {
                particleAppearCenter.Stop();
                centerMeshRenderer.enabled = true;
                skinedMeshRenderer.enabled = true;
            }
            yield return null;
        }

        transform.localScale = Vector3.one;
        iaRefreshTime = 2;
    }

    float damageTimer;
    /// <summary>
    /// Sets the damage shape to 100, then lowers it to 0 over recoverTime. If the boss dies
    /// meanwhile, the final reset is skipped.
    /// </summary>
    protected override IEnumerator damageAnimationCoroutine(float recoverTime)
    {
        isInDamageAnimation = true;
        damageTimer = 0;
        centerMeshRenderer.SetBlendShapeWeight(blendShapeDamageIndex, 100);
        while (damageTimer < recoverTime)
        {
            damageTimer += Time.deltaTime;
            centerMeshRenderer.SetBlendShapeWeight(blendShapeDamageIndex, centerMeshRenderer.GetBlendShapeWeight(blendShapeDamageIndex) - 100 / recoverTime * Time.deltaTime);
            yield return null;
        }
        if (alive)
        {
            centerMeshRenderer.SetBlendShapeWeight(blendShapeDamageIndex, 0);
        }
        isInDamageAnimation = false;
    }

    enum IaState
    {
        idle = 0,
        openForDamage,
        exploding,
        aiming,
        bombarding,
        bombardingStop,
    }
}
