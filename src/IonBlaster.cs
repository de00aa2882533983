/*
 * Charges an ion ball while the shoot input is held and launches it on release. shoot starts the
 * chargeBullet coroutine, which takes a ball from the pool and holds it frozen under the anchor in
 * front of the cannon. The coroutine kills the ball if the input is released early, or marks it
 * ready after chargeTime. updateWeapon then sees the release and calls launchBullet, which frees
 * the ball and sends it along the anchor's yaw. deleteAmmo resets the whole cycle when the weapon
 * is enabled or disabled.
 */
using UnityEngine;
using System.Collections;

public class IonBlaster : BasicShootWeapon
{
	public float chargeTime;
	public float bulletLifeWhileCharging;

	int[] damagePerLevel;

	float[] bulletLifePerLevel;
	float[] bulletSizePerLevel;
	float[] bulletSpeedPerLevel;
	float[] cannonOpenningPerLevel;

	float bulletSize;
	float bulletLife;

	/// <summary>
	/// Charging is true while the coroutine runs, ready is true once it finished with the input
	/// still held, and both are false otherwise.
	/// </summary>
	bool isBulletReady;
	bool isChargingBullet;
	SkinnedMeshRenderer meshRenderer;
	IonBlasterAmmo auxAmmoInfo;
	ParticleSystem chargingParticles;
	FXClipController fxClipController;
	Coroutine chargeCoroutine;

	#region functions
	protected override void initComponentsAwake()
	{
		base.initComponentsAwake ();

		damagePerLevel = new int[] { 4, 6, 8, 10, 12 };
		bulletLifePerLevel = new float[]{ 4, 4.8f, 5.6f, 6.4f, 7.2f };
		bulletSizePerLevel = new float[]{ 3, 4.5f, 4.5f, 6, 6 };
		bulletSpeedPerLevel = new float[]{ 7, 7, 6.2f, 6.2f, 5.4f };
		cannonOpenningPerLevel = new float[]{ 0, 25, 50, 75, 100 };

		meshRenderer = GetComponentInChildren <SkinnedMeshRenderer>();
		isBulletReady = false;
		isChargingBullet = false;

		chargingParticles = this.transform.FindChild("PS_charging").gameObject.GetComponent <ParticleSystem>();

		fxClipController = GetComponent <FXClipController>();
		fxController = GetComponent <SoundFXController>();
	}

	protected override void setLevelParameters(int level)
	{
		if (level > 0 && level <= levelMax)
		{
			weaponDamage = damagePerLevel[level-1];
			bulletLife = bulletLifePerLevel[level-1];
			// Size and speed start from the first entry; configureUpgrade sets the level's own
			// values.
			bulletSize = bulletSizePerLevel[0];
			projectileSpeed = bulletSpeedPerLevel[0];
		}
	}
	
	protected override void configureUpgrade(int level)
	{
		bulletSize = bulletSizePerLevel[level-1];
		projectileSpeed = bulletSpeedPerLevel[level-1];
		// Blend shape 0 opens the cannon from 0 at level 1 to 100 at level 5.
		meshRenderer.SetBlendShapeWeight(0, cannonOpenningPerLevel[level-1]);
	}

	public override void shoot()
	{
		if (!isBulletReady && !isChargingBullet) 
		{
			chargeCoroutine = StartCoroutine(chargeBullet());
		}
	}

	protected override AmmoController modifyAmmo(AmmoController ammoInfo)
	{
		// The held ball is kinematic, has no active collider and is parented to anchorPoint, so it
		// follows the aim without hitting anything until launchBullet restores its physics.
		ammoInfo.maxTimeAlive = bulletLifeWhileCharging;
		ammoInfo.setSpeed(Vector3.zero);
		ammoInfo.WeaponDamage = weaponDamage;
		ammoInfo.transform.rotation = this.transform.rotation;
		ammoInfo.transform.SetParent (anchorPoint);
		ammoInfo.GetComponent<Rigidbody> ().isKinematic = true;
		ammoInfo.GetComponent<Collider> ().enabled = false;
		auxAmmoInfo = (IonBlasterAmmo)ammoInfo;

		auxAmmoInfo.size = bulletSize;
		auxAmmoInfo.expansionTime = chargeTime;

		return ammoInfo;
	}

