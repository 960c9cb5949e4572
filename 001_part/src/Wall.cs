/*
 * Each frame the wall resets to its spawn position and copies one axis from the SidePlayer: z
 * while that component is enabled, y otherwise. Each hit lowers health, fades alpha and destroys
 * the wall when health reaches zero.
 */
using System;
using UnityEngine;

[Serializable]
public class Wall : MonoBehaviour
{
	public Color color;

	public int health = 20;

	private MonoBehaviour targetPlayer;

	private Vector3 realPos;

	public virtual void Start()
	{
		gameObject.SendMessage("SetMatColor", color);
		targetPlayer = GameObject.FindGameObjectWithTag("Player").GetComponent(typeof(SidePlayer)) as MonoBehaviour;
		realPos = transform.position;
	}

	public virtual void SetWallColor(Color c)
	{
		color = c;
	}

	public virtual void Update()
	{
		if (targetPlayer.enabled)
		{
			// Restoring realPos first keeps the axis not being copied at its spawn value.
			transform.position = realPos;
			float z = targetPlayer.gameObject.transform.position.z;
			Vector3 position = transform.position;
			position.z = z;
			transform.position = position;
		}
		else
		{
			transform.position = realPos;
			float y = targetPlayer.gameObject.transform.position.y;
			Vector3 position = transform.position;
			position.y = y;
			transform.position = position;
		}
	}

	public virtual void OnHit()
	{
		health--;
		// Alpha stays 1 until health drops below 10; for example, health 5 gives 0.5.
		color.a = Mathf.Min(1f, health / 10f);
		gameObject.SendMessage("SetMatColor", color);
		if (gameObject.CompareTag("EnemyWall"))
		{
			Camera.main.SendMessage("PlaySound", "WallHit");
		}
		if (health == 0)
		{
			Destroy(gameObject);
		}
	}
}
