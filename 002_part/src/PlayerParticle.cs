/*
 * Flips this object's x scale whenever its sign differs from the parent's, and emits particles on
 * request; OnJump makes one larger burst.
 */
using UnityEngine;

public class PlayerParticle : MonoBehaviour {
    Vector3 prevPos; 
    private float _timer;

	// Use this for initialization
	void Start () 
    {
        prevPos = transform.position;

    }
	
    void Update()
    {
        Vector3 newScale = transform.localScale;

        float ratio = transform.parent.localScale.x * newScale.x;
        if (ratio < 0)
        {
            newScale.x *= -1;
            transform.localScale = newScale;
        }


    }
    public void OnMove()
    {
        gameObject.particleEmitter.Emit();
    }

    public void OnJump()
    {
        // Emission counts are raised tenfold and size and lifetime doubled for a single burst,
        // then divided back so that later emits use the normal settings.
        gameObject.particleEmitter.maxEmission *= 10;
        gameObject.particleEmitter.minEmission *= 10;
        gameObject.particleEmitter.maxSize *= 2;
        gameObject.particleEmitter.maxEnergy *= 2;
        gameObject.particleEmitter.Emit();

        gameObject.particleEmitter.maxSize /= 2;
        gameObject.particleEmitter.maxEnergy /= 2;
        gameObject.particleEmitter.maxEmission /= 10;
        gameObject.particleEmitter.minEmission /= 10;
    }
}
