/*
 * Menu miniature of the player character. On Awake it registers for weapon, shield and skin change
 * notifications under its handlers' names. Start builds the equipped weapon and shield from
 * Resources and applies the skin textures. While no idle animation is playing, FixedUpdate fires a
 * timer every randomAnimationRefreshTime seconds and, with probability randomAnimationProbability,
 * plays one of six idle triggers. The coroutine keeps isInRandomAnimation true for the length of
 * the clip named like the trigger.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VirusSADMiniatureController : MonoBehaviour
{
    Animator animator;

    public GameObject gearModel;
    public GameObject eyeModel;
    public GameObject weaponAnchor;

    public CameraMenuController cameraController;

    GameObject weapon;
    GameObject shield;

    private string[] randomAnimationTriggers = new string[] { "Look1", "Blink1", "Look2", "Blink2", "Focus", "Spin1" };

    public float randomAnimationRefreshTime;
    public float randomAnimationProbability;

    bool isInRandomAnimation;
    float timer;


    private void Awake()
    {
        animator = GetComponent<Animator>();
        NotificationCenter.DefaultCenter.AddObserver(this, "weaponChanged");
        NotificationCenter.DefaultCenter.AddObserver(this, "shieldChanged");
        NotificationCenter.DefaultCenter.AddObserver(this, "skinChanged");
    }

    // Use this for initialization
    void Start ()
    {
        initSkills();
	}
	
	void FixedUpdate () {
		if(!isInRandomAnimation)
        {
            timer += Time.fixedDeltaTime;
            // The timer resets whether or not a trigger was picked, so each period gets exactly
            // one roll. Example: a refresh time of 5 and a probability of 0.2 give roughly one
            // idle animation every 25 s.
            if(timer > randomAnimationRefreshTime)
            {

                if (UnityEngine.Random.value < randomAnimationProbability)
                {
                    StartCoroutine(setRandomAnimation(randomAnimationTriggers[UnityEngine.Random.Range(0, randomAnimationTriggers.Length)]));
                }
                
                timer = 0;
            }
        }
	
	}

    private void initSkills()
    {
        loadEquippedWeapon();
        loadEquippedShield();
        skinChanged();
    }

    public void playRandomAnimation()
    {
        if (!isInRandomAnimation)
        {
            // Setting the timer past the refresh time makes the next FixedUpdate roll for an idle
            // animation at once.
            timer = randomAnimationRefreshTime + 1;
            animator.SetTrigger("Touched");
            cameraController.glitchAnimation(0.1f, 4f);

            GetComponent<SoundFXController>().playClip("glitchFX", UnityEngine.Random.Range(0.5f, 1.5f));
        }
    }

    public void playStartAnimation()
    {
        animator.SetTrigger("StartAnimation");
        GetComponent<SoundFXController>().playClip("virus_takeOff");
    }

    private void loadEquippedWeapon()
    {
        if(weapon != null)
        {
            Destroy(weapon);
        }

        // Every weapon reload also puts the miniature back to its fixed pose of (0, 90, 335)
        // degrees.
        resetMiniatureRotation();

        GameObject aux = Resources.Load(SavedDataController.instance.GearSavedData.EquippedWeapon) as GameObject;
        if (aux != null)
        {
            // The copy is parented to the anchor and placed distanceFromPlayer along the anchor's
            // local z. Its x rotation is forced to 90 while its own y and z are kept. Its Weapon
            // component is turned off, because only distanceFromPlayer is read from it here.
            GameObject weaponObj = Instantiate(aux, this.transform.position, aux.transform.rotation) as GameObject;
            weaponObj.GetComponent<Weapon>().enabled = false;
            weaponObj.transform.parent = weaponAnchor.transform;
            weaponObj.transform.localPosition = new Vector3(0, 0, weaponObj.GetComponent<Weapon>().distanceFromPlayer);
            weaponObj.transform.localRotation = Quaternion.Euler(90, weaponObj.transform.localRotation.eulerAngles.y, weaponObj.transform.localRotation.eulerAngles.z);
            weapon = weaponObj;

            
        }

    }


    void resetMiniatureRotation()
    {
        transform.rotation = Quaternion.Euler(0, 90, 335);
    }

    private void loadEquippedShield()
    {
        if (shield != null)
        {
            Destroy(shield);
        }
        // With no saved shield ID, the old shield is removed and nothing replaces it.
        if (SavedDataController.instance.GearSavedData.EquippedShield != null && SavedDataController.instance.GearSavedData.EquippedShield != string.Empty)
        {
            GameObject aux = Resources.Load(SavedDataController.instance.GearSavedData.EquippedShield) as GameObject;
            GameObject shieldObj = Instantiate(aux, this.transform.position, Quaternion.identity) as GameObject;
            shieldObj.transform.parent = this.transform;
            Vector3 scaleTotal = new Vector3();
            scaleTotal = shieldObj.transform.localScale;
            // Assigning parent keeps the world scale, so for a uniform scale the local scale first
            // becomes prefab divided by parent. Multiplying by the parent scale restores the
            // prefab's local values. Example: a prefab of (1,1,1) under a miniature of 0.5 goes to
            // local 2, then back to 1, which is 0.5 in the world.
            scaleTotal.Scale(this.transform.localScale);

            shieldObj.transform.localScale = scaleTotal;

            shield = shieldObj;
            shield.GetComponent<Shield>().initComponents(null);
        }
    }

    void weaponChanged()
    {
        loadEquippedWeapon();
    }

    void shieldChanged()
    {
        loadEquippedShield();
    }

    void skinChanged()
    {
        // Both eye materials and the two lid renderers take the same eye texture. The lid path
        // PhysicalParts/Lids/Lid1 and Lid2 must exist under this object.
        gearModel.GetComponent<Renderer>().material.mainTexture = Resources.Load(SavedDataController.instance.GearSavedData.EquippedSkinGear) as Texture;
        eyeModel.GetComponent<Renderer>().materials[0].mainTexture = Resources.Load(SavedDataController.instance.GearSavedData.EquippedSkinEye) as Texture;
        eyeModel.GetComponent<Renderer>().materials[1].mainTexture = Resources.Load(SavedDataController.instance.GearSavedData.EquippedSkinEye) as Texture;

        transform.FindChild("PhysicalParts").transform.FindChild("Lids").transform.FindChild("Lid1").GetComponent<Renderer>().material.mainTexture = Resources.Load(SavedDataController.instance.GearSavedData.EquippedSkinEye) as Texture;
        transform.FindChild("PhysicalParts").transform.FindChild("Lids").transform.FindChild("Lid2").GetComponent<Renderer>().material.mainTexture = Resources.Load(SavedDataController.instance.GearSavedData.EquippedSkinEye) as Texture;
    }

    IEnumerator setRandomAnimation(string triggerName)
    {
        isInRandomAnimation = true;
        animator.SetTrigger(triggerName);
        float time = 0;

        RuntimeAnimatorController ac = animator.runtimeAnimatorController;
        // The wait is the length of the clip whose name equals the trigger name; if several match,
        // the last one wins. If none matches, the time stays 0 and the flag clears almost at once.
        for (int i = 0; i < ac.animationClips.Length; i++)
        {
            if(ac.animationClips[i].name == triggerName)
            {
                time = ac.animationClips[i].length;
            }
        }

        yield return new WaitForSeconds(time);

        isInRandomAnimation = false;
    }

}
