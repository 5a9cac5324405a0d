using UnityEngine;

public class CameraScript : MonoBehaviour {

	public  GameObject target;
	/// <summary>
	/// rotationSpeed is in degrees per second, because RotateAround takes degrees and the value is
	/// scaled by Time.deltaTime.
	/// </summary>
	public  float rotationSpeed = 1;
	public  bool Rotating = true;

	// Update is called once per frame
	void Update () {
		// Rotate around the y axis.
		if (Rotating)
			transform.RotateAround (target.transform.position, Vector3.up, rotationSpeed * Time.deltaTime);
	}
}
