/*
 * Moves a free-flying ship in four directions at moveSpeed and clamps it to a fixed box. Each
 * frame it passes its position and facing to Shoot, so the ship fires on Shoot's delay. Game over
 * or mode 1 disables it.
 */
using UnityEngine;

[System.Serializable]
public class SidePlayer : MonoBehaviour {
	
	public Vector3 velocity = Vector3.zero;                // The current velocity of the player
	public float moveSpeed = 240;
	
	private CharacterController controller;
	private Shoot shoot;
	
	public void Start () {
		
		controller = GetComponent<CharacterController>();
		shoot = GetComponent<Shoot>();

	}

	public void Update () {
		
		// Velocity is rebuilt from the keys every frame, so releasing all arrows stops the ship at
		// once; for opposing keys the later check (Left, Down) wins.
		velocity = Vector3.zero;
		
		if(Input.GetKey(KeyCode.RightArrow)) {
			velocity.x = moveSpeed;
		}
		
		if(Input.GetKey(KeyCode.LeftArrow)) {
			velocity.x = -moveSpeed;
		}
		
		if(Input.GetKey(KeyCode.UpArrow)) {
			velocity.y = moveSpeed;
		}
		
		if(Input.GetKey(KeyCode.DownArrow)) {
			velocity.y = -moveSpeed;
		}
		
		controller.Move(velocity * Time.deltaTime);
		
		Vector3 position = transform.position;
		// The box spans x from -120 to 60 and y from -120 to 120, enforced after the move.
		if(position.x > 60) {
			position.x = 60;
			transform.position = position;
		}
		else if(position.x < -120) {
			position.x = -120;
			transform.position = position;
		}
		
		position = transform.position;
		if(position.y > 120) {
			position.y = 120;
			transform.position = position;
		}
		else if(position.y < -120) {
			position.y = -120;
			transform.position = position;
		}
		
		shoot.UpdateShot(transform.position, transform.right);
	}
	
	public void OnGameOver() {
		enabled = false;
	}
	
	public void OnPlayerModeChanged(int mode) {
		if(mode == 1)
			enabled = false;
		else
			enabled = true;
	}
}
