/*
 * Drives the player's CharacterController from input each frame. Horizontal speed is 80 percent of
 * full for the first runDelay seconds of held input, then full. A jump from the ground starts at
 * MinJumpSpeed, doubled in high-jump mode. Holding jump in the air adds lift until
 * currentJumpSpeed passes MaxJumpSpeed, unless the head has hit something. Gravity is applied, the
 * move is made, and OnPositionUpdated receives the horizontal speed. PauseController stops the
 * whole update, and EnableUserInput keeps the last read input.
 */
using UnityEngine;

/// <summary>
/// Reads the Horizontal axis and the Jump button each time Update is called; PlayerController calls
/// it only while user input is enabled.
/// </summary>
[System.Serializable]
public class PlayerInput
{
    public float MoveHorizontal;
    public bool IsJump;
    public void Update()
    {
        MoveHorizontal = Input.GetAxis("Horizontal");
        IsJump = Input.GetButton("Jump");
    }
}

public class PlayerController : MonoBehaviour
{
    public delegate void UpdateCallback(float velx);
    public UpdateCallback OnPositionUpdated;
    public float MoveSpeed = 6.0f;
    public float MinJumpSpeed = 8;
    public float MaxJumpSpeed = 8;
    public float Gravity = 20.0f;
    Vector3 velocity = Vector3.zero;
    float walkSpeed = 0.8f;
    float runDelay = 1;
    float runTimer;
    bool isJumpReady = true;
    float currentJumpSpeed = 8;
    bool isCollideAbove;
    public PlayerInput PlayerInputData = new PlayerInput();
    bool isEnableUserInput = true;
    public PlayerParticle trailEffect;
    bool isHighJump;

    private CharacterController controller;
    public AudioSource JumpSound;
    // Use this for initialization
    void Start()
    {
        controller = GetComponent<CharacterController>();
        velocity = Vector3.zero;
    }


    // Update is called once per frame
    void Update()
    {
        if (isEnableUserInput)
        {
            PlayerInputData.Update();
        }

        float moveHorizontal = PlayerInputData.MoveHorizontal * MoveSpeed;
        if (moveHorizontal == 0)
        {
            runTimer = 0;
        }
        else
        {
            // With runDelay 1 and walkSpeed 0.8, a full axis gives 6 * 0.8 = 4.8 for the first
            // second, then 6.
            if(runTimer < runDelay)
            {
                moveHorizontal *= walkSpeed;
                runTimer += Time.deltaTime;
            }
        }
        velocity.x = moveHorizontal;

        if (IsGrounded())
        {
            velocity.y = 0;

            // isJumpReady stays false until jump is released while grounded, so holding the button
            // never triggers repeated jumps.
            if (PlayerInputData.IsJump && isJumpReady)
            {
                currentJumpSpeed = MinJumpSpeed;
                velocity.y = currentJumpSpeed;
                isJumpReady = false;
                if (trailEffect)
                {
                    trailEffect.OnJump();
                }
                if (isHighJump)
                {
                    velocity.y *= 2;
                    Camera.main.SendMessage("PlaySound", "HighJump");
                }
                else
                {
                    Camera.main.SendMessage("PlaySound", "Jump");
                }

            }
            if(!isJumpReady && !PlayerInputData.IsJump)
            {
                isJumpReady = true;
                isCollideAbove = false;
            }
        }
        else if (PlayerInputData.IsJump && isCollideAbove == false)
        {
            // With MinJumpSpeed and MaxJumpSpeed both 8, currentJumpSpeed already starts at the
            // cap, so the extra lift applies only when the minimum is set lower.
            currentJumpSpeed += MaxJumpSpeed * Time.deltaTime;
            if (currentJumpSpeed <= MaxJumpSpeed)
            {
                velocity.y += MaxJumpSpeed * Time.deltaTime;
            }
        }

        // Apply gravity
        velocity.y -= Gravity * Time.deltaTime;

        Vector3 pos = gameObject.transform.position;
        // The player sits at z = -1 while rising and at z = 0 otherwise.
        if(velocity.y > 0)
        {
            pos.z = -1.0f;
            gameObject.transform.position = pos;
        }
        else
        {
            pos.z = 0;
            gameObject.transform.position = pos;
        }
        // Move the controller
        CollisionFlags flags = controller.Move(velocity * Time.deltaTime);

        // Only a hit above with no other contact counts. Any upward speed is replaced by one frame
        // of gravity so the player starts falling at once, and air lift stops until jump is
        // released on the ground.
        if (flags == CollisionFlags.Above)
        {
            isCollideAbove = true;
            if (velocity.y >= 0)
            {
            velocity.y = -Gravity * Time.deltaTime;
            }
        }


        if (OnPositionUpdated != null)
        {
            OnPositionUpdated(velocity.x);
        }
    }

    public bool IsGrounded()
    {
        return controller.isGrounded;
    }

    public Vector3 GetVelocity()
    {
        return velocity;
    }

    public void EnableUserInput(bool bEnable)
    {
        isEnableUserInput = bEnable;
    }

    public void PauseController(bool bPause)
    {
        enabled = !bPause;
    }

    public void OnEnterHighJump()
    {
        isHighJump = true;
    }
    public void OnExitHighJump()
    {
        isHighJump = false;
    }
}
