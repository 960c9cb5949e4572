/*
 * Moves a projectile along its velocity, pulses its size, and, when a BulletFactory exists, keeps
 * an unsnapped position that is pinned each frame to the player's z or y depending on the camera
 * mode. On a trigger hit against the opposing side it sends OnHit and then hands itself to the
 * factory, or destroys itself when there is none.
 */
using UnityEngine;

[System.Serializable]
public class Bullet : MonoBehaviour {

    public Vector3 Velocity = new Vector3();

    /// <summary>
    /// Runs from 0 to 1 for each half of the pulse; with randomSpeed 1 a half takes about 1/3 s.
    /// </summary>
    private float scaleTimer = 0.0f;
    private float fromScale = 1.0f;
    private float toScale = 1.0f;
    private int dir = 1;
    private GameObject origin;
    private BulletFactory bulletFactory;
    private CameraRotate camRotate;
    /// <summary>
    /// Stays null until SetOrigin runs, so no hit rule can match before then.
    /// </summary>
    private string _tag = null;
    private GameObject player;
    /// <summary>
    /// The position before snapping to the player's plane; velocity is added here rather than to
    /// the transform.
    /// </summary>
    private Vector3 realPos;
    private int _mode;
    public bool AddRandomDelay = false;
    private float randomSpeed = 1;
    
    // Use this for initialization
    public virtual void Start()
    {
        fromScale = transform.localScale.x;
        // The pulse grows to 25% larger; a start scale of 2 swings between 2 and 2.5.
        toScale = fromScale * 1.25f;

        if (!bulletFactory)
        {
            GameObject bf = GameObject.Find("BulletFactory");
            if (bf)
                bulletFactory = bf.GetComponent<BulletFactory>();
        }

        if (!camRotate)
            camRotate = (CameraRotate) Camera.main.GetComponent(typeof(CameraRotate));

        if (!player)
            player = GameObject.FindGameObjectWithTag("Player");

        realPos = transform.position;

        if (AddRandomDelay)
            randomSpeed = Random.Range(0.1f, 1.5f);
    }

    public virtual void SetOrigin(GameObject o)
    {
        origin = o;

        _tag = string.Empty;

        if (origin)
            _tag = origin.tag;
    }

    public virtual void AddRandomVelocity()
    {
        // The integer overload of Random.Range excludes its maximum, so each axis is a whole
        // number from -150 to 149.
        Velocity = new Vector3(
            Random.Range(-150, 150),
            Random.Range(-150, 150),
            Random.Range(-150, 150));

    }

    public virtual void SetVelocity(Vector3 vel)
    {
        Velocity = vel;
    }

    // Update is called once per frame
    public virtual void Update()
    {
        float scale = 1;

        if (dir > 0)
            scale = Mathf.Lerp(fromScale, toScale, scaleTimer);
        else
            scale = Mathf.Lerp(toScale, fromScale, scaleTimer);

        Vector3 localScale = transform.localScale;
        localScale.z = 
            localScale.y = 
            localScale.x = scale;
        transform.localScale = localScale;

        // When the timer passes 1 it resets to 0 and the direction flips, so the scale grows and
        // then shrinks in turn.
        scaleTimer += Time.deltaTime * 3 * randomSpeed;
        if (scaleTimer > 1)
        {
            scaleTimer = 0;
            dir *= -1;
        }


        // Without a factory the bullet just drifts on its velocity and never snaps to the player's
        // plane or gets removed past 250.
        if (bulletFactory)
        {
            // The camera's mode flips as soon as a rotation starts, so the bullet moves to the new
            // plane before the camera animation ends.
            _mode = camRotate.GetCurrentMode();
            realPos += Velocity * Time.deltaTime;

            if (Vector3.Distance(transform.position, Vector3.zero) > 250)
                bulletFactory.OnDestroyBullet(this);


            // Refreshed while the origin exists; after the origin is destroyed the last tag it had
            // is kept.
            if (origin)
                _tag = origin.tag;


            // Mode 0 pins z to the player's z and mode 1 pins y, so bullets stay in the plane the
            // current view shows.
            if (_mode == 0)
            {
                transform.position = realPos;
                float zpos = player.transform.position.z;
                Vector3 pos = transform.position;
                pos.z = zpos;
                transform.position = pos;

            }
            else
            {
                transform.position = realPos;
                float ypos = player.transform.position.y;
                Vector3 pos = transform.position;
                pos.y = ypos;
                transform.position = pos;
            }
        }

        else
            transform.position += Velocity * Time.deltaTime;
    }

    public virtual void OnTriggerEnter(Collider hit)
    {
        // Enemy bullets affect Player and PlayerWall, and player bullets affect Enemy and
        // EnemyWall; an empty tag matches none of these.
        if (_tag == "Enemy" && hit.gameObject.CompareTag("Player") ||
            _tag == "Enemy" && hit.gameObject.CompareTag("PlayerWall") ||
            _tag == "Player" && hit.gameObject.CompareTag("Enemy") ||
            _tag == "Player" && hit.gameObject.CompareTag("EnemyWall"))

        {
            hit.gameObject.SendMessage("OnHit", SendMessageOptions.DontRequireReceiver);
            if (bulletFactory)
                bulletFactory.OnDestroyBullet(this);
            else
                Destroy(gameObject);
        }

    }
}
