/*
 * Moves the camera between a side view (mode 0) and a top view (mode 1). A change starts on Space
 * key release or on a random timer, and takes about 1/3 s. At the end it sends the new mode to the
 * player and the bullet objects and rotates the enemy container. GetCurrentMode and IsRotating let
 * other scripts read this state.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class CameraRotate : MonoBehaviour {

    /// <summary>
    /// True while a transition is in progress; it blocks a new manual switch until the current one
    /// ends.
    /// </summary>
    private bool bRotate = false;
    /// <summary>
    /// Flipped when a transition begins, not when it ends, so readers of GetCurrentMode see the new
    /// mode during the animation.
    /// </summary>
    private int mode = 0;

    private Vector3 targetPos;
    private Vector3 startPos;

    private Vector3 targetRot;
    private Vector3 startRot;

    private float rotateTimer = 0;
    public GameObject TargetPlayer;
    public GameObject Enemies;
    public GameObject Bullets;

    private bool isGameOver = false;
    public bool isAutoRotate = false;


	// Use this for initialization
	public virtual void Start () 
    {
        if (isAutoRotate)
            StartCoroutine(RotateAutomatically());
	}

    public virtual IEnumerator RotateAutomatically()
    {
        while (true)
        {
            // Waits 1 to 5 seconds before each switch; the extra 1 s wait afterwards is longer
            // than the 1/3 s transition.
            float rand = Random.Range(1.0f, 5.0f);
            yield return new WaitForSeconds(rand);


            bRotate = true;

            if (mode == 0)
            {
                mode = 1;
                startPos = gameObject.camera.transform.position;
                // The top view sits 500 above the origin and keeps the current x.
                targetPos = new Vector3(startPos.x, 500, 0);
                startRot = gameObject.camera.transform.localEulerAngles;
                targetRot = new Vector3(90, 90, 0);
            }
            else
            {
                mode = 0;
                startPos = gameObject.camera.transform.position;
                // The side view sits 500 back on z, with its angles reset to zero.
                targetPos = new Vector3(startPos.x, 0, -500);
                startRot = gameObject.camera.transform.localEulerAngles;
                targetRot = Vector3.zero;
            }

            yield return new WaitForSeconds(1);
        }
    }

    public virtual void OnGameStart()
    {
        isGameOver = false;
    }

    public virtual void OnGameOver()
    {
        isGameOver = true;
    }
	
	// Update is called once per frame
	public virtual void Update () 
    {
        if (isGameOver)
        {
            // After game over the component turns itself off, so Update stops running until
            // something enables it again.
            enabled = false;
            return;
        }


        if (!isAutoRotate)
        {
            // A switch needs the key release, no transition in progress and an active player
            // object.
            if (!bRotate && Input.GetKeyUp(KeyCode.Space) && TargetPlayer.active == true)
            {
                bRotate = true;

                if (mode == 0)
                {
                    mode = 1;
                    startPos = gameObject.camera.transform.position;
                    targetPos = new Vector3(startPos.x, 500, 0);
                    startRot = gameObject.camera.transform.localEulerAngles;
                    targetRot = new Vector3(90, 90, 0);
                }
                else
                {
                    mode = 0;
                    startPos = gameObject.camera.transform.position;
                    targetPos = new Vector3(startPos.x, 0, -500);
                    startRot = gameObject.camera.transform.localEulerAngles;
                    targetRot = Vector3.zero;
                }
            }
        }

        if (bRotate)
        {
            rotateTimer += Time.deltaTime * 3;
            // Lerp clamps its t value, so on the frame the timer passes 1 the camera lands exactly
            // on its target.
            gameObject.camera.transform.position = Vector3.Lerp(startPos, targetPos, rotateTimer);
            gameObject.camera.transform.localEulerAngles = Vector3.Lerp(startRot, targetRot, rotateTimer);
                        
            if (rotateTimer >= 1)
            {
                bRotate = false;
                rotateTimer = 0;
                if (TargetPlayer)
                {
                    TargetPlayer.SendMessage("OnPlayerModeChanged", mode);
                }


                if (Bullets)
                    Bullets.SendMessage("OnPlayerModeChanged", mode);

                

                // The enemy container gets an x rotation of 0 in the side view and 90 in the top
                // view, so enemies match the view.
                if (Enemies)
                {
                    if (mode == 0)
                    {
                        Vector3 rotEuler = Vector3.zero;
                        Quaternion rotQuat = Enemies.transform.localRotation;
                        rotQuat.eulerAngles = rotEuler;
                        Enemies.transform.localRotation = rotQuat;
                    }
                    else
                    {
                        Vector3 rotEuler = new Vector3(90, 0, 0);
                        Quaternion rotQuat = Enemies.transform.localRotation;
                        rotQuat.eulerAngles = rotEuler;
                        Enemies.transform.localRotation = rotQuat;
                    }
                }

            }
        }
	}

    public virtual bool IsRotating()
    {
        return bRotate;
    }

    public virtual int GetCurrentMode()
    {
        return mode;
    }

    public virtual IEnumerator Shake()
    {

        // Turns off Update for the shake so a transition cannot overwrite the offsets. Each axis
        // is moved by a whole number from 1 to 9 for five frames, and then the saved position is
        // put back.
        Vector3 prev = transform.position;
        enabled = false;

        for (int i = 0; i < 5; ++i)
        {
            Vector3 pos = transform.position;
            pos.x = prev.x + Random.Range(1, 10);
            pos.y = prev.y + Random.Range(1, 10);
            pos.z = prev.z + Random.Range(1, 10);
            transform.position = pos;
            yield return null;
        }

        transform.position = prev;
        enabled = true;
    }
}
