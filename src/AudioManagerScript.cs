/*
 * Plays one of three assigned audio sources on request, as cues for death, boost and boss music.
 */
using UnityEngine;

public class AudioManagerScript : MonoBehaviour
{
    public AudioSource AudioSource;
    public AudioSource Boost;
    public AudioSource BossMusic;

    public void DeathSFX()
    {
        AudioSource.Play();
    }
    
    public void BoostSFX()
    {
        Boost.Play();
    }
    public void PlayBossMusic()
    {
        BossMusic.Play();
    }
}
