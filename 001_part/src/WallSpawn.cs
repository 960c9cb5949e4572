/*
 * Every 20 seconds this spawns a row of 3 to 7 walls as children, spaced 16 units apart along z in
 * mode 0 and along y otherwise. After 60 seconds, each row has a one-in-two chance of being an
 * enemy row.
 */
using System;
using UnityEngine;

[Serializable]
public class WallSpawn : MonoBehaviour
{
	public GameObject wallPrefab;

	private float timer;

	private float totalTimer;

	private CameraRotate camRot;

	public virtual void Start()
	{
		camRot = (CameraRotate)Camera.main.GetComponent(typeof(CameraRotate));
	}

	public virtual void Update()
	{
		timer += Time.deltaTime;
		totalTimer += Time.deltaTime;
		if (timer > 20f)
		{
			// The integer upper bound is exclusive, so counts run 3 to 7 and startPos.x runs -50
			// to -11.
			int count = UnityEngine.Random.Range(3, 8);
			int mode = camRot.GetCurrentMode();
			Vector3 startPos = new Vector3(UnityEngine.Random.Range(-50, -10), UnityEngine.Random.Range(-80, 80), UnityEngine.Random.Range(-80, 80));
			Color color = Color.blue;
			string wallTag = "PlayerWall";
			if (totalTimer > 60f && UnityEngine.Random.Range(0, 10) < 5)
			{
				color = new Color(0.52f, 0f, 0.7f);
				wallTag = "EnemyWall";
				startPos.x = -startPos.x;
				// Enemy rows use the other mode: 0 becomes 1, and 1 wraps to 0.
				mode++;
				if (mode > 1)
				{
					mode = 0;
				}
			}
			for (int i = 0; i < count; i++)
			{
				GameObject wall = Instantiate(wallPrefab) as GameObject;
				wall.transform.parent = transform;
				if (mode == 0)
				{
					wall.transform.position = startPos + new Vector3(0f, 0f, 16 * i);
				}
				else
				{
					wall.transform.position = startPos + new Vector3(0f, 16 * i, 0f);
				}
				wall.tag = wallTag;
				// Sent before the wall's Start runs, so Start applies this color through
				// SetMatColor.
				wall.SendMessage("SetWallColor", color);
			}
			// Reset to zero, so any time past 20 seconds is dropped.
			timer = 0f;
		}
	}
}
