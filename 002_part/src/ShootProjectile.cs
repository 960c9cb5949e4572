using UnityEngine;
using System.Collections.Generic;

public class ShootProjectile : MonoBehaviour
{
public GameObject bullet;
public AudioSource throwSound;
    List<GameObject> bulletCache = new List<GameObject>();
    bool isButtonUp = true;
    GameObject prevBullet;

    void Update()
    {
        if (bullet == null)
        {
            return;
        }
        // One shot per press; isButtonUp resets on release.
        if (Input.GetButton("Fire1") && isButtonUp)
        {
            FireBullet();
            isButtonUp = false;
        }
        if (Input.GetButtonUp("Fire1"))
        {
            isButtonUp = true;
        }
    }

    void FireBullet()
    {
        // instantiate the bullet and place it at our position
        GameObject cur = Instantiate(bullet) as GameObject;
        Vector3 bulletPos = transform.position;
        cur.name = "Bullet";
        // we are a 2d game, so use a fixed z depth
        bulletPos.z = 1;
        bulletPos.y += 0.2f;
        cur.transform.position = bulletPos;
        if (transform.localScale.x > 0)
        {
            // Default direction +1; a player facing positive x scale throws toward -1.
            cur.SendMessage("SetDirection", -1);
        }

        // if the bullets are over the max bullet count destroy the first one
        if (bulletCache.Count > 9)
        {
            Destroy(bulletCache[0]);
            bulletCache.RemoveAt(0);
        }
        bulletCache.Add(cur);
        Camera.main.SendMessage("PlaySound", "Throw");
        // Firing again makes the last blade fall if it is stuck.
        if(prevBullet)
        {
            prevBullet.SendMessage("OnFallDown");
        }
        prevBullet = cur;
    }
}
