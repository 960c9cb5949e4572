/*
 * Drives a side-view platformer character through a CharacterController: arrow keys set horizontal
 * speed and facing, and Up starts a jump. A jump timer feeds GetDeltaHeightAtTime, so rising and
 * falling follow a parabola rather than integrated gravity. Grounding refills the jump count and a
 * ceiling bump cancels the jump. Squish and sound effects are triggered by message, and
 * OnPlayerModeChanged or EnablePlayer switch the whole update on or off.
 */
using UnityEngine;

[System.Serializable]
public class Player : MonoBehaviour {
	
	private int iCanJump;
	private float  prevTimer;
	private float  jumpTimer;
	private CharacterController controller;
	private SpriteAnimation spriteAnim;
	private float  hangTimer;
	
	public float  InitJumpVelocity = 100;
	public float  MinJump = 0.5f;
	public Vector3 velocity = Vector3.zero;                // The current velocity of the player

	public float TerminalVelocity = 20f;  
	
	// Ojbect will accelerate by gravity * GravityScale'
	public float GravityScale = 10f;
	
	// Move speed
	public float  moveSpeed = 240;
	
	// The amount of jumps that Player can do in the air
	public int NumJumps = 2;
	
	/// <summary>
	/// Fraction of InitJumpVelocity used by the current jump; it starts at 0.5 and grows toward 1
	/// while Up stays held.
	/// </summary>
	private float  jumpVelocity = 0.5f;
	private bool  jumpKeyUp = true;
	
	// Power of pushing Poka-doll
	public float  pushPower = 2.0f;
	
	public void Start () {
		
		controller = GetComponent<CharacterController>();
		spriteAnim = GetComponentInChildren<SpriteAnimation>();

	}
	
	public void EnablePlayer(bool isEnable)
	{
		enabled = isEnable;
	}
	
	public float GetDeltaHeightAtTime(float time)
	{
		// Height gained t seconds into a jump. With the defaults and a gravity y of -9.81, h(t) =
		// 50t - 98.1t², so the apex comes near t = 0.25 s.
		return jumpVelocity * InitJumpVelocity * time + Physics.gravity.y * GravityScale * time * time;
	}
	
	public void Update() {
		
		Vector3 down = Physics.gravity * GravityScale;
		velocity.x = 0;

		if(controller.isGrounded) {
			iCanJump = NumJumps;
			
			jumpTimer = 0;
			prevTimer = 0;
			velocity = Vector3.zero;
		}
		
		else if(velocity.y < Physics.gravity.y * GravityScale * 0.1f)
		{
			// Falling faster than a tenth of scaled gravity without having jumped, as after
			// walking off a ledge, uses up the ground jump so only air jumps remain.
			if(iCanJump == NumJumps)
				iCanJump = NumJumps - 1;
		}
		
		if(Input.GetKey(KeyCode.RightArrow)) {
			velocity.x = moveSpeed;
			if(spriteAnim)
				spriteAnim.PlayAnimation("walk");
			// Facing is shown by the sign of localScale.x; if both arrows are held, the Left check
			// runs last and wins.
			if(transform.localScale.x < 0)
			{
				Vector3 scale = transform.localScale;
				scale.x = transform.localScale.x * -1;
				transform.localScale = scale;
			}
		}
		
		if(Input.GetKey(KeyCode.LeftArrow)) {
			velocity.x = -moveSpeed;
			if(spriteAnim)
				spriteAnim.PlayAnimation("walk");
			if(transform.localScale.x >0)
			{
				Vector3 scale = transform.localScale;
				scale.x = transform.localScale.x * -1;
				transform.localScale = scale;
			}
		}
		
		if(iCanJump > 0 && Input.GetKeyDown(KeyCode.UpArrow)) {
			gameObject.BroadcastMessage("SquishFromSide");
			Camera.main.SendMessage("PlaySound", "Jump");
			velocity.y = 0;
			iCanJump--;
			jumpVelocity = 0.5f;
			jumpTimer = 0;
			prevTimer = 0;
			
			jumpTimer += Time.deltaTime;
			jumpKeyUp = false;
			// Vertical speed is the height change over the frame divided by the frame's length;
			// for a 0.02 s first frame with the defaults this is (1 - 0.039) / 0.02 ≈ 48.
			velocity.y = (GetDeltaHeightAtTime(jumpTimer) - GetDeltaHeightAtTime(prevTimer)) / Time.deltaTime;
		}
			
		
		else if(jumpTimer > 0) 
		{
			
			// Store the time we are at last frame and calculate current time
			prevTimer = jumpTimer;
			// While jumpTimer is non-zero, this branch replaces gravity entirely. It stays active
			// until grounding or a ceiling hit resets the timer.
			jumpTimer += Time.deltaTime;
				
			// Set the velocity to be the speed that we should travel since last frame	
			velocity.y = (GetDeltaHeightAtTime(jumpTimer) - GetDeltaHeightAtTime(prevTimer)) / Time.deltaTime;
			
			// If Player keeps holding the jump button, make him jump higher
			if(Input.GetKey(KeyCode.UpArrow) && !jumpKeyUp)
			{
				// Rises by 4 per second and reaches the cap of 1 after 0.125 s of holding; once Up
				// is released, jumpKeyUp blocks further growth for this jump.
				jumpVelocity = Mathf.Min(1, jumpVelocity + Time.deltaTime * 4);
			}
			
			// Otherwise use regualar jumping 
			else if(Input.GetKeyUp(KeyCode.UpArrow))
			{
				jumpKeyUp = true;
			}
			
		}		
			
		// Just add gravity
		else
		{
			velocity += down * Time.deltaTime;
		}
		
		if(velocity.x == 0 || !controller.isGrounded) {
			if(spriteAnim)
				spriteAnim.PlayAnimation("stand");
		}
		CollisionFlags flags = controller.Move(velocity * Time.deltaTime);
		Vector3 position = transform.position;
		position.z = 0;
		transform.position = position;
		// Bumping a ceiling while rising ends the jump and removes any remaining air jumps.
		if((flags & CollisionFlags.Above) != 0 && velocity.y > 0) {
			iCanJump = 0;
			velocity = Vector3.zero;
			jumpTimer = 0;
			hangTimer = 0;
			prevTimer = 0;
			gameObject.BroadcastMessage("SquishFromTop");
		}
	}
	
	public void OnPlayerModeChanged(int mode)
	{
		if(mode == 1)
			enabled = false;
		else
			enabled = true;
	}
	
	public void OnControllerColliderHit(ControllerColliderHit hit)
	{
        string otherTag = hit.collider.gameObject.tag;
        if(otherTag == "Push")
		{
            Rigidbody body = hit.collider.attachedRigidbody;
            if(body == null || body.isKinematic)
                return ;
            // Mostly downward contact means the player is standing on the object, so it is not
            // pushed.
            if(hit.moveDirection.y < -0.3f)
                return ;
            body.velocity = new Vector3(hit.moveDirection.x, 0, 0) * pushPower;
        }
	}
}
