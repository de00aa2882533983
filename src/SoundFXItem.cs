/*
 * Serializable component pairing an audio clip with a string id and a volume.
 */
using UnityEngine;

[System.Serializable]
public class SoundFXItem : MonoBehaviour{
    [SerializeField]
    public AudioClip clip;
    [SerializeField]
    public string id;
    [SerializeField]
    public float volume;
}
