using UnityEngine;
using System.Collections;

/// <summary>
/// Slides the menu camera along x between sections with eased velocity, stepped in FixedUpdate.
/// </summary>
public class CameraMenuController : MonoBehaviour {

	//Create a reference to the transform of this object
	private Transform cameraTransform;

	//Positions of each of the menu's categories
	public float mainMenuX, settingsMenuX, gearMenuX, achievementsMenuX;
    public GlitchEffect glitchCameraEffect;

    //ATRIBUTES
	CameraMenuLocation cameraLocation;
	float velocity;
    float acceleration = 0.1f;
	float maxVelocity = 0.8f;
	float minVelocity = 0.05f;
    /// <summary>
    /// Speed per physics step ramps up by 0.1 up to 0.8, then ramps down to 0.05 once within 3.5
    /// units of the target.
    /// </summary>
    float distanceToDecelerate = 3.5f;
	float destination;
	Vector3 auxVector;
	int direction;
	bool mooving = false;

    public CameraMenuLocation CameraLocation
    {
        get { return cameraLocation; }
        set { cameraLocation = value; }
    }

    private void Awake()
    {
        //Get a reference to the transform of the camera
        cameraTransform = gameObject.transform;
        auxVector = new Vector3();
    }

    private void FixedUpdate()
    {
        //If the camera is moving
        if (mooving)
        {
            moveTo(destination);
        }
    }

    //Perform an animation in wich the camera tilt and apply a glic effect for a while
    public void doStartAnimation(float waitTime, float time, float angle)
    {
        StartCoroutine(startAnimationCorutine(waitTime, time, angle));
        StartCoroutine(doGlitchAnimation(0.1f, 4));
    }

    //Run the glitch effect for a time
    public void glitchAnimation(float time, float intensity)
    {
        StartCoroutine(doGlitchAnimation(time, intensity));
    }

    //Move the camera to menu destination
	public void moveToMainMenu()
	{
		mooving = true;
		destination = mainMenuX;
		calculateDirection(destination);
		CameraLocation = CameraMenuLocation.MainMenu;
	}
	public void moveToSettingsMenu()
	{
		mooving = true;
		destination = settingsMenuX;
		calculateDirection(destination);
		CameraLocation = CameraMenuLocation.SettingsMenu;
	}
    public void moveToAchievementsMenu()
    {
        mooving = true;
        destination = achievementsMenuX;
        calculateDirection(destination);
        CameraLocation = CameraMenuLocation.AchievementsMenu;
    }
    public void moveToGearMenu()
	{
		mooving = true;
		destination = gearMenuX;
		calculateDirection(destination);
		CameraLocation = CameraMenuLocation.GearMenu;
	}

    //Move the camera to a position (use a velocity and a acceleration variables to move like in a inertia physic system)
	private void moveTo(float posX)
	{
		if (direction == 1)
		{
			if(cameraTransform.position.x < posX)
			{
                //If the camera is near to destination, slow down
                if ((posX - cameraTransform.position.x) > distanceToDecelerate)
                {
                    if (velocity < maxVelocity)
                    {
                        velocity += acceleration;
                        if (velocity > maxVelocity)
                        {
                            velocity = maxVelocity;
                        }
                    }
                }
                else
                {
                    if (velocity > minVelocity)
                    {
                        velocity -= acceleration;
                        if (velocity < minVelocity)
                        {
                            velocity = minVelocity;
                        }
                    }
                }

				auxVector.Set(cameraTransform.position.x + velocity, cameraTransform.position.y, cameraTransform.position.z);
               	cameraTransform.position = auxVector;
			} 
            else
			{
                //Put the camera position perfectly in the favorable position and stop mooving
                auxVector.Set(posX, cameraTransform.position.y, cameraTransform.position.z);
                cameraTransform.position = auxVector;
				mooving = false;
			}
		}
		else
		{
			if(cameraTransform.position.x > posX)
			{
                //If the camera is near to destination, slow down
                if ((cameraTransform.position.x - posX) > distanceToDecelerate)
                {
                    if (velocity < maxVelocity)
                    {
                        velocity += acceleration;
                        if (velocity > maxVelocity)
                        {
                            velocity = maxVelocity;
                        }
                    }
                }
                else
                {
                    if (velocity > minVelocity)
                    {
                        velocity -= acceleration;
                        if (velocity < minVelocity)
                        {
                            velocity = minVelocity;
                        }
                    }
                }

                auxVector.Set(cameraTransform.position.x - velocity, cameraTransform.position.y, cameraTransform.position.z);
                cameraTransform.position = auxVector;	
			}
            else
			{
                //Put the camera position perfectly in the favorable position and stop mooving
                auxVector.Set(posX, cameraTransform.position.y, cameraTransform.position.z);
                cameraTransform.position = auxVector;
                mooving = false;
			}
		}
	}

    //Calculate the direction of the move camera if the parameter
	private void calculateDirection(float destinarion)
	{
		// This compares against the field destination, not the parameter, so callers must set
		// destination first.
		if(transform.position.x < destination)
		{
			 direction = 1;
		}
		else
		{
			direction = -1;
		}	
	}

	//Animation for camera openning
	private IEnumerator startAnimationCorutine(float waitTime, float time, float angles)
	{
		yield return new WaitForSeconds(waitTime);

		float sourceAngles = transform.localEulerAngles.x;
		Vector3 aux = transform.localEulerAngles;
		float timer = 0.0f;
		
		while (timer < time) 
		{
			timer += Time.deltaTime;

      		// Each frame adds its deltaTime share of angles/time; the final assignment below
      		// corrects the total to source + angles.
      		aux.x = transform.localEulerAngles.x + angles / time * Time.deltaTime;
    		transform.localEulerAngles = aux;

            // Past 0.7 s the glitch is turned on and is not switched off by this coroutine.
            if (timer > 0.7f)
            {
                if ((glitchCameraEffect.enabled == false))
                {
                    glitchCameraEffect.enabled = true;
                    glitchCameraEffect.intensity = 2f;
                }
            }

            yield return null;
		}
    
        aux.x = sourceAngles + angles;
        transform.localEulerAngles = aux;
	}

    //Animation for glitch effect on camera
    private IEnumerator doGlitchAnimation(float time, float intensity)
    {
        glitchCameraEffect.enabled = true;
        glitchCameraEffect.intensity = intensity;

        yield return new WaitForSeconds(time);

        glitchCameraEffect.enabled = false;
    }

    //Enum to save the location of the camera in 4 states
    public enum CameraMenuLocation
    {
        MainMenu, SettingsMenu, GearMenu, AchievementsMenu
    }
}
