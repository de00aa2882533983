/*
 * Each StageChanged call shows a stage banner, numbered by how many times it has been called, and
 * plays its animation. A five-second coroutine then fires random camera glitches with random sound
 * clips. Afterwards it stops the sound and the animator and hides the banner's parent again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/**
* controlls the text for when the player completes a little stage.
* it also do a little animation with the text when is showed.
*/
public class ChangeStageTextController : MonoBehaviour 
{
	private Text changeStageText;
	private int stage;

	private FXClipController fxClipController;

	void Awake()
	{
		changeStageText = GetComponent<Text>();
		fxClipController = GetComponent<FXClipController>();
	}

	public void StageChanged()
	{
		transform.parent.gameObject.SetActive(true);
		gameObject.SetActive(true);
		stage ++;
		// stage starts at 0, so the first call shows "Security Protocol 1". The fifth and every
		// later call show the final text.
		if (stage < 5) {
			changeStageText.text = "Security Protocol " + stage;		
		}
		else 
		{
			changeStageText.text = "Final Security Protocol" ;
		}
		GetComponentInParent<Animator> ().enabled = true;
		GetComponentInParent<Animator> ().Play ("changeStageTextAnim", 0, 0);
		fxClipController = GetComponent<FXClipController>();
		StartCoroutine (stageChangedTextAnimCoroutine ());
	}

	private IEnumerator stageChangedTextAnimCoroutine()
	{
		float timer = 0f;

		float nextGlitchAnimTimer = Random.Range(0.5f, 1f);
		float glitchRemainDuration = 0f;
		bool playingSound = false;
		
		while (timer < 5f)
		{
			glitchRemainDuration -= Time.deltaTime;
			if (playingSound && glitchRemainDuration <= 0f)
			{
				fxClipController.stopClip(0.1f);
				playingSound = false;
			}
			if (timer >= nextGlitchAnimTimer)
			{
				glitchRemainDuration = Random.Range(0.2f, 0.6f);
				// Clamps a glitch so it ends by the five-second mark. For example, at timer 4.8 a
				// roll of 0.5 becomes 0.2.
				if (glitchRemainDuration > 5f - timer)
				{
					glitchRemainDuration = 5f - timer;
				}
				CameraController.Instance.doRandomGlitchAnimation(glitchRemainDuration);
				fxClipController.playClip(Random.Range(0, 3));
				playingSound = true;
				nextGlitchAnimTimer = timer + Random.Range(0.7f, 2f);
			}
			
			timer += Time.deltaTime;
			yield return null;
		}
		
		// Lets a glitch that is still running finish before the clip is stopped and the banner is
		// hidden.
		while (playingSound && glitchRemainDuration > 0f)
		{
			glitchRemainDuration -= Time.deltaTime;
			yield return null;
		}
		
		fxClipController.stopClip(0.1f);
		GetComponentInParent<Animator> ().enabled = false;
		playingSound = false;
		transform.parent.gameObject.SetActive(false);
	}
}
