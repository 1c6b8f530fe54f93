/*
 * Replays this object's animation from its start, and advances the level manager to the next level
 * when LoadNext is called.
 */
using UnityEngine;

public class LoadNextLevel : MonoBehaviour {

    public LevelManager Levelsy;

    private Animation m_animation;

	// Use this for initialization
	private void Start () {
        m_animation = GetComponent<Animation>();
	}

    public void PlayIt()
    {
        m_animation.Rewind();
        m_animation.Play();
    }

    public void LoadNext()
    {
        Levelsy.LoadNextLevel();
    }
}
