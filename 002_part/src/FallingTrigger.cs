/*
 * Makes the parent object fall after something touches this trigger. A touch shows the stored
 * colour and starts a timer, and after 0.3 seconds the parent moves down at 7 units per second.
 * Once the parent is below y = -10, it is deactivated and this script stops. OnResetLevel restores
 * the start position, the grey tint and the idle state.
 */
using UnityEngine;

public class FallingTrigger : MonoBehaviour {
/// <summary>
/// _status is 0 while idle, 1 while the delay runs and 2 while falling.
/// </summary>
private int _status;
private float _timer;
private int _direction = 2;

private Vector3 _resetPosition;
private Color _color;

    void Start()
    {
        _resetPosition = gameObject.transform.parent.position;
        // The material's own colour is kept so that a touch can reveal it; until then the object
        // is tinted grey.
        _color = gameObject.renderer.material.color;

        gameObject.renderer.material.color = new Color(0.8f, 0.8f, 0.8f);

    }
    void OnTriggerEnter(Collider other)
    {
        gameObject.collider.enabled = false;
        _status = 1; // run timer

        gameObject.renderer.material.color = _color;

    }
    void Update()
    {
        if (_status == 1)
        {
            _timer += Time.deltaTime;
            if (_timer > 0.3f)
            {
                _status = 2;
                gameObject.transform.localPosition = Vector3.zero; // to make it doesn't affect trigger since it's kinemetic object
            }
        }
        else if (_status == 2)
        {
            transform.parent.Translate(new Vector3(0, -7 * Time.deltaTime, 0));
        }

        // reset object
        if (transform.parent.position.y < -10)
        {
            _status = 0;
            transform.parent.gameObject.active = false;
            gameObject.renderer.enabled = false;
            enabled = false;
        }
    }

    void OnResetLevel()
    {
        enabled = true;
        gameObject.collider.enabled = true;
        transform.parent.gameObject.active = true;
        gameObject.renderer.enabled = true;
        _timer = 0;
        _status = 0;
        // The parent goes back to the spot it started from.
        transform.parent.position = _resetPosition;

        gameObject.renderer.material.color = new Color(0.8f, 0.8f, 0.8f);

    }
}
