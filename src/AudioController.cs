/*
 * Holds one scene-wide audio controller: it plays a randomly picked click clip on the UI source,
 * starts the ambient music source, and steps a volume level that sets both an icon sprite and the
 * global listener volume. Awake keeps the first instance in the static property and destroys the
 * GameObject of any later one.
 */
using UnityEngine;
using UnityEngine.UI;

public class AudioController : MonoBehaviour
{
    private static AudioController instance;
    public static AudioController Instance
    {
        get
        {
            return instance;
        }
    }

    public int volumeIndex = 3;
    public Sprite[] volumeSprites = new Sprite[4];

    [SerializeField]
    private AudioSource uiAudioSource;
    [SerializeField]
    private AudioSource ambientMusicAudioSource;
    [SerializeField]
    private AudioClip[] buttonClickAudioClip;
    [SerializeField]
    private Image volumeImage;

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
    }

    public void VolumeButton()
    {
        volumeIndex++;

        if (volumeIndex == volumeSprites.Length)
        {
            volumeIndex = 0;
        }

        volumeImage.sprite = volumeSprites[volumeIndex];
        // Index maps linearly to volume: with four sprites, indices 0 to 3 give 0, 1/3, 2/3 and 1,
        // so index 0 is silence.
        AudioListener.volume = volumeIndex / (float)(volumeSprites.Length - 1);
    }

    public void Play_ButtonClick()
    {
        int randomIndex = Random.Range(0, buttonClickAudioClip.Length);
        uiAudioSource.clip = buttonClickAudioClip[randomIndex];

        uiAudioSource.Play();
    }

    public void Play_AmbientMusic()
    {
        ambientMusicAudioSource.Play();
    }
}
