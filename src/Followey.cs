/*
 * Follows the player with the camera. Until a player exists it tracks the entrance, then locks
 * onto the player and trails it smoothly.
 */
using UnityEngine;

public class Followey : MonoBehaviour {

    private Transform m_target;
    private Vector3 m_position;
    private bool m_foundPlayer;

    private Vector3 m_velocity;

	// Use this for initialization
	private void Start () {
	    
	}

    /// <summary>
    /// Called on level load and on death, so that Update searches again for a player or an
    /// entrance.
    /// </summary>
    public void Reset()
    {
        m_foundPlayer = false;
        m_target = null;
    }
	
	// Update is called once per frame
	private void Update () {
        if (!m_foundPlayer)
        {
            var paperguy = FindObjectOfType<PaperguyLogic>();
            if (paperguy == null)
            {
                var entrance = FindObjectOfType<Entrance>();
                // With neither present the target stays as it was, and the camera holds still or
                // keeps following the old transform.
                if (entrance != null)
                {
                    m_target = entrance.transform;
                }
            }
            else
            {
                m_target = paperguy.transform;
                m_foundPlayer = true;
            }
        }
        
        if (m_target != null)
        {
            // Ten units back along z keeps the camera in front of the 2D scene, with a 0.5 s
            // smoothing time.
            m_position = m_target.position + Vector3.back * 10.0f;

            transform.position = Vector3.SmoothDamp(transform.position, m_position, ref m_velocity, 0.5f);
        }
	}
}
