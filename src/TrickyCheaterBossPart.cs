/*
 * Sits on one boss part and passes player-ammo, player and explosion contacts to the
 * TrickyCheaterBoss that set it up; the boss decides what they do. setUpPart must run before any
 * contact, because it stores the boss and the visual part object. The part's outer and centre
 * renderers each get their own material copy with its own cutoff. Being real is marked by the
 * EnemyAlwaysCollision tag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TrickyCheaterBossPart : MonoBehaviour
{

    private GameObject part;
    private TrickyCheaterBoss boss;
    private bool isReal;

    private Material matOut, matCenter;
    private SkinnedMeshRenderer skinnedMeshRendererOut, skinnedMeshRendererCenter;
    private SphereCollider sphereCollider;

    public GameObject Part
    {
        get { return this.part; }
        set { part = value; }
    }

    public bool IsReal
    {
        get { return this.isReal; }
        set
        {
            // Setting IsReal also retags the object, so real parts and decoys can be told apart by
            // tag. False sets the tag to Untagged.
            isReal = value;
            if (isReal)
            {
                gameObject.tag = "EnemyAlwaysCollision";
            }
            else
            {
                gameObject.tag = "Untagged";
            }
        }
    }


    public Material MatOut
    {
        get { return this.matOut; }
        set { matOut = value; }
    }

    public Material MatCenter
    {
        get { return this.matCenter; }
        set { matCenter = value; }
    }

    public SkinnedMeshRenderer SkinnedMeshRendererOut
    {
        get { return this.skinnedMeshRendererOut; }
        set { skinnedMeshRendererOut = value; }
    }

    public SkinnedMeshRenderer SkinnedMeshRendererCenter
    {
        get { return this.skinnedMeshRendererCenter; }
        set { skinnedMeshRendererCenter = value; }
    }

    public SphereCollider SphereCollider
    {
        get { return this.sphereCollider; }
        set { sphereCollider = value; }
    }

    public void setUpPart(GameObject part, bool isReal, TrickyCheaterBoss boss)
    {
        this.part = part;
        // Writes the field, not the property, so false leaves whatever tag the object already had;
        // only true retags here.
        this.isReal = isReal;
        this.boss = boss;

        if (isReal)
        {
            gameObject.tag = "EnemyAlwaysCollision";
        }

        // The outer renderer is the part's first grandchild, and the centre renderer is that
        // grandchild's first child. Both get new materials copied from the outer one, with cutoff
        // 0.4 outside and 0.35 in the centre.
        matOut = new Material(part.transform.GetChild(0).GetChild(0).GetComponent<Renderer>().material);
        matCenter = new Material(matOut);

        MatOut.SetFloat("_Cutoff", 0.4f);
        MatCenter.SetFloat("_Cutoff", 0.35f);

        part.transform.GetChild(0).GetChild(0).GetComponent<Renderer>().material = matOut;
        part.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Renderer>().material = matCenter;

        skinnedMeshRendererOut = part.transform.GetChild(0).GetChild(0).GetComponent<SkinnedMeshRenderer>();
        skinnedMeshRendererCenter = part.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<SkinnedMeshRenderer>();
        SphereCollider = GetComponent<SphereCollider>();

    }

    private void OnTriggerEnter(Collider other)
    {
        switch (other.gameObject.tag)
        {
            case "PlayerAmmo":
                boss.partCollisionWithAmmo(this, other.gameObject.GetComponent<AmmoController>());
                break;
            case "Player":
                boss.partCollisionWithPlayer(this);
                // After touching the player, the sphere collider is off for one second, so the
                // same touch is not reported again during that second.
                StartCoroutine(disableCollider());
                break;
        }
    }

    private void OnTriggerStay(Collider other)
    {
        switch (other.gameObject.tag)
        {
            case "Explosion":
                if (other.GetComponentInParent<ExplosionController>().explosionDamageType == ExplosionController.ExplosionDamageType.All
                    || other.GetComponentInParent<ExplosionController>().explosionDamageType == ExplosionController.ExplosionDamageType.Enemies)
                {
                    boss.partCollisionWithExplosion(this, other.GetComponentInParent<ExplosionController>());
                }
                break;
            case "PlayerAmmo":
                // Only ammo that is both persistent and damage-over-time is passed on while it
                // overlaps, and it is reported on every physics step it stays. Ammo that enters is
                // passed on each time, whatever its kind.
                if (other.gameObject.GetComponent<AmmoController>().isPersistent && other.gameObject.GetComponent<AmmoController>().doDamageOverTime)
                {
                    boss.partCollisionWithAmmo(this, other.GetComponent<AmmoController>());
                }
                break;
        }
    }

    private IEnumerator disableCollider()
    {
        SphereCollider.enabled = false;
        yield return new WaitForSeconds(1f);
        SphereCollider.enabled = true;
    }
}
