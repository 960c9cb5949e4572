using UnityEngine;

[System.Serializable]
public class PlayerAnimation : MonoBehaviour
{
    private PlayerController _controller;

    void Start()
    {
        _controller = gameObject.GetComponent<PlayerController>();
        if (_controller == null)
        {
            // Destroy this script -- no use without PlayerController :)
            // Disabled too, since Destroy waits for the end of the frame.
            enabled = false;
            Destroy(this);
        }
    }

    void Update()
    {
        Vector3 velocity = _controller.GetVelocity();
        Vector3 newScale = gameObject.transform.localScale;

        // Scale x is flipped to face against movement, so the sprite art evidently faces the other
        // way; at rest facing stays.
        if ((velocity.x > 0 && newScale.x > 0) || (velocity.x < 0 && newScale.x < 0))
        {
            newScale.x = -newScale.x;
        }

        gameObject.transform.localScale = newScale;
    }
}
