/*
 * Animates a decorative background star. Init scatters it at a random spot, size and colour, and
 * Update scrolls it left, wrapping it back to the right edge with a fresh Init. A random bit mask
 * picks which extra effects it runs: spin, pulsing size, or colour cycling.
 */
using UnityEngine;

[System.Serializable]
public class Star : MonoBehaviour {
	
	public Renderer[] renderers;
	
	public int type = 0; // 0 = side, 1 = forward
	private int mode;
	private Color[] colors;
	
	private float animTimer = 0;
	private int dir = 2;
	private float speed;
	
	public void Start()
	{
		colors = new Color[] { Color.red, Color.white, Color.cyan, Color.gray, Color.grey, Color.magenta, Color.yellow };
		Init();
	}	
	
	public void Init() {
		Vector3 position = transform.localPosition;
		if(type == 0) {
			// Integer Random.Range excludes the maximum, so coordinates fall in -120 to 119.
			position.x = Random.Range(-120, 120);
			position.y = Random.Range(-120, 120);
		} else {
			position.x = Random.Range(-120, 120);
			position.z = Random.Range(-120, 120);
		}
		transform.localPosition = position;
		
		Vector3 scale = transform.localScale;
		scale.z = Random.Range(0.5f, 1.5f);
		scale.y = scale.z;
		scale.x = scale.y;
		transform.localScale = scale;
		
		renderers[0].material.color = colors[Random.Range(0, colors.Length)];
		renderers[1].material.color = colors[Random.Range(0, colors.Length)];
		SetAlpha(renderers[0], 0.5f);
		SetAlpha(renderers[1], 0.5f);
		// Values 1 to 6 act as flags: bit 1 spins, bit 2 pulses and bit 4 recolours. For example,
		// 5 spins and recolours, and all three never combine.
		mode = Random.Range(1, 7);
		
		// Speed is fixed from the starting size, so bigger stars drift faster; scale 1 moves 100
		// units per second.
		speed = transform.localScale.x;
	}
	
	private void SetAlpha(Renderer target, float alpha) {
		Color color = target.material.color;
		color.a = alpha;
		target.material.color = color;
	}
	
	public void Update() {
		Vector3 position = transform.localPosition;
		position.x = position.x - speed * Time.deltaTime * 100;
		transform.localPosition = position;
		
		if(transform.localPosition.x < -150) {
			Init();
			position = transform.localPosition;
			position.x = 150;
			transform.localPosition = position;
		}
		
		if((mode & 1) != 0) {
			Vector3 euler = transform.localRotation.eulerAngles;
			if(type == 0) {
				euler.z = euler.z + Time.deltaTime * 360;
			}
			
			else {
				euler.y = euler.y + Time.deltaTime * 360;
			}
			transform.localRotation = Quaternion.Euler(euler);
		}
		
		if((mode & 2) != 0) {
			Vector3 scale = transform.localScale;
			// Size changes by 2 per second and reverses past 1.5 or below 0.5.
			scale.x += Time.deltaTime * dir;
			scale.y += Time.deltaTime * dir;
			scale.z += Time.deltaTime * dir;
			transform.localScale = scale;
			if(dir > 0)
			if(transform.localScale.x > 1.5f) {
				dir *= -1;
			}
			
			if(dir < 0)
			if(transform.localScale.x < 0.5f) {
				dir *= -1;
			}
		}
		
		if((mode &4) != 0) {
			animTimer += Time.deltaTime;
			if(animTimer > 0.6f) {
				renderers[0].material.color = colors[Random.Range(0, colors.Length)];
				renderers[1].material.color = colors[Random.Range(0, colors.Length)];
				SetAlpha(renderers[0], 0.5f);
				SetAlpha(renderers[1], 0.5f);
				animTimer = 0;
			}
		}
		
	} 
}
