/*
 * Moves the platform back and forth from its start position at Speed units per second: vertically
 * up to MaxDistance when type is 0, and horizontally otherwise. Each frame it also enables its
 * collider only while the player's feet are above the platform's centre, so the player can pass up
 * through it. While the two rectangles overlap, the player is parented to the platform so it rides
 * along. The player is found by searching for a CharacterController while none is held.
 */
using UnityEngine;

public class MovingPlatform : MonoBehaviour {
public float Speed = 3;
public float MaxDistance = 3;

private Vector3 startPos;
public int type;

private int direction = 1;
public CharacterController targetPlayer;

private bool isUpdatePlayer;

    void Start()
    {
        startPos = gameObject.transform.position;
        collider.enabled = false;

        gameObject.tag = "Platform";
    }
    void Update()
    {
        Vector3 pos = gameObject.transform.position;
        if (type == 0)
        {
            float moveSpeed = direction * Speed;
            pos.y += moveSpeed * Time.deltaTime;

            float dist = pos.y - startPos.y;
            // On overshoot the position is clamped to the end and the direction flips. For
            // example, with start y 0 and MaxDistance 3, a step reaching 3.1 is set back to 3 and
            // the platform turns down.
            if (dist > MaxDistance && direction == 1)
            {
                pos.y = startPos.y + MaxDistance;
                direction = -1;
            }
            else if (dist < 0 && direction == -1)
            {
                pos.y = startPos.y;
                direction = 1;
            }
        }
        else
        {
            float moveSpeed = direction * Speed;
            pos.x += moveSpeed * Time.deltaTime;

            float dist = pos.x - startPos.x;
            if (dist > (MaxDistance) && direction == 1)
            {
                pos.x = startPos.x + MaxDistance;
                direction = -1;
            }
            else if (dist < 0 && direction == -1)
            {
                pos.x = startPos.x;
                direction = 1;
            }
        }
        gameObject.transform.position = pos;
        if(targetPlayer == null)
        {
            targetPlayer = FindObjectOfType(typeof(CharacterController)) as CharacterController;
        }
        if(targetPlayer != null)
        {
            if(targetPlayer.transform.parent != transform)
            {
                // Collision turns on only when the player's feet, its y less half its height, are
                // above the platform's centre.
                if(targetPlayer.transform.position.y - targetPlayer.transform.lossyScale.y * 0.5f > transform.position.y)
                {
                    collider.enabled = true;
                }
                else
                {
                    collider.enabled = false;
                }
            }
            // The player box is its scale-sized box with its y origin half a height above its
            // centre. The platform box is its width wide and twice its height tall, with its y
            // origin one scale above its centre.
            Rect characterRect = new Rect(targetPlayer.transform.position.x - Mathf.Abs(targetPlayer.transform.lossyScale.x) * 0.5f, targetPlayer.transform.position.y + Mathf.Abs(targetPlayer.transform.lossyScale.y) * 0.5f, Mathf.Abs(targetPlayer.transform.lossyScale.x), Mathf.Abs(targetPlayer.transform.lossyScale.y));
            Rect platformRect = new Rect(transform.position.x - transform.localScale.x * 0.5f, transform.position.y + transform.localScale.y, transform.localScale.x, transform.localScale.y * 2);
            bool result = IsRectIntersect(characterRect, platformRect);

            // Parenting changes only when it disagrees with the overlap result, so the player is
            // attached once on contact and detached once on leaving.
            if(targetPlayer.transform.parent != transform && result)
            {
                targetPlayer.transform.parent = transform;
            }
            else if(targetPlayer.transform.parent == transform && !result)
            {
                targetPlayer.transform.parent = null;
            }
        }
    }

    /// <summary>
    /// Returns false only when one rectangle lies fully left of, right of, above or below the
    /// other; touching edges count as overlapping.
    /// </summary>
    bool IsRectIntersect(Rect r1, Rect r2)
    {
        if( r1.x > (r2.x + r2.width) |
            (r1.x+r1.width) < r2.x |
            r1.y > (r2.y+r2.height) |
            (r1.y+r1.height) < r2.y)
        {
            return false;
        }
        return true;
    }
}
