using UnityEngine;

/**
* controlls the background color animation of the stages
*/
public class BackgroundController : MonoBehaviour 
{
	public static BackgroundController instance;

	//state for the background animation
	private State currentState;
	/// <summary>
	/// Static holds a colour for stayDuration. Forward blends to the next colour and advances the
	/// position. Transition blends from what is on screen to a new asset's first colour.
	/// </summary>
	private enum State
	{
		Stop,Static,Forward,Transition
	}

	private Level.ColorPulse[] colorAsset;

	private Level.ColorPulse currentColor;
	private Level.ColorPulse nextColor;

	private int currentPosition;
	private float auxTime;

	public MeshRenderer meshRenderer;
	private Material material;



	// Use this for initialization
	void Awake() 
	{
		currentState = State.Stop;
		// Works on its own material copy, so SetColor affects only this renderer.
		material = new Material(meshRenderer.material);
		meshRenderer.material = material;
		NotificationCenter.DefaultCenter.AddObserver (this, "NewLevelLoaded");

		// Unlike GameCanvasController, the last Awake wins.
		instance = this;
	}

	void FixedUpdate()
	{
		doAnimation();
	}





	//blend the material colours from the current colour to the next one
	private void blendColors()
	{
		// A zero transitionDuration snaps to the next colour instead of dividing by zero.
		if(currentColor.transitionDuration > 0)
		{
			material.SetColor("_ColorA", Color.Lerp(currentColor.colorBase, nextColor.colorBase, auxTime/currentColor.transitionDuration));
			material.SetColor("_ColorB", Color.Lerp(currentColor.colorChips, nextColor.colorChips, auxTime/currentColor.transitionDuration));
		}
		else
		{
			material.SetColor("_ColorA", nextColor.colorBase);
			material.SetColor("_ColorB", nextColor.colorChips);
		}
	}

	//perform the animation of the background
	private void doAnimation()
	{
		switch (currentState) 
		{
		case State.Forward:
			blendColors();
			if(auxTime < currentColor.transitionDuration)
			{
				auxTime += Time.fixedDeltaTime;
			}
			else
			{
				auxTime = 0;
				currentPosition ++;
				currentColor = nextColor;
				// Wraps around, e.g. with 3 colours, position 2 goes to colorAsset[0] next.
				nextColor = colorAsset[(currentPosition+1)%colorAsset.Length];
				currentState = State.Static;
			}
			break;
		case State.Static:
			if(auxTime < currentColor.stayDuration)
			{
				auxTime += Time.fixedDeltaTime;
			}
			else
			{
				auxTime = 0;
				currentState = State.Forward;
			}
			break;
		case State.Transition:
			blendColors();
			if(auxTime < currentColor.transitionDuration)
			{
				auxTime += Time.fixedDeltaTime;
			}
			else
			{
				auxTime = 0;
				currentColor = nextColor;
				nextColor = colorAsset[(currentPosition+1)%colorAsset.Length];
				currentState = State.Static;
			}
			break;
		}
	}





	//------------------------------------------------------------ PUBLIC METHODS

	//set a new color asset (array of colors with info of transition) to use in the animation of the background
	public void setColorAsset(Level.ColorPulse[] newAsset)
	{
		// Reuses the current colour's transition time to blend into the new asset; the very first
		// call snaps.
		if (currentColor != null) {
			setColorAsset (newAsset, currentColor.transitionDuration);		
		} else {
			setColorAsset(newAsset, 0);
		}
	}

	//set a new color asset (array of colors with info of transition) adding a transition time
	//of the current color of the current material to the first color of the new asset
	public void setColorAsset(Level.ColorPulse[] newAsset, float transitionTime)
	{
		colorAsset = newAsset;
		auxTime = 0;
		// newAsset needs at least one element; a null first entry stops the animation and sets
		// position to -1.
		if(colorAsset[0] != null)
		{
			if(currentColor == null)
			{
				currentColor = colorAsset[0];
				material.SetColor("_ColorA", currentColor.colorBase);
				material.SetColor("_ColorB", currentColor.colorChips);
				if(colorAsset.Length > 1)
				{
					nextColor = colorAsset[1];
					currentState = State.Static;					
				}
				else 
				{
					currentState = State.Stop;			
				}
			}
			else
			{
				
				nextColor = colorAsset[0];
				// Starts the blend from the live material colours, in a new entry so that the
				// previous asset keeps its own.
				currentColor = new Level.ColorPulse();
				currentColor.colorBase = material.GetColor("_ColorA");
				currentColor.colorChips = material.GetColor("_ColorB");
				auxTime = 0;
				currentColor.transitionDuration = transitionTime;
				currentState = State.Transition;
			}
			currentPosition = 0;
		}
		else
		{
			currentState = State.Stop;
			currentPosition = -1;
		}
	}

	//stop the animation of the background
	public void stopAnimation()
	{
		currentState = State.Stop;
	}


	//when a new level is loaded we get the new color asset ti use
	private void NewLevelLoaded(NotificationCenter.Notification note)
	{
		// New levels blend over 1 s from the current colours.
		setColorAsset (((Level)note.sender).backgroundColors, 1f);
	}
}
