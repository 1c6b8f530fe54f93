/*
 * Ends a level by spawning a burst at the player, letting its trail fade out, destroying the
 * player and playing this object's animation. FinalEnd then starts the level-transition animation.
 */
using UnityEngine;

public class Exit : MonoBehaviour {

    private Animation m_animation;
    public GameObject ExitSplosion;

	// Use this for initialization
	private void Start () {
        m_animation = GetComponent<Animation>();
	}

    public void EndLevel()
    {
        PaperguyLogic paperguy = FindObjectOfType<PaperguyLogic>();
        Instantiate(ExitSplosion, paperguy.transform.position + Vector3.up * 0.5f, Quaternion.identity);
        var trail = paperguy.transform.FindChild("Trail");
        var particles = trail.GetComponent<ParticleSystem>().emission;
        particles.enabled = false;
        // Unparented, so the trail survives the player's destruction while its emission is off.
        trail.SetParent(null);
        Destroy(paperguy.gameObject);
        m_animation.Play();
    }

    public void FinalEnd()
    {
        FindObjectOfType<LoadNextLevel>().PlayIt();
    }
}
