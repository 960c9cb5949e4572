using UnityEngine;

public class ScrollingLayer : MonoBehaviour {
public float speed;

    // Use this for initialization
    void Start()
    {
        CameraFollow cam = Camera.main.GetComponent<CameraFollow>();
        // Registered in Start, so CameraFollow must be on the main camera by then.
        cam.AddScrollingLayers(gameObject, speed);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
