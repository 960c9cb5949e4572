/*
 * Drives one enemy. A movement coroutine moves an unsnapped position and sets the shot direction;
 * Update pins the enemy to the player's plane for the current mode and hands position and
 * direction to the Shoot component. Hits lower health, and at zero a coroutine spawns explosion
 * effects, destroys the enemy and sends OnKill to the player with the move pattern. movePattern 0
 * also spins and shoots more slowly while it moves.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class EnemyBehaviour : MonoBehaviour {

    /// <summary>
    /// The position along the movement path before the plane snap is applied.
    /// </summary>
    public Vector3 realPos;
    private GameObject player;
    public int health = 3;
    private int _mode;
    private Shoot shoot;
    private bool bMove = false;
    private Vector3 shotDir;
    public int movePattern = 0;
    public Renderer renderObject = null;
    public GameObject explodePrefab;

	// Use this for initialization
	public virtual void Start () {
        realPos = transform.position;
        player = GameObject.FindGameObjectWithTag("Player");
        shoot = gameObject.GetComponent<Shoot>();
        renderObject = (Renderer)transform.GetComponentInChildren(typeof(Renderer));

	}

    public virtual void SetLevel(int level)
    {
        if (shoot == null)
            shoot = gameObject.GetComponent<Shoot>();


        // Scales difficulty every 5 levels; level 12 gives mod 2, which lowers ShootVelocity by
        // 10. The velocity cut is capped at 100.
        int mod = level / 5;
        float subVel = Mathf.Min(100, (mod * 5));
        shoot.ShootVelocity -= subVel;

        // Shot delay is the larger of 0.1 and the lowered delay, so it never goes below 0.1.
        shoot.ShootDelay = Mathf.Max(0.10f, (shoot.ShootDelay - (0.005f * mod))) ;
    }
	
	// Update is called once per frame
	public virtual void Update () {

        // Each coroutine sets bMove before its first yield, so only one movement coroutine starts
        // at a time.
        if (!bMove)
        {
            if (movePattern == 0)
                StartCoroutine(MovePattern0());

            else
                StartCoroutine(MovePattern1());
        }


        _mode = shoot.GetCurrentBulletMode();

        
        // Mode 0 pins z to the player and leaves the model unturned; mode 1 pins y and turns the
        // model by -90 on z for the top view.
        if (_mode == 0)
        {
            transform.position = realPos;
            float zpos = player.transform.position.z;
            Vector3 pos = transform.position;
            pos.z = zpos;
            transform.position = pos;
            Vector3 euler = renderObject.transform.localEulerAngles;
            euler.z = 0;
            renderObject.transform.localEulerAngles = euler;
        }
        else
        {
            transform.position = realPos;
            float ypos = player.transform.position.y;
            Vector3 pos = transform.position;
            pos.y = ypos;
            transform.position = pos;
            Vector3 euler = renderObject.transform.localEulerAngles;
            euler.z = -90;
            renderObject.transform.localEulerAngles = euler;
        }
	        

        // The shot uses the unsnapped position, not the pinned transform position.
        shoot.UpdateShot(realPos, shotDir);
	}

   
    public virtual IEnumerator MovePattern0()
    {
        bMove = true;

        Vector3 start = realPos;
        Vector3 target = Vector3.zero;
        target.x = Random.Range(80, 100);
        target.y = Random.Range(-100, 100);
        target.z = Random.Range(-100, 100);
        float timer = 0;
        // Shots come four times less often while the enemy moves; the delay is divided back by 4
        // after the move.
        shoot.ShootDelay *= 4;
        
        while (timer <= 1)
        {
            realPos = Vector3.Lerp(start, target, timer);        
            // At 0.3 per second the move takes about 3.3 s.
            timer += Time.deltaTime * 0.3f;

            shotDir = transform.right;
            // The y and z parts of the shot direction are set to the same random value; with right
            // (1,0,0) and 0.5 this normalizes to about (0.82, 0.41, 0.41).
            shotDir.y = Random.Range(-1.0f, 1.0f);
            shotDir.z = shotDir.y;
            shotDir.Normalize();
            yield return null;
        }

        shoot.ShootDelay /= 4;
        timer = 0;

        // The integer range gives 1 to 4 full turns, each taking about one second.
        int rotCount = Random.Range(1, 5);
        int count = 0;

        while (count < rotCount)
        {
            float angle = Mathf.Lerp(0, 360, timer);


            Quaternion quat = transform.localRotation;
            Vector3 euler = quat.eulerAngles;
            euler.z = angle;
            quat.eulerAngles = euler;
            transform.localRotation = quat;

            timer += Time.deltaTime;

            if (timer >= 1)
            {
                count++;
                timer = 0;
            }

            shotDir = transform.right + transform.forward;
            yield return null;
        }

        // Sets the z angle back to 0 so the next move starts upright.
        Quaternion endQuat = transform.localRotation;
        Vector3 endEuler = endQuat.eulerAngles;
        endEuler.z = 0;
        endQuat.eulerAngles = endEuler;
        transform.localRotation = endQuat;

        bMove = false;
    }

    public virtual IEnumerator MovePattern1()
    {
        bMove = true;

        Vector3 start = realPos;
        Vector3 target = Vector3.zero;
        target.x = Random.Range(50, 100);
        target.y = Random.Range(-100, 100);
        target.z = Random.Range(-100, 100);
        float timer = 0;
        while (timer <= 1)
        {
            realPos = Vector3.Lerp(start, target, timer);
            timer += Time.deltaTime * 0.3f;

            shotDir = transform.right;
            shotDir.y = Random.Range(-1.0f, 1.0f);
            shotDir.z = shotDir.y;
            shotDir.Normalize();
            yield return null;
        }

        bMove = false;
    }

    public virtual IEnumerator Explode(int count, float animDelay, float wait)
    {        
        // Turns off Update so the enemy stops moving and shooting while it explodes.
        enabled = false;

        int iExplode = 1;
        float delay = 0;

        while (iExplode < count + 1)
        {
            // The delay grows faster with each effect; with count 2 and animDelay 0.1, the first
            // effect comes after about 0.1 s and the second about 0.05 s later.
            delay += Time.deltaTime * iExplode;
            if (delay > animDelay)
            {
                delay = 0;
                iExplode++;
                GameObject effect = Instantiate(explodePrefab) as GameObject;
                effect.transform.parent = gameObject.transform;
                effect.transform.localPosition = new Vector3(
                    Random.Range(-0.8f, 0.8f),
                    Random.Range(-0.8f, 0.8f),
                    -20.0f);

                Camera.main.SendMessage("PlaySound", "Explode");
            }
            yield return null;
        }

        yield return new WaitForSeconds(wait);

        Destroy(gameObject);
        // Runs after Destroy in the same frame, which is possible because Unity destroys objects
        // at the end of the frame.
        player.SendMessage("OnKill", movePattern);
    }

    public virtual void OnHit()
    {
        // Health 3 reaches 0 on the third hit, which starts one explosion; a later hit lowers it
        // to -1, and after that hits do nothing.
        if (health >= 0)
        {
            health -= 1;
            if (health == 0)
            {
                if (movePattern == 0)
                    StartCoroutine(Explode(2, 0.1f, 0.5f));
                else
                    StartCoroutine(Explode(25, 0.5f, 0));
            }
            else
            {
                Camera.main.SendMessage("PlaySound", "Coin");
            }
        }
        
    }
}
