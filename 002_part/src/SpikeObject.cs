/*
 * Reports a death at this object's position to parent objects when the player touches it.
 */
using UnityEngine;

public class SpikeObject : MonoBehaviour {
	void OnTriggerEnter(Collider other) {
        if (other.gameObject.name == "Player")
        {
            gameObject.SendMessageUpwards("OnPlayerDeath", gameObject.transform.position);
        }
    }
}
