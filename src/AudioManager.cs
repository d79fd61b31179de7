using UnityEngine;

public class AudioManager : MonoBehaviour
{
    [Header("UI")]
    public AudioClip click;
    public AudioClip showReward;
    public AudioClip purchase;
    public AudioClip wheelSpin;

    [Header("Gameplay")]
    public AudioClip eggCollected;
    public AudioClip goldenEggCollected;
    public AudioClip babyCollected;
    public AudioClip babyLost;
    public AudioClip turboCollected;
    public AudioClip shieldCollected;
    public AudioClip killEnenmy;
    public AudioClip youDied;
    public AudioClip levelFinished;

    [Header("Gift Box")]
    public AudioClip chestFalling;
    public AudioClip chestLanding;
    public AudioClip chestOpening;

    private AudioSource audioSource;

    internal static AudioManager Instance { get; set; }

    private void Awake()
    {
        Instance = this;
        audioSource = GetComponent<AudioSource>();
    }

    /// <summary>
    /// With select the clip is layered over whatever is playing; without it the clip becomes the
    /// source's own and cuts the one before, so rapid pickups do not pile up.
    /// </summary>
    internal void PlaySound(AudioClip clip, float volume = 1, bool select = true)
    {
        if (select)
        {
            audioSource.PlayOneShot(clip, volume);
            return;
        }
        audioSource.clip = clip;
        audioSource.volume = volume;
        audioSource.Play();
    }

    internal void PlayClickSound()
    {
        PlaySound(click);
    }
}
