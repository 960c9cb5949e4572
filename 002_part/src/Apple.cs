using UnityEngine;

public class Apple : MonoBehaviour {
public AudioSource coinSound;

    private float _totalMovement;
    private float _movementHeight = 0.5f;
    private int _direction = 1;

    void Start()
    {
    }
    void Update()
    {
        float length = Time.deltaTime;
        // Bobs up and down 0.5 units, one unit per second; on the frame that would overshoot, the
        // step is clipped to the remainder and the direction flips.
        if (_totalMovement+length > _movementHeight)
        {
            // The remainder is negated against the flipped direction, so it still finishes the
            // old one, and the counter starts the new one at 0.
            length = _totalMovement - _movementHeight;
            _totalMovement = -length;

            _direction *= -1;
        }

        gameObject.transform.Translate(new Vector3(0, length * _direction, 0));
        _totalMovement += length;
    }
    void OnTriggerEnter(Collider other)
    {
        if (other.name == "Player")
        {
            Camera.main.SendMessage("PlaySound", "Coin");
            if (gameObject.particleEmitter)
            {
                gameObject.particleEmitter.Emit();
            }
            gameObject.renderer.enabled = false;
            gameObject.collider.enabled = false;

            // Renderer and collider are hidden first so the item can't be collected twice while
            // the particles play out.
            Invoke("OnDestroy", 0.5f);
        }
    }
    void OnDestroy()
    {
        Destroy(gameObject);
    }
}
