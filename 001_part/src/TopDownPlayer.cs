/*
 * Each frame this turns arrow-key input into a fresh velocity, moves the CharacterController by
 * it, clamps the resulting position to a fixed box and then hands the position and right vector to
 * Shoot.UpdateShot. Game over and player-mode messages switch the component off or on, which stops
 * that per-frame loop.
 */
using System;
using UnityEngine;

[Serializable]
public class TopDownPlayer : MonoBehaviour
{
	public Vector3 velocity = Vector3.zero;

	public float moveSpeed = 240f;

	private CharacterController controller;

	private Shoot shoot;

	public virtual void Start()
	{
		controller = (CharacterController)GetComponent(typeof(CharacterController));
		shoot = (Shoot)GetComponent(typeof(Shoot));
	}

	public virtual void Update()
	{
		// Reset every frame, so movement stops as soon as keys are released. Up/Down drive x and
		// Left/Right drive z; if both keys of a pair are held, the later check wins, so Down and
		// Right override.
		velocity = Vector3.zero;
		if (Input.GetKey(KeyCode.UpArrow))
		{
			velocity.x = moveSpeed;
		}
		if (Input.GetKey(KeyCode.DownArrow))
		{
			velocity.x = -moveSpeed;
		}
		if (Input.GetKey(KeyCode.LeftArrow))
		{
			velocity.z = moveSpeed;
		}
		if (Input.GetKey(KeyCode.RightArrow))
		{
			velocity.z = -moveSpeed;
		}
		// At 240 units per second and a 0.016 s frame, this moves 3.84 units.
		controller.Move(velocity * Time.deltaTime);
		// Clamps x to [-120, 60] and z to [-120, 120] after the move.
		if (transform.position.x > 60f)
		{
			Vector3 position = transform.position;
			position.x = 60f;
			transform.position = position;
		}
		else if (transform.position.x < -120f)
		{
			Vector3 position = transform.position;
			position.x = -120f;
			transform.position = position;
		}
		if (transform.position.z > 120f)
		{
			Vector3 position = transform.position;
			position.z = 120f;
			transform.position = position;
		}
		else if (transform.position.z < -120f)
		{
			Vector3 position = transform.position;
			position.z = -120f;
			transform.position = position;
		}
		shoot.UpdateShot(transform.position, transform.right);
	}

	public virtual void OnGameOver()
	{
		enabled = false;
	}

	/// <summary>
	/// Mode 0 disables this component; any other value enables it.
	/// </summary>
	public virtual void OnPlayerModeChanged(int mode)
	{
		if (mode == 0)
		{
			enabled = false;
		}
		else
		{
			enabled = true;
		}
	}
}
