/*
 * Gives the renderer's material a random color with any hue and with saturation and brightness
 * drawn from the set ranges, then removes itself.
 */
using UnityEngine;

public class RC_RandomMaterialColor : MonoBehaviour {

	[Range (0, 1)]
	public float saturationMin = 1f;
	[Range (0, 1)]
	public float saturationMax = 1f;

	[Range (0, 1)]
	public float brightnessMin = 1f;
	[Range (0, 1)]
	public float brightnessMax = 1f;

	void Start () {
		Renderer rend = GetComponent<Renderer>();
		if(rend){
			HSBColor color = new HSBColor(Random.Range(0f,1f), Random.Range(saturationMin, saturationMax), Random.Range(brightnessMin, brightnessMax));
			rend.material.color = color.ToColor();
		}

		Destroy (this);
	}
}
