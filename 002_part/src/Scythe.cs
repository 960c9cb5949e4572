/*
 * Flies horizontally at Speed units per second while spinning, until a trigger hit stops it. A hit
 * on anything other than the ground, or any hit after 0.7 seconds, makes its body non-kinematic
 * and shifts it 3 units in z. An earlier ground hit sticks it to the ground's parent. OnFallDown
 * later releases a stuck scythe the same way.
 */
using UnityEngine;

public class Scythe : MonoBehaviour {
public float Speed = 32;
private int _dir = 1;
private bool isMoving = true;
private bool isThrowEnd;

    void Start()
    {
        Invoke("OnThrowEnd", 0.7f);
    }

    void Update()
    {
        if(isMoving)
        {
            transform.Translate(new Vector3(Time.deltaTime * Speed * _dir, 0, 0), Space.World);
            transform.RotateAroundLocal(new Vector3(0, 0, 1), -90 * _dir * Time.deltaTime);
        }
    }
    void OnThrowEnd()
    {
        isThrowEnd = true;
    }
    void OnFallDown()
    {
        OnThrowEnd();

        if(!isMoving)
        {
            collider.rigidbody.isKinematic = false;
            transform.Translate(new Vector3(0, 0, 3));
            transform.parent = null;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Player, other bullets and trigger colliders are passed through.
        if (other.name == "Player" || other.name == "Bullet" || other.isTrigger)
        {
            return;
        }
        isMoving = false;
        collider.isTrigger = false;

        if(isThrowEnd || other.name != "Ground")
        {
            collider.rigidbody.isKinematic = false;
            transform.Translate(new Vector3(0, 0, 3));
        }
        else
        {

            transform.parent = other.gameObject.transform.parent;
        }
    }
    void SetDirection(int dir)
    {
        _dir = dir;

        transform.localScale = new Vector3(dir * transform.localScale.x, transform.localScale.y, transform.localScale.z);
    }
}
