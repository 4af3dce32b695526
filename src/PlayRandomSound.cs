/*
 * Plays one clip from sounds, chosen uniformly at random, on this object's AudioSource, stopping
 * whatever it was playing; calls before Start do nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayRandomSound : MonoBehaviour
{
    private AudioSource source;

    public List<AudioClip> sounds = new List<AudioClip>();

	// Use this for initialization
	void Start () {
        source = GetComponent<AudioSource>();
	}

    public void Play() {
        if (source == null) {
            return;
        }
        source.Stop();
        source.clip = sounds[Random.Range(0, sounds.Count)];
        source.Play();
    }
}
