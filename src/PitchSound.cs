/*
 * Gives this object's AudioSource a random pitch between pitchMin and pitchMax once, when it
 * starts.
 */
using UnityEngine;

public class PitchSound : MonoBehaviour
{
    AudioSource audioSource;

    public float pitchMin = 0.85f;
    public float pitchMax = 1.15f;

    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        audioSource.pitch = Utils.RandomRange(pitchMin, pitchMax);
    }
}
