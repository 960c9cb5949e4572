/*
 * On the player's first touch, emits the effect, sends this position up to the parent objects as
 * the new reset position, and removes this script.
 */
using UnityEngine;

public class SpawnTrigger : MonoBehaviour {
public ParticleEmitter effect;
    void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.name == "Player")
        {
            effect.Emit();
            gameObject.SendMessageUpwards("SetResetPosition", gameObject.transform.position);
            Destroy(this);
        }
    }
}
