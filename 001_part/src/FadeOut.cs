/*
 * After waiting delay seconds, fades the GUITexture's alpha from 1 to 0 over duration seconds,
 * then leaves it at 0.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class FadeOut : MonoBehaviour {

    public float duration = 5.0f;

    public float delay;

    private float timer = 0.0f;

    // Use this for initialization
    public virtual void Start()
    {
        StartCoroutine(StartFadeOut());
    }

    public virtual IEnumerator StartFadeOut()
    {        
        yield return new WaitForSeconds(delay);

        // A zero duration skips the loop, which avoids dividing by zero below, and the alpha goes
        // straight to 0.
        if (duration == 0)
            timer = 1;

        while (timer < 1)
        {
            float val = Mathf.Lerp(1, 0, timer);
            Color color = gameObject.guiTexture.color;
            color.a = val;
            gameObject.guiTexture.color = color;
            // With duration 5, about 5 seconds of frames take the timer from 0 to 1.
            timer += Time.deltaTime / duration;
            yield return null;

        }

        Color finalColor = gameObject.guiTexture.color;
        finalColor.a = 0;
        gameObject.guiTexture.color = finalColor;

    }


}
