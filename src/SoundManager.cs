/*
 * Plays clips[id] once through the AudioSource on the same object.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour {

    public AudioClip[] clips;   // by SoundIds

    public void PlaySound(int id)
    {
        GetComponent<AudioSource>().PlayOneShot(clips[id]);
    }
}
