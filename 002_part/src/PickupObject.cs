/*
 * Lets the player carry and throw this object with the C key. While the object is not carried,
 * releasing C while the player's box overlaps the object's box (widened by 10 units on each side)
 * parents it above the player, makes its body kinematic and turns its collider off. Releasing C
 * again restores the previous parent, turns physics back on and sets a horizontal velocity of
 * throwPower in the direction of the player's x scale.
 */
using UnityEngine;

public class PickupObject : MonoBehaviour {
public CharacterController targetPlayer;

private Transform prevParent;
public float throwPower = 50;

    void Start()
    {
        // The added Rigidbody has z movement and rotation frozen, which keeps the object in the 2D
        // plane.
        Rigidbody r = gameObject.AddComponent<Rigidbody>();
        r.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
    }
    void Update()
    {
        Vector3 pos = transform.position;
        pos.z = 0;
        transform.position = pos;
        if (targetPlayer == null)
        {
            targetPlayer = FindObjectOfType(typeof(CharacterController)) as CharacterController;
        }
        if(targetPlayer == null)
        {
            return;
        }
        if (transform.parent != targetPlayer.transform)
        {
            prevParent = transform.parent;
            Rect characterRect = new Rect(targetPlayer.transform.position.x - Mathf.Abs(targetPlayer.transform.localScale.x) * 0.5f, targetPlayer.transform.position.y - Mathf.Abs(targetPlayer.transform.localScale.y) * 0.5f, Mathf.Abs(targetPlayer.transform.localScale.x), Mathf.Abs(targetPlayer.transform.localScale.y));
            Rect objectRect = new Rect(transform.position.x - Mathf.Abs(transform.localScale.x) * 0.5f - 10, transform.position.y - Mathf.Abs(transform.localScale.y) * 0.5f, Mathf.Abs(transform.localScale.x) + 20, Mathf.Abs(transform.localScale.y));
            bool pickedUp = IsRectIntersect(characterRect, objectRect);
            if (pickedUp && Input.GetKeyUp(KeyCode.C))
            {
                transform.parent = targetPlayer.transform;
                // Places the object's centre 1 unit plus half its height above the player's
                // origin, in the player's local space.
                float parentOffset = 1 + transform.localScale.y*0.5f;
                transform.localPosition = new Vector3(0, parentOffset, 0);
                collider.attachedRigidbody.isKinematic = true;
                collider.enabled = false;
            }
        }
        else
        {
            if (Input.GetKeyUp(KeyCode.C))
            {
                // The sign of the carrier's x scale picks the direction, so a scale of -1 gives
                // -throwPower. The velocity is computed before the parent changes.
                Vector3 throwVelocity =  new Vector3(throwPower * transform.parent.localScale.x/ Mathf.Abs(transform.parent.localScale.x), 0, 0);
                transform.parent = prevParent;
                
                collider.enabled = true;
                collider.attachedRigidbody.isKinematic = false;
                collider.attachedRigidbody.velocity = throwVelocity;
            }
        }
    }

    bool IsRectIntersect(Rect r1, Rect r2)
    {
        if (r1.x > (r2.x + r2.width) |
            (r1.x + r1.width) < r2.x |
            r1.y > (r2.y + r2.height) |
            (r1.y + r1.height) < r2.y)
        {
            return false;
        }
        return true;
    }
}
