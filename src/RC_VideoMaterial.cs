/*
 * Plays a MovieTexture taken from this object's Renderer or UI Image material, with its sound
 * through an AudioSource added in Start. Start copies the inspector settings onto the texture and
 * audio, may set the material's _Gamma, and plays if autoPlay is on. Play, Pause and Stop drive
 * the texture and the audio together and raise the matching events, while Update judges
 * completion. The query methods read the texture, except CurrentTime, which reads the audio.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class RC_VideoMaterial : MonoBehaviour {

	public FilterMode filterMode;
	public bool muteAudio;

	[Header ("Events")]
	public UnityEvent onVideoPlay;
	public UnityEvent onVideoStop;
	public UnityEvent onVideoComplete;

	AudioSource _audioSource;
	Material _videoMaterial;
	MovieTexture _tex;
	
	[Header ("Video Settings")]
	public bool autoPlay = true;
	public bool loop = true;
	public bool autoAdjustGamma = true;

	[Header ("Audio Settings")]
	public float volume = 1.0f;

	float GAMMA_OSX = 1.8f; // This is needed to cancel out the lighting that OS X applies for when gamma is set as linear rendering. PC doesn't need this correcting.

	// Use this for initialization
	void Start () {
		_videoMaterial = GetVideoMaterial();
		// The material's main texture must be a MovieTexture for this cast to succeed.
		_tex = (MovieTexture) _videoMaterial.mainTexture;
		_tex.filterMode = filterMode;
		_tex.loop = loop;

		_audioSource = gameObject.AddComponent<AudioSource>();
		_audioSource.playOnAwake = autoPlay;
		// The audio comes from the movie's own clip, so the audio clock matches the video it
		// belongs to.
		_audioSource.clip = _tex.audioClip;
		_audioSource.loop = loop;
		_audioSource.mute = muteAudio;
		_audioSource.volume = volume;

		if(autoAdjustGamma)
		    _videoMaterial.SetFloat("_Gamma", GAMMA_OSX);

		if(autoPlay)
			Play();
	}
	
	private Material GetVideoMaterial(){

		Renderer myRenderer = GetComponent<Renderer>();
		// The Renderer is checked before the Image, so an object with both uses the Renderer's
		// material.
		if(myRenderer){
			return myRenderer.material;
		}

		Image myImage = GetComponent<Image>();
		if(myImage){
			return myImage.material;
		}

		Debug.LogError("Could not find Video Material. Gameobject does not have a Renderer or Image component.");
		return null;
	}

	/// <summary>
	/// Completion is judged by the audio clock. When it reaches the clip length, onVideoComplete
	/// fires, and a looping movie's audio is rewound.
	/// </summary>
	public void Update(){
		if(_audioSource != null){
			if(_audioSource.isPlaying){
				if(_audioSource.time >= _audioSource.clip.length){
					if(loop)
						_audioSource.time = 0;
					if(onVideoComplete != null){
						onVideoComplete.Invoke();
					}
				} 
			}

		}
	}


	public void Play(){
		// A second Play while the movie runs neither restarts the audio nor raises onVideoPlay
		// again.
		if(!_tex.isPlaying){

			_tex.Play();
			if(_audioSource != null)
				_audioSource.Play();
			if(onVideoPlay != null){
				onVideoPlay.Invoke();
			}
		}
	}
	
	public void Pause(){
		if(_tex.isPlaying)
			_tex.Pause();
		// The audio is paused even when the texture was not playing.
		if(_audioSource != null)
			_audioSource.Pause();
	}

	public void Stop(){
		// onVideoStop is raised on every call, whether or not anything was playing.
		_tex.Stop();
		if(_audioSource != null)
			_audioSource.Stop();
		if(onVideoStop != null){
			onVideoStop.Invoke();
		} 
	}

	public bool IsPlaying(){
		return (_tex.isPlaying);
	}

	public float CurrentTime(){
		// Before Start has added the AudioSource, this reports 0.
		if(_audioSource != null)
			return _audioSource.time;
		return 0;
	}

	public float Duration(){
		return (_tex.duration);
	}

	public float Width(){
		return (_tex.width);
	}

	public float Height(){
		return (_tex.height);
	}

	public bool HasAudioClip(){
		return (_tex.audioClip != null);
	}

	public AudioClip AudioClip(){
		return (_tex.audioClip);
	}

}
