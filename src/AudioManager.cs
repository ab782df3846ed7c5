/*
 * Creates one AudioSource per Sound at Awake, copying its clip, pitch and volume; Play then starts
 * a Sound's source by name.
 */
using UnityEngine;
using UnityEngine.UI;

public class AudioManager : MonoBehaviour
{
    public Sound[] sounds;
    void Awake()
    {
        foreach(Sound s in sounds)
        {
            s.source = gameObject.AddComponent<AudioSource>();
            s.source.clip = s.clip;
            s.source.pitch = s.pitch;
            s.source.volume = s.volume;
        }
    }

    public void Play(string name)
    {
        // Linear search; the first Sound with a matching name wins.
        Sound s = System.Array.Find(sounds, sound => sound.name == name);
        s.source.Play();
    }
}
