using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs a two-phase icon roulette and then shows the boost that was picked.
/// </summary>
public class BoostsPanelController : MonoBehaviour 
{
  	//ATRIBUTES
  	public UnityEngine.UI.Text title;
  	public UnityEngine.UI.Text description;
  	public UnityEngine.UI.Image boostIcon;
  	public UnityEngine.UI.Button backButton;
  	public UnityEngine.UI.Image blackBackground;
  	public UnityEngine.ParticleSystem[] particleSystems;
  	
    //ATRIBUTES
  	private Sprite[] boostIcons;
  	private Boost boost;
    private SoundFXController fxController;
    private int animationQuickIterations = 20;
    private int animationSlowIterations = 8;
    private float rouletteStartPitch = 0.5f;
    private float rouletteEndPitch = 2f;

    private void Awake()
    {
        fxController = GetComponent<SoundFXController>();
    }
    
    //Activate this panel
  	public void activateBoostPanelProcess()
  	{
        //First deactivate all particles
        for (int i = 0; i < particleSystems.Length; i++)
        {
            particleSystems[i].gameObject.SetActive(false);
        }

        //Then activate this panel and reset it to its original state.
        gameObject.SetActive(true);

    	title.gameObject.SetActive(true);
    	description.gameObject.SetActive(false);
    	backButton.gameObject.SetActive(false);
    	boostIcon.gameObject.SetActive(true);
    	blackBackground.gameObject.SetActive(true);
    	title.text = "????????";

        //Start the animation
        StartCoroutine(boostDisplayAnimation());
  	}

    //Animations to display the boost roulette and the boost obtained
  	private IEnumerator boostDisplayAnimation()
  	{   
        boostIcons = BoostCenterController.instance.getAllBoostIcons();
        // The boost is chosen and saved before any animation, so closing the panel early still
        // keeps the reward.
        boost = BoostCenterController.instance.getBoostByProb();
        SavedDataController.instance.gearSavedData.BoostID = boost.id;
        SavedDataController.instance.saveGearSavedData();

        int counter = 0;
        int lastRandom = -1;
        int nextRandom = 0;

        //Fast roulette loop
        while (counter < animationQuickIterations)
        {
            counter++;

            //Assign a random icon
            nextRandom = Random.Range(0, boostIcons.Length);
            // This retries until the icon differs from the last one; with a single icon it never
            // ends.
            while (nextRandom == lastRandom)
            {
                nextRandom = Random.Range(0, boostIcons.Length);
            }

            //Update icon and play a roulette sound (Changing its pitch levels)
            boostIcon.sprite = boostIcons[nextRandom];
            // Pitch rises across both phases out of 28 steps in total; e.g. quick step 10 gives
            // lerp(0.5, 2, 10/28) ≈ 1.04.
            fxController.playClip("boostRoulette", Mathf.Lerp(rouletteStartPitch, rouletteEndPitch, (float)counter / (animationQuickIterations + animationSlowIterations)));

            //Save the icon to not repeat it
            lastRandom = nextRandom;

            yield return new WaitForSeconds(0.08f);     
        }

        counter = 0;
        float speed = 0.08f;

        //Slow roulette loop
        while (counter < (animationSlowIterations - 1))
        {
            //Assign a random icon (this time the icon will be displayed longer and longer, simulating the slow down of a roulette)
            counter++;     

            //Assign a random icon
            nextRandom = Random.Range(0, boostIcons.Length);
            while (nextRandom == lastRandom)
            {
                nextRandom = Random.Range(0, boostIcons.Length);
            }

            //Update icon and play a roulette sound (Changing its pitch levels)
            boostIcon.sprite = boostIcons[nextRandom];
            fxController.playClip("boostRoulette", Mathf.Lerp(rouletteStartPitch, rouletteEndPitch, (float)(counter + animationQuickIterations) / (animationQuickIterations + animationSlowIterations)));

            //Save the icon to not repeat it
            lastRandom = nextRandom;

            yield return new WaitForSeconds(speed);  
		
            //The time the loop has to wait (to slow down the roulette) increases every loop
           	speed += 0.92f / animationSlowIterations; 
        }

        //Display the boost text and image
        boostIcon.sprite = boost.icon;
        fxController.playClip("boostGet");
        title.text = boost.nameBoost;
        description.text = boost.descriptionGet;
        title.gameObject.SetActive(true);
        description.gameObject.SetActive(true);
        backButton.gameObject.SetActive(true);
        for (int i = 0; i < particleSystems.Length; i++ )
        {
        	particleSystems[i].gameObject.SetActive(true);
        }
  	}

  	//this function is called from a button to close the panel
  	public void exitBoostPanel(GameObject button)
  	{   
        button.GetComponent<SoundFXController>().playClip("buttonClick");
  		gameObject.SetActive(false);
  	}
}
