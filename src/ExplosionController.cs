/*
 * Pooled explosion that grows and fades after createExplosion resets and places it. Each physics
 * step it grows the sphere collider's radius linearly toward range over duration, scales the ring
 * sprite to 0.72 times that radius and fades the ring's alpha from 1 to 0. Once duration has
 * passed, the object hands itself back to the pool through PoolsController.
 */
using UnityEngine;

public class ExplosionController : MonoBehaviour {

    public SphereCollider explosionCollider; 
    public SpriteRenderer explosionRing;
	public ExplosionDamageType explosionDamageType;

    public int damage;
    public float range;
    public float duration;
    protected float timeAlive;
    private Color ringColor;
    private Vector3 auxVector;

	private void Awake()
	{
		ringColor = new Color();
		auxVector = new Vector3();			
	}

    void FixedUpdate()
    {
        timeAlive += Time.deltaTime;
        if (timeAlive < duration)
        {
            // The radius grows at range/duration per second: with range 3 and duration 0.2 it
            // rises 15 per second, ending near 3 with a ring scale near 2.16.
            explosionCollider.radius += Time.deltaTime*(range / duration);

            auxVector.Set(explosionCollider.radius*0.72f, explosionCollider.radius * 0.72f, explosionCollider.radius * 0.72f);
            explosionRing.transform.localScale = auxVector; 

            ringColor.a = 1.0f-timeAlive/duration;
            explosionRing.color = ringColor;
        }else
        {
            destroyExplosion();
        }
    }

	private void setProperties(int damage, float range, float duration, Color explosionColor, ExplosionDamageType type)
	{
		ringColor.a = 1.0f;
		ringColor = explosionColor;
		explosionRing.color = ringColor;

		auxVector.Set(this.range / this.duration, this.range / this.duration, this.range / this.duration);
		explosionRing.transform.localScale = Vector3.zero;   
		explosionCollider.radius = 0.0f;

		timeAlive = 0.0f;

		this.damage = damage;
		this.range = range;
		this.duration = duration;
		explosionDamageType = type;
	}

	public void createExplosion(Vector3 position, int damage, float range, float duration, Color explosionColor, ExplosionDamageType type)
	{
		setProperties(damage, range, duration, explosionColor, type);
		transform.position = position;
	}

    private void destroyExplosion()
    {
        PoolsController.instance.putIntoPool(GetComponent<Poolable>());
    }

	public enum ExplosionDamageType
	{
		All,
		Player,
		Enemies,
	}

}
