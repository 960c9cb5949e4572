using UnityEngine;
using System.Collections;

[System.Serializable]
public class Squish : MonoBehaviour {
	private int triggerIndex = 0;
	private Vector3 origScale;

	public void Awake()
	{
		origScale = gameObject.transform.localScale;
	}
	
	// Squish from side, called when player jump
	public void SquishFromSide() {
		StartCoroutine(TriggerSquish(0));
	}
	
	// Squish from top, called when player hit the bottom on pokadoll while jumping
	public void SquishFromTop() {
		StartCoroutine(TriggerSquish(1));
	}
	
	// Squish from bottom, called when player hit top of pokadoll while jumping
	public void SquishFromBottom() {
		StartCoroutine(TriggerSquish(2));
	}
	
	public IEnumerator TriggerSquish(int mode) {
		// Each new squish takes a fresh index; older running coroutines see it changed and stop,
		// so only the latest squish drives the scale.
		int index = ++triggerIndex;
		Vector3 targetScale = origScale;
		
		if(mode == 0) {
			targetScale.x *= 0.7f;
			targetScale.y *= 1.3f;
		} else if(mode == 1 || mode == 2) {
			targetScale.x *= 1.1f;
			// Modes 1 and 2 share the same flatten; any other mode keeps the target equal to the
			// original scale.
			targetScale.y *= 0.9f;
		}
		
		float timer = 0;
		while(index == triggerIndex && timer <= 1) 
		{ 
			// Each half lasts about 1/8 second; timer can pass 1 slightly, which Lerp clamps.
			timer += Time.deltaTime * 8;
			Vector3 scale = gameObject.transform.localScale;
			scale.x = Mathf.Lerp(origScale.x, targetScale.x, timer);
			scale.y = Mathf.Lerp(origScale.y, targetScale.y, timer);
			gameObject.transform.localScale = scale;
			yield return null;
		}
		
		timer = 0;
		while(index == triggerIndex && timer <= 1) 
		{ 
			timer += Time.deltaTime * 8;
			Vector3 scale = gameObject.transform.localScale;
			scale.x = Mathf.Lerp(targetScale.x, origScale.x, timer);
			scale.y = Mathf.Lerp(targetScale.y, origScale.y, timer);
			gameObject.transform.localScale = scale;
			yield return null;
		}
	}
}
