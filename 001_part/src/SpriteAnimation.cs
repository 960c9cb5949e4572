using UnityEngine;

[System.Serializable]
public class SpriteAnimation : MonoBehaviour {

	[System.Serializable]
	public class Clip {
		public string name;
		public Texture2D[] frames;
	}

	// Named animations, each a list of frames shown in turn on the renderer's material.
	public Clip[] animations;
	public float frameRate = 10;

	private Clip current;
	private float timer;

	// Asking again for the animation that is playing keeps it running from its current frame.
	public void PlayAnimation(string name) {
		if(current != null && current.name == name)
			return;
		foreach(Clip clip in animations) {
			if(clip.name == name) {
				current = clip;
				timer = 0;
			}
		}
	}

	public void Update() {
		if(current == null || current.frames.Length == 0)
			return;
		int frame = (int)(timer * frameRate) % current.frames.Length;
		renderer.material.mainTexture = current.frames[frame];
		timer += Time.deltaTime;
	}
}
