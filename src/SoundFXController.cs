/*
 * Finds a sound effect entry by id in the inspector-assigned array and passes its clip and volume,
 * with an optional pitch, to the shared SoundFXCenter instance to play; ids with no match do
 * nothing.
 */
using UnityEngine;
[System.Serializable]
public class SoundFXController : MonoBehaviour 
{
    [SerializeField] public SoundFXItem[] soundFXItems;

    /// <summary>
    /// Shared scratch field that both playClip overloads overwrite on every call.
    /// </summary>
    SoundFXItem auxSoundFXItem;
	
    /// <summary>
    /// Plays sound fx 
    /// </summary>
    /// <param name="clipID">Clip I.</param>
	public void playClip(string clipID)
    {
        auxSoundFXItem = getFXItem(clipID);
        if (auxSoundFXItem == null)
        {
            return;
        }



        SoundFXCenter.instance.playClip(auxSoundFXItem.clip, auxSoundFXItem.volume);
    }

    /// <summary>
    /// Plays sound fx with especific pitc
    /// </summary>
    /// <param name="clipID">Clip I.</param>
    /// <param name="pitch">Pitch</param>
    public void playClip(string clipID, float pitch)
    {
        auxSoundFXItem = getFXItem(clipID);
        if (auxSoundFXItem == null)
        {
            return;
        }
        SoundFXCenter.instance.playClip(auxSoundFXItem.clip, auxSoundFXItem.volume, pitch);
    }


    SoundFXItem getFXItem(string id)
    {
        // Linear scan that returns the first match, so with duplicate ids only the earliest entry
        // plays; soundFXItems must be assigned.
        for (int c = 0; c < soundFXItems.Length; c++)
        {
            if (soundFXItems[c].id == id)
            {
                return soundFXItems[c];
            }
        }
        // Callers treat null as "no sound" and return early.
        return null;
    }

}
