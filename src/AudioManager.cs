/*
 * Plays the menu click or sonar clip through one shared AudioSource, swapping its clip each time.
 * Other code reaches it through Instance, which each Awake overwrites.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance;

    public AudioSource source;
    public AudioClip menuClick;
    public AudioClip sonar;

    void Awake()
    {
        Instance = this;
    }

    public void PlayMenuClick()
    {
        Play(menuClick);
    }

    public void PlaySonar()
    {
        Play(sonar);
    }

    private void Play(AudioClip clip)
    {
        source.clip = clip;
        source.Play();
    }
}
