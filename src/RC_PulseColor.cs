/*
 * Pulses the emission color of every material on the renderer between two variants of its starting
 * emission that differ only in hue, saturation or brightness, set to pulseMin and pulseMax. Start
 * precomputes the endpoints for each material. Update runs whichever of PulseColorDown or
 * PulseColorUp the Pulse delegate holds, and each one hands over to the other when its phase ends.
 * OnDestroy restores the original emission colors.
 */
using UnityEngine;

[RequireComponent (typeof(Renderer))]
public class RC_PulseColor : MonoBehaviour {

	public enum ColorValueType { Emission };
	public enum HSBValueType { Hue, Saturation, Brightness };

	public ColorValueType shaderValue;

	public HSBValueType pulseTarget = HSBValueType.Brightness;

	public float pulseMin = 2;
	public float pulseMax = 3;

	[Tooltip("Time in seconds")]
	public float pulseDuration = 1f;

	private Renderer _renderer;
	private Color[] _origColors;
	private Color[] _minColor;
	private Color[] _maxColor;
	private float _time = 0;

	public PulseMethod Pulse;

	void Start () {

		_renderer = GetComponent<Renderer>();

		
		_origColors = new Color[_renderer.materials.Length];
		_minColor = new Color[_renderer.materials.Length];
		_maxColor = new Color[_renderer.materials.Length];

		for(int i = 0; i < _renderer.materials.Length; i++){
			// The other two components stay as read from the starting emission, so only
			// pulseTarget varies.
			Color inColor = _renderer.materials[i].GetColor("_EmissionColor");
			HSBColor minColor = HSBColor.FromColor(inColor);
			HSBColor maxColor = HSBColor.FromColor(inColor);
			
			if(pulseTarget == HSBValueType.Brightness){
				minColor.b = pulseMin;
				maxColor.b = pulseMax;
			} else if(pulseTarget == HSBValueType.Saturation){
				minColor.s = pulseMin;
				maxColor.s = pulseMax;
			} else if(pulseTarget == HSBValueType.Hue){
				minColor.h = pulseMin;
				maxColor.h = pulseMax;
			}
						
			_origColors[i] = inColor;
			_minColor[i] = minColor.ToColor();
			_maxColor[i] = maxColor.ToColor();

		}


	}

	void Update(){
		Pulse();
	}

	// Use this for initialization
	void Awake () {
		Pulse = PulseColorDown;
	}

	void OnDestroy(){
		for(int i = 0; i < _renderer.materials.Length; i++){
			_renderer.materials[i].SetColor("_EmissionColor", _origColors[i]);
		}
	}

	void PulseColorDown()
	{
		for(int i = 0; i < _renderer.materials.Length; i++){
			// Lerp runs from max to min as _time climbs from 0 to 1.
			_renderer.materials[i].SetColor("_EmissionColor", Color.Lerp(_maxColor[i], _minColor[i], _time));
		}

		// Each phase lasts about pulseDuration seconds: with 1 second at 60 frames per second,
		// _time grows about 0.0167 per frame and passes 1 after about 60 frames, so a full cycle
		// takes twice pulseDuration.
		_time += Time.deltaTime/pulseDuration;
		if(_time > 1f){
			// Any overshoot past 1 is dropped, and the other phase starts from its own beginning.
			_time = 0;
			Pulse = PulseColorUp;
		}
	}

	void PulseColorUp()
	{
		for(int i = 0; i < _renderer.materials.Length; i++){
			_renderer.materials[i].SetColor("_EmissionColor", Color.Lerp(_minColor[i], _maxColor[i], _time));
		}

		_time += Time.deltaTime/pulseDuration;
		if(_time > 1f){
			_time = 0;
			Pulse = PulseColorDown;
		}
	}

	public delegate void PulseMethod();

}
