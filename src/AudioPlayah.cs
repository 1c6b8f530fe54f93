/*
 * Holds the game's sound clips and exposes the most recently awakened instance through a static
 * field, so any script can play a clip as a one-shot.
 */
using UnityEngine;

public class AudioPlayah : MonoBehaviour {

    public AudioClip JumpSound;
    public AudioClip LandSound;
    public AudioClip FlameSound;
    public AudioClip DeathSound;
    public AudioClip TransformSound;
    public AudioClip HintSound;
    public AudioClip ExitSound;
    public AudioClip SelectSound;

    public static AudioPlayah Instance;

    private AudioSource m_audioSource;

	private void Awake () {
        m_audioSource = GetComponent<AudioSource>();
        Instance = this;
	}

    private void OnDestroy()
    {
        // Cleared here, so Instance reads null once this object is gone.
        Instance = null;
    }

    public void PlayClip(AudioClip _clip)
    {
        m_audioSource.PlayOneShot(_clip);
    }
}