	protected override void updateWeapon()
	{
		base.updateWeapon ();

		if (isBulletReady && !InputController.getInstance().Shooting)
		{
			// launchBullet runs while isBulletReady is still true, so playShootSound picks the
			// launch clip rather than the charge clip.
			launchBullet();
			isBulletReady = false;
		}
	}

	protected override void playShootSound ()
	{
		if (IsMainWeapon)
		{
			if (!isBulletReady)
			{
				fxClipController.playClip(0);
			}
			else
			{
				fxController.playClip("ionBlaster_shoot");
			}
		}
	}

	void launchBullet()
	{
		playShootSound ();

		fireDirectionAux.y = 0;
		fireDirectionAux.x = projectileSpeed * Mathf.Sin(((anchorPoint.transform.rotation.eulerAngles.y + angleDesviationFromOrigin) * Mathf.Deg2Rad));
		fireDirectionAux.z = projectileSpeed * Mathf.Cos(((anchorPoint.transform.rotation.eulerAngles.y + angleDesviationFromOrigin) * Mathf.Deg2Rad));

		auxAmmoInfo.setSpeed(fireDirectionAux);
		auxAmmoInfo.maxTimeAlive = bulletLife;
		// TimeAlive starts at chargeTime rather than zero, against a bulletLife that grows from 4
		// at level 1 to 7.2 at level 5.
		auxAmmoInfo.TimeAlive = chargeTime;

		// ammoAux is the same ball auxAmmoInfo points to; moving it under aliveAmmoContainer
		// detaches it from the anchor so it no longer turns with the cannon.
		ammoAux.transform.parent = aliveAmmoContainer.transform;
		auxAmmoInfo.GetComponent<Rigidbody> ().isKinematic = false;
		auxAmmoInfo.GetComponent<Collider> ().enabled = true;
		auxAmmoInfo = null;
	}

	IEnumerator chargeBullet()
	{
		isChargingBullet = true;
		chargingParticles.Play();

		playShootSound ();

		ammoAux = ammoPool.getObjectFromPool(weaponAmmo);
		ammoAux.GetComponent<AmmoController>().ammoPool = ammoPool;
		ammoAux.transform.position = this.transform.position;

		modifyAmmo(ammoAux.GetComponent <AmmoController>());
		ammoAux.transform.localPosition += Vector3.forward;

		float auxTimer = 0;
		while(auxTimer < chargeTime)
		{
			auxTimer += Time.deltaTime;
			// The offset is reset every frame from the ball's current Radius plus 2, so it follows
			// any change in Radius during the charge.
			ammoAux.transform.localPosition = Vector3.forward * (auxAmmoInfo.Radius + 2);

			if (!InputController.getInstance().Shooting) // cancel charge
			{
				auxAmmoInfo.kill();
				isChargingBullet = false;
				fxClipController.stopClip(0.0f);
				break;
			}
			yield return null;
		}

		// Still true only when the loop reached chargeTime without a cancel.
		if (isChargingBullet)
		{
			isBulletReady = true;
			isChargingBullet = false;
		}

		chargingParticles.Stop();
	}
	#endregion

    protected override void weaponEnabledChanged(bool enabled)
    {
        base.weaponEnabledChanged(enabled);
        deleteAmmo();
    }

    void deleteAmmo()
    {
        if (chargeCoroutine != null)
        {
            StopCoroutine(chargeCoroutine);
            chargeCoroutine = null;
        }
        // auxAmmoInfo is null until a charge takes a ball from the pool, and again once it is launched.
        if (auxAmmoInfo != null) auxAmmoInfo.kill();
        isChargingBullet = false;
        isBulletReady = false;
        fxClipController.stopClip(0.0f);
        chargingParticles.Stop();
    }
}
