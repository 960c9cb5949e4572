/*
 * Plays the death sound and one particle burst when created, then removes its object after 1.5
 * seconds.
 */
using UnityEngine;

public class DeathEffect : MonoBehaviour {
    void Start()
    {
        Camera.main.SendMessage("PlaySound", "Death");
        gameObject.particleEmitter.Emit();
        Invoke("OnFinish", 1.5f);
    }
    void OnFinish()
    {
        Destroy(gameObject);
    }
}
