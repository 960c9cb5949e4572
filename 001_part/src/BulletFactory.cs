/*
 * Creates bullets from a prefab under this object, destroys them when asked, and stores the mode
 * passed in OnPlayerModeChanged.
 */
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
public class BulletFactory : MonoBehaviour {

    
    public GameObject bulletPrefab;

    private List<Bullet> activeList = new List<Bullet>();
    private List<Bullet> inactiveList = new List<Bullet>();

    public int currentMode;

    public virtual Bullet GetBullet()
    {
        // Every call makes a new instance; no bullet is reused.
        var o =  ((GameObject)Instantiate(bulletPrefab)).GetComponent<Bullet>();
        o.gameObject.transform.parent = transform;
        return o;
        

    }

    public virtual void OnDestroyBullet(Bullet b)
    {
        Destroy(b.gameObject);
    }


    public virtual void OnPlayerModeChanged(int mode)
    {
        currentMode = mode;
    }
}
