/*
 * Each frame copies the parent's local x rotation into this object's local z rotation.
 */
using UnityEngine;

[System.Serializable]
public class StarRotate : MonoBehaviour {

	public void Update () {
		Vector3 euler = transform.localRotation.eulerAngles;
		euler.z = transform.parent.localRotation.eulerAngles.x;
		transform.localRotation = Quaternion.Euler(euler);
	}
}
