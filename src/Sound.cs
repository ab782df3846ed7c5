/*
 * Serializable settings for one sound: its clip, name, volume, pitch and an audio source hidden
 * from the inspector.
 */
using UnityEngine;
using UnityEngine.Audio;

[System.Serializable]
public class Sound
{
    public AudioClip clip;
    public string name;

    public float volume;

    public float pitch;

    [HideInInspector]
    public AudioSource source;
}
