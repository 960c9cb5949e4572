/*
 * Attaches this object's parent to any object named "Platform" that it enters, and detaches it to
 * the scene root on leaving, so it rides moving platforms.
 */
using UnityEngine;

public class PlatformTrigger : MonoBehaviour {


    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.name == "Platform")
        {
            gameObject.transform.parent.transform.parent = other.transform;
        }
    }
    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.name == "Platform")
        {
            gameObject.transform.parent.transform.parent = null;
        }
    }
}
