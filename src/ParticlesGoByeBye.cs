using UnityEngine;

public class ParticlesGoByeBye : MonoBehaviour {

    private ParticleSystem m_particleSystem;

	// Use this for initialization
	private void Start () {
        m_particleSystem = GetComponent<ParticleSystem>();
	}
	
	// Update is called once per frame
	private void Update () {
        // Removes one-shot effects once their particles finish.
        if (!m_particleSystem.isPlaying)
        {
            Destroy(gameObject);
        }
	}
}
