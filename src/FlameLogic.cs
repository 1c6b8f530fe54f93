/*
 * Marker: the player is killed on entering a trigger that has this.
 */
using UnityEngine;

public class FlameLogic : MonoBehaviour {
	
}
