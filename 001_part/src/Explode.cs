/*
 * Grows an effect from nothing to 1.5 times its size over about 1/3 s, then destroys it.
 */
using UnityEngine;

[System.Serializable]
public class Explode : MonoBehaviour {

    private float timer = 0;
	
	// Update is called once per frame
	public virtual void Update () {

        timer += Time.deltaTime * 3;
        float scale = Mathf.Lerp(0, 1.5f, timer);
        Vector3 localScale = transform.localScale;
        localScale.z =
            localScale.y =
            localScale.x = scale;
        transform.localScale = localScale;

        // Lerp clamps t, so the last frame shows the full 1.5 scale before the object is removed.
        if (timer >= 1)
            Destroy(gameObject);
	}
}
