/*
 * Fades the title music in from silence at 0.05 volume per second, reaching full volume after 20
 * seconds.
 */
using UnityEngine;

public class TitleMusicFadeIn : MonoBehaviour
{
    private AudioSource TitleMusic;

    void Start()
    {
        TitleMusic = GetComponent<AudioSource>();
        TitleMusic.volume = 0;
    }

    void Update()
    {
        TitleMusic.volume = Mathf.MoveTowards(TitleMusic.volume, 1, Time.deltaTime * 0.05f);
    }
}
