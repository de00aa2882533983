/*
 * A mine spawned by the boss. It stays frozen, with its collider off and partly cut away, until
 * its public coroutines are started. setVisible lowers the alpha cutoff. explode turns the
 * collider on and ramps up colour and animation speed; then, if the mine is still alive, it spawns
 * an explosion and sends the loot back to the pool. A real mine that is shot down to zero life
 * tells the boss. Fake mines (isFake) keep their colour, spawn no explosion and do not report to
 * the boss. Every death path ends in dieAnimationEnded, which hands the object back to bossPool.
 */
using UnityEngine;
using System.Collections;

public class TrickyCheaterBossMine : EnemyTrakerController{

    private SoundFXController fxController;
    public float explosionTimer = 3f;
    public int explosionDamage = 6;
    public float explosionRange = 3f;
    public float explosionDuration = 0.2f;
    
    public ParticleSystem psDeathEffect;

	private Collider collider;
	private Animator animator;

    public ExplosionController.ExplosionDamageType explosionType;
    public Color explosionRingColor;
    private Color idleColor, explodeColorBright, explodeColorDark;
    private float changeColorTime = 1f;
    private float explodeRotationSpeed = 8f;
    private float visibility;
    private Material mat, psGreenMat, psPurpleMat;
    public float changeVisibilityTime = 1f;
    private float startVisibility = 0.64f;
    private float auxTimerExplode, auxTimerPingPong;

    private FXClipController fxClipController;
    public bool isFake;

    public Pool bossPool;
    public TrickyCheaterBoss boss;

    protected override void initStats()
    {
        fxController = GetComponent<SoundFXController>();
        fxClipController = GetComponent<FXClipController>();
        collider = GetComponent<Collider>();
        animator = GetComponent<Animator>();

        idleColor = new Color(1f, 1f, 1f, 1f);
        explodeColorBright = new Color(1f, 0f, 0f, 1f);
        explodeColorDark = new Color(0.353f, 0f, 0f, 1f);
        
        base.initStats();

        // Each mine gets its own copies of its body material and its death-particle materials, so
        // colour and cutoff changes stay on this mine. The particle root and children 0 and 1
        // share the purple copy; children 2 to 4 share the green copy.
        mat = new Material(GetComponentInChildren<SkinnedMeshRenderer>().material);
        GetComponentInChildren<SkinnedMeshRenderer>().material = mat;
        psPurpleMat = new Material(psDeathEffect.GetComponent<ParticleSystemRenderer>().material);
        psDeathEffect.GetComponent<ParticleSystemRenderer>().material = psPurpleMat;
        psDeathEffect.transform.GetChild(0).GetComponent<ParticleSystemRenderer>().material = psPurpleMat;
        psDeathEffect.transform.GetChild(1).GetComponent<ParticleSystemRenderer>().material = psPurpleMat;
        psGreenMat = new Material(psDeathEffect.transform.GetChild(2).GetComponent<ParticleSystemRenderer>().material);
        psDeathEffect.transform.GetChild(2).GetComponent<ParticleSystemRenderer>().material = psGreenMat;
        psDeathEffect.transform.GetChild(3).GetComponent<ParticleSystemRenderer>().material = psGreenMat;
        psDeathEffect.transform.GetChild(4).GetComponent<ParticleSystemRenderer>().material = psGreenMat;
    }

    protected override void resetStats()
    {
        base.resetStats();
        alive = true;
        damageOnCollision = false;
		// A fresh mine starts with its collider off and its body fully frozen, so it can't be hit
		// or pushed until explode turns the collider on.
		collider.enabled = false;
		skinedMeshRenderer.enabled = true;

        mat.SetFloat("_Cutoff", startVisibility);
        mat.SetColor("_Color", idleColor);
        animator.speed = 1f;

        psDeathEffect.Stop(true);

        rigidBody.constraints = RigidbodyConstraints.FreezeAll;
    }

    protected override void calculateIA()
    {
    }

