/*
 * Runs the title screen. The first Space press plays a sound, broadcasts AddRandomVelocity, waits
 * three seconds and loads Level1. Right swaps the how-to-play panel for the credits.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Title : MonoBehaviour {

	private bool isStart = false;
	
	public GameObject Credits;
	public GameObject HowToPlay;
	
	public void Update() {
		if(isStart == false && Input.GetKeyUp("space")) {
			isStart = true;
			Camera.main.SendMessage("PlaySound", "Death");
			StartCoroutine(StartGame());
		} 
		
		if(Credits.active == false && Input.GetKeyUp("right")) {
			Credits.SetActiveRecursively(true);
			HowToPlay.SetActiveRecursively(false);
		}
	}
	
	public IEnumerator StartGame() {
		gameObject.BroadcastMessage("AddRandomVelocity");
		yield return new WaitForSeconds(3);
		Application.LoadLevel("Level1");
	}
}
