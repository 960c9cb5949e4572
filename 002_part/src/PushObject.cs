/*
 * Gives the object a Rigidbody if it lacks one, limits it to the 2D plane without rotation, and
 * tags it "Push".
 */
using UnityEngine;

public class PushObject : MonoBehaviour {

    void Start()
    {
        Rigidbody r = gameObject.GetComponent<Rigidbody>();
        if (r == null)
        {
            r = gameObject.AddComponent<Rigidbody>();
        }
        r.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
        gameObject.tag = "Push";
    }
}
