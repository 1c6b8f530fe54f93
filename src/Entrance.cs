/*
 * Spawns the player prefab here, using the prefab's own position as an offset.
 */
using UnityEngine;

public class Entrance : MonoBehaviour {

    public PaperguyLogic PaperguyPrefab;

    public void SpawnPlayer()
    {
        Instantiate(PaperguyPrefab, transform.position + PaperguyPrefab.transform.position, Quaternion.identity);
    }
}
