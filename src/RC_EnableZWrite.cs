/*
 * Turns on depth writing in this renderer's material instance, then removes itself.
 */
using UnityEngine;

[RequireComponent (typeof(Renderer))]
public class RC_EnableZWrite : MonoBehaviour {

	void Start () {
		Material mat = GetComponent<Renderer>().material;
		mat.SetInt("_ZWrite", 1);
		Destroy(this);
	}

}
