/*
 * Base class for enemies that hold position and jump to a new spot near the player when the player
 * stays out of range too long. While alive, FixedUpdate runs calculateIA, which dispatches on
 * changePositionState. The stop state counts out-of-range time and switches to preMove. After
 * that, preMove, move and postMove each advance one state per tick. Subclasses override preMove
 * and postMove to run animations and call the base versions when done, so the cycle continues. The
 * damage handlers subtract life and, on death, give the body a knockback velocity.
 */
using UnityEngine;

public abstract class EnemySemiStaticController : EnemyController
{
    protected enum ChangePositionState
    {
        stop,
        preMove,
        move,
        postMove
    }
    protected ChangePositionState changePositionState;

    public float outOfRangeDistance;
    // tiempo máximo fuera de rango
    public float maxTimeOutOfRange;
    // distancias con el player donde se puede colocar
    public float minCloseDistance;
    public float maxCloseDistance;

    private float currentTimeOutOfRange;

    public bool lookAtPlayer;
    public float lookSmooth;
    protected Vector3 iaMoveDirection;
    protected Vector3 dieSpeed;
    protected Rigidbody rigidBody;

    protected override void initStats()
    {
        rigidBody = GetComponent<Rigidbody>();
        // Squared once so that stop can compare against SqrMagnitude without a square root. For
        // example, 20 becomes 400.
        outOfRangeDistance = outOfRangeDistance * outOfRangeDistance;
        // Keeps the ring used by calculateNewPosition valid.
        if (maxCloseDistance < minCloseDistance)
        {
            maxCloseDistance = minCloseDistance;
        }
    }

    protected override void resetStats()
    {
        rigidBody.velocity = Vector3.zero;
        dieSpeed = Vector3.zero;
        changePositionState = ChangePositionState.stop;
        currentTimeOutOfRange = 0;
    }

    void FixedUpdate()
    {
        if (alive)
        {
            calculateIA();
        }
    }

    protected override void calculateIA()
    {
        switch (changePositionState)
        {
            // Each case runs once per physics tick, so a handler that leaves the state unchanged
            // is called again on the next tick.
            case ChangePositionState.stop:
                stop();
                break;

            case ChangePositionState.preMove:
                preMove();
                break;
            case ChangePositionState.move:
                move();
                break;
            case ChangePositionState.postMove:
                postMove();
                break;
        }
    }

    protected virtual void stop()
    {
		if (IAGlobalController.targetTransform != null)
        {
            if(lookAtPlayer){
                iaMoveDirection = (IAGlobalController.targetTransform.position - transform.position).normalized;
                transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(iaMoveDirection), lookSmooth * Time.deltaTime);
            }

            // With the squared threshold 400, a target 25 units away gives 625 and counts as out
            // of range.
            if (Vector3.SqrMagnitude(IAGlobalController.targetTransform.position - transform.position) >= outOfRangeDistance)
            {
                currentTimeOutOfRange += Time.deltaTime;
                // Only continuous time out of range triggers a move, because any tick in range
                // resets the counter to zero.
                if (currentTimeOutOfRange > maxTimeOutOfRange)
                {
                    changePositionState = ChangePositionState.preMove;
                    currentTimeOutOfRange = 0f;
                }
            }
            else
            {
                currentTimeOutOfRange = 0f;
            }
        }
    }

    protected virtual void preMove()
    {
        changePositionState = ChangePositionState.move;
    }

    protected virtual void move()
    {
        // Teleports within one tick, with no physics movement.
        transform.position = calculateNewPosition();
        changePositionState = ChangePositionState.postMove;
    }

    protected virtual void postMove()
    {
        changePositionState = ChangePositionState.stop;
    }

	protected Vector3 calculateNewPosition() {
		Vector3 position = new Vector3 ();
		// x is uniform within maxCloseDistance of the player, and y stays 0.
		position.x = Random.Range (IAGlobalController.getPlayerTransform().position.x - maxCloseDistance, IAGlobalController.getPlayerTransform().position.x + maxCloseDistance);
		// Outside ±100 the point is mirrored across the player's x. A player at 95 and an x of 103
		// gives 87.
		if (position.x <= -100f || position.x >= 100f) {
			position.x=(IAGlobalController.getPlayerTransform().position.x*2)-position.x;
		}
		// When too close on x, z is pushed beyond the minCloseDistance circle on a random side.
		// With minCloseDistance 5, player x 10 and x 13, the offset is sqrt(25 - 9) = 4, so z lies
		// between player z + 4 and player z + maxCloseDistance.
		if (Mathf.Abs(position.x - IAGlobalController.getPlayerTransform().position.x) < minCloseDistance) {
			if(Random.value>0.5f){
				position.z=Random.Range(IAGlobalController.getPlayerTransform().position.z + Mathf.Sqrt(Mathf.Pow(minCloseDistance, 2) - Mathf.Pow(Mathf.Abs (position.x) - Mathf.Abs (IAGlobalController.getPlayerTransform().position.x), 2)), IAGlobalController.getPlayerTransform().position.z + maxCloseDistance) ;
			}else{
				position.z=Random.Range(IAGlobalController.getPlayerTransform().position.z - Mathf.Sqrt(Mathf.Pow(minCloseDistance, 2) - Mathf.Pow(Mathf.Abs (position.x) - Mathf.Abs (IAGlobalController.getPlayerTransform().position.x), 2)), IAGlobalController.getPlayerTransform().position.z - maxCloseDistance) ;
			}
		} else {
			position.z=Random.Range(IAGlobalController.getPlayerTransform().position.z - maxCloseDistance, IAGlobalController.getPlayerTransform().position.z + maxCloseDistance) ;
		}
		
		
		if (position.z <= -100f || position.z >= 100f) {
			position.z=(IAGlobalController.getPlayerTransform().position.z*2)-position.z;
		}
		return position;
	}

#region DAMAGE
    protected override void doDamage(AmmoController ammoInfo)
    {
        life -= ammoInfo.getTotalDamage();
        // Death is handled before base.doDamage runs.
        if (life <= 0)
        {
            dieSpeed = ammoInfo.OriginalSpeed;
            die();
        }
        base.doDamage(ammoInfo);
    }

    protected override void doDamageExplosion(ExplosionController explosion)
    {
        life -= explosion.damage;
        if (life <= 0)
        {
            // The knockback points away from the explosion's center.
            dieSpeed = transform.position - explosion.transform.position;
            die();
        }
        base.doDamageExplosion(explosion);
    }

    protected override void die()
    {
        if (alive)
        {
            base.die();
            // The knockback speed is fixed at 8 regardless of hit strength. A zero dieSpeed gives
            // zero velocity.
            rigidBody.velocity = dieSpeed.normalized * 8;
        }
    }
#endregion

    void OnDrawGizmosSelected()
    {
        // Shades from white to red as the out-of-range timer nears maxTimeOutOfRange.
        Gizmos.color = Color.Lerp(Color.white, Color.red, currentTimeOutOfRange / maxTimeOutOfRange);
        if (alive)
        {
            // The square root undoes the squaring in initStats so the gizmo shows the real radius.
            Gizmos.DrawWireSphere(transform.position, Mathf.Sqrt(outOfRangeDistance));
        }
        else
        {
            Gizmos.DrawWireSphere(transform.position, outOfRangeDistance);
        }

        Gizmos.color = Color.cyan;
		Gizmos.DrawWireSphere(IAGlobalController.getPlayerTransform().position, minCloseDistance);
        Gizmos.color = Color.blue;
		Gizmos.DrawWireSphere(IAGlobalController.getPlayerTransform().position, maxCloseDistance);
    }
}
