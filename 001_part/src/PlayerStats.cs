/*
 * Tracks the player's health, score and saved best score, and draws either the HUD or a game-over
 * screen. Hits and kills arrive as messages. A hit costs one health and starts a three-second
 * blinking invincibility that Update runs. The last hit broadcasts game over and fires a burst of
 * bullets through Shoot.
 */
using UnityEngine;

[System.Serializable]
public class PlayerStats : MonoBehaviour {
	
	// Number of hits player can take
	public int health = 10;
	
	public GUIStyle style;
	public int score;
	public int best;
	
	private Texture2D healthIcon;
	private float hitCoolDown;	// The amount of time player become invincible after take hit
	private float blinkTimer;
	private float blink = 1;
	private Shoot shoot;
	
	private CameraRotate camRotate;

	public void Start()
	{
		// PlayerPrefs returns 0 when no high score has been saved yet.
		best = PlayerPrefs.GetInt("HighScore");
	}
	
	private bool isGameOver = false; 
	
	public void OnGUI () {
		if(isGameOver) {
			style.alignment = TextAnchor.MiddleCenter;
             GUI.color = Color.white;
             GUI.Label( new Rect( 0, 0, Screen.width, Screen.height ),
				"GAME OVER\n\nScore : " + score + "\n\nPress Space to Restart", style );
				
			if (Input.GetKeyUp("space"))
			 {
				Application.LoadLevel("Level1");
			 }
			 
			 if(score > best)
			 {
				best = score;
				// Saves whenever the current score beats the stored best while the game-over
				// screen is up.
				PlayerPrefs.SetInt("HighScore", best);
			 }
		 }
		 else {
			if(!healthIcon)
				healthIcon = (Texture2D)Resources.Load("PNG/health", typeof(Texture2D));
		 
			 GUI.DrawTexture( new Rect( 5, 5, 32, 32 ), healthIcon );
			 GUI.Label( new Rect( 40, 12, 30, 30),  health.ToString(), style );
				
			 GUI.Label(new Rect(Screen.width - 260, 12, 60, 30), "SCORE ", style);
			 GUI.Label(new Rect(Screen.width - 200, 12, 200, 30), score.ToString(), style);
			
			 GUI.Label(new Rect(Screen.width - 260, 42, 60, 30), "BEST " , style);
			 GUI.Label(new Rect(Screen.width - 200, 42, 200, 30),  best.ToString(), style);
			
			 if(!shoot) 
				shoot = GetComponent<Shoot>();
				
			 // camRotate is only looked up here, so OnHit relies on at least one HUD draw having
			 // happened first.
			 if(!camRotate) 
				camRotate = Camera.main.GetComponent<CameraRotate>();
		 }
	}
	
	public void Update() {
		if(hitCoolDown > 0) { 
			blinkTimer += Time.deltaTime;
			// Alpha flips between 0 and 1 about every 0.1 s, making the player blink through
			// SetMatColor.
			if(blinkTimer > 0.1f) { 
				blinkTimer = 0;
				if(blink == 1)
					blink = 0;
				else
					blink = 1;
				gameObject.BroadcastMessage("SetMatColor", new Color(1, 1, 1, blink));
			}
			hitCoolDown -= Time.deltaTime;
			if(hitCoolDown < 0)
			{
				hitCoolDown = 0;
				gameObject.BroadcastMessage("SetMatColor", Color.white);
			}
		}
	}
	
	public void OnKill(int type) {
		score += 100;
		score += type * 300;
		// For example, a type 1 kill at 7 health scores 100 + 300 + 30 = 430.
		score += (10 - health) * 10; // If player is hurt, he'll earn more scores
	}
	 
	// When player is hit
	public void OnHit () { 	
 		// Return if player is dead
 		// Return if player is still invincible from being hit recently, prevent the death by consecutive laser hits
		if(health == 0 || hitCoolDown > 0 || camRotate.IsRotating())
			return; 
		
		Camera.main.SendMessage("PlaySound", "Hit");
			
		camRotate.StartCoroutine(camRotate.Shake());
		health--;
		
		// Player is dead
		if(health == 0) { 
			 gameObject.BroadcastMessage("OnGameOver");
	 		 gameObject.BroadcastMessage("SetMatColor", Color.clear);
			 
			 camRotate.OnGameOver();
			 Camera.main.SendMessage("PlaySound", "Death");

				 
				 // Fires 24 bullets spaced 15 degrees apart; EulerAngles takes radians, hence the
				 // conversion.
				 for(int i = 0; i < 360 ; i += 15) {
					Vector3 tempDir;
					
					// Bullet mode 0 spreads the ring around the z axis, and any other mode spreads
					// it around the y axis.
					if(shoot.GetCurrentBulletMode() == 0) 
						tempDir = Quaternion.EulerAngles(0, 0, i * Mathf.Deg2Rad) * transform.right;
					else
						tempDir = Quaternion.EulerAngles(0, i * Mathf.Deg2Rad, 0) * transform.right;
					shoot.OnShoot(transform.position, tempDir, 50, 2.5f, null);
				 }
				 
			
			isGameOver = true;
		} else
		{
			hitCoolDown = 3;
		}
	} 
}
