/*
 * Loads the scene named levelname once time seconds have passed after Start.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class LoadLevelAfter : MonoBehaviour {

    public string levelname = string.Empty;
    public int time = 0;

    public virtual void Start()
    {
        StartCoroutine(RunTimer());
    }

    public virtual IEnumerator RunTimer()
    {        
        // time is a whole number of seconds, so 0 loads the scene on the next frame.
        yield return new WaitForSeconds(time);
        Application.LoadLevel(levelname);
    }
}
