using UnityEngine;

[System.Serializable]
public class Shoot : MonoBehaviour {
	
	public float ShootDelay = 0.5f;	// Shooting Delay
	public float ShootVelocity;		// Bullet Velocity
	
	public Vector3 Offset;			// Where to spawn the bullet and offset shoot
	public Color color = Color.blue; // The color of bullet
	public float scale = 1;			// The scale of bullet
	
	private float timer;					// The timer
	private BulletFactory bulletFactory;	// The bullet manager class
	private int playSound;
	
	public void Start() {
		bulletFactory = GameObject.Find("BulletFactory").GetComponent<BulletFactory>();
		
		// Disabled right away; UpdateShot and OnShoot are called by other scripts, so the delay
		// timer advances only when the owner calls UpdateShot each frame.
		enabled = false; // Disable it since we don't need Update
	}
	
	public void UpdateShot(Vector3 pos, Vector3 dir) {
		// Timer to update
		timer += Time.deltaTime;
		// Determine if we have passed the delay
		if(timer >= ShootDelay) {
			// Shoot
			OnShoot(pos, dir, ShootVelocity, scale, gameObject);
			if(gameObject.CompareTag("Player") && playSound == 0)
				Camera.main.SendMessage("PlaySound", "Laser");
			timer = 0;	// Reset the timer
		}
	}
	
	// Shoot a bullet
	public void OnShoot(Vector3 pos, Vector3 dir, float speed, float bulletScale, GameObject parent) {
		
		// Without a BulletFactory in the scene, shots are silently dropped.
		if(!bulletFactory)
			return;
		
		// Get a new bullet
		Bullet b = bulletFactory.GetBullet();
		
		// Position it
		b.transform.position = pos + Offset;
		
		// Set velocity
		b.SetVelocity(speed * dir);
		
		// Set origin
		b.SetOrigin(parent);
	
		// Set the color
		b.BroadcastMessage("SetMatColor", color);
		
		// Set scale
		b.transform.localScale = new Vector3(4, 4, 4) * bulletScale;
		
		// Finally call start method
		b.Start();
	}
	
	public int GetCurrentBulletMode()
	{
		return bulletFactory.currentMode;
	}
}