    protected override void die()
    {
        if(alive){
            // On death only rotation and height stay frozen, which frees movement on x and z.
            rigidBody.constraints = RigidbodyConstraints.FreezeRotation |	// Parar de rotar
                RigidbodyConstraints.FreezePositionY;		// Congelar en Y
            
            base.die();
            fxController.playClip("stealthMine_death");
            
            collider.enabled = false;
            // The particle death effect plays only while a renderer is on screen. Otherwise the
            // mine goes back to the pool at once.
            if(GetComponentInChildren<Renderer>().isVisible)
            {
                skinedMeshRenderer.enabled = false;
                StartCoroutine(dieCoroutine());
            }
           else{
            dieAnimationEnded();
            }

        }
    }
    protected override void doDamage(AmmoController ammoInfo)
    {
        base.doDamage(ammoInfo);
        // A real mine whose life has reached zero tells the boss. Hit sounds play only while it
        // still has life left.
        if(life <= 0 && !isFake)
            boss.realMineKill();

        if (ammoInfo.getTotalDamage() > 0 && life > 0)
        {
            fxController.playClip("enemyHit1", Random.Range(.8f, 1.1f));
        }
    }

	protected override void doDamageExplosion(ExplosionController explosion){
		
		
        base.doDamageExplosion(explosion);
        if (explosion.damage > 0 && life > 0)
            fxController.playClip("enemyHit1", Random.Range(.8f, 1.1f));
	}
    public IEnumerator setVisible()
    {
        float timer = 0f;
        visibility = startVisibility;
        // The cutoff moves from 0.64 toward 0.35 over changeVisibilityTime. Each frame applies the
        // value worked out on the frame before, and the last line fixes it at 0.35. With a time of
        // 1 second, the value worked out half a second in is about 0.495.
        while (visibility > 0.35f)
        {
            mat.SetFloat("_Cutoff", visibility);
            visibility = Mathf.Lerp(startVisibility, 0.35f, timer/changeVisibilityTime);
            timer += Time.deltaTime;
            yield return null;
        }
        visibility = 0.35f;
        mat.SetFloat("_Cutoff", visibility);
    }

    public IEnumerator explode()
    {
        collider.enabled = true;
        auxTimerExplode = 0f;
        auxTimerPingPong = 0f;
        while (auxTimerExplode < explosionTimer )
        {
            auxTimerExplode += Time.deltaTime;
            // During the first changeColorTime second, a real mine's colour blends from white to
            // bright red, and for every mine the animation speed rises from 1 toward 8. After that
            // the speed stays where it reached. A real mine then pulses between bright and dark
            // red; PingPong of 4t over 1 repeats every 0.5 seconds.
            if (auxTimerExplode / changeColorTime < 1)
            {
                if(!isFake)
                    mat.SetColor("_Color", Color.Lerp(idleColor, explodeColorBright, auxTimerExplode / changeColorTime));
                animator.speed = Mathf.Lerp(1f, explodeRotationSpeed, auxTimerExplode / changeColorTime);
            }
            else
            {
                if(!isFake)
                { 
                    mat.SetColor("_Color", Color.Lerp(explodeColorBright, explodeColorDark, Mathf.PingPong(auxTimerPingPong * 4f, 1f)));
                auxTimerPingPong += Time.deltaTime;
                }
            }
            yield return null;
        }

        // If die ran during the countdown, alive is false and the explosion step is skipped.
        if (alive)
        {
            if(!isFake)
            {
                PoolsController.instance.getFromPool(PoolableEnum.Explosion).GetComponent<ExplosionController>().
                    createExplosion(transform.position, explosionDamage, explosionRange, explosionDuration, explosionRingColor, explosionType);

                Transform loot = transform.FindChild("Loot");
                int numLoot = loot.childCount;
                for (int i = numLoot; i > 0; i--)
                {
                    // The loot goes back to the pool instead of being dropped the way die drops
                    // it.
                    PoolsController.getInstance().putIntoPool(loot.GetChild(i - 1).gameObject.GetComponent<Poolable>());
                }
                fxController.playClip("stealthMine_explosion");
            }
            collider.enabled = false;
            skinedMeshRenderer.enabled = false;
            StartCoroutine(dieCoroutine());
        }
        
        yield return null;
    }

    private IEnumerator dieCoroutine()
    {
        // The death particles are tinted by the mine's current body colour, so a real mine that
        // dies partway through the countdown gives a reddish burst.
        psPurpleMat.SetColor("_EmisColor", psDeathEffect.startColor * mat.GetColor("_Color"));
        psGreenMat.SetColor("_EmisColor", psDeathEffect.transform.GetChild(2).GetComponent<ParticleSystem>().startColor * mat.GetColor("_Color"));
        
        psDeathEffect.Play(true);
        yield return new WaitForSeconds(1f);
        psDeathEffect.Stop(true);
        dieAnimationEnded();
    }

    public void dieAnimationEnded()
    {
        // Returns the object to the boss's own pool, not to PoolsController.
        bossPool.putGameObjectIntoPool(GetComponent<Poolable>());
    }   
}
