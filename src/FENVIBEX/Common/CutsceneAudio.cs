/*
 * Wraps the AudioSource on the same GameObject for cutscene playback. It fetches the source
 * lazily, so Stop, Play and LoadCutsceneAudio also work when called before Start; without a source
 * they only update the flag.
 */
using UnityEngine;

namespace FENVIBEX.Common {
public class CutsceneAudio : MonoBehaviour 
{
	// Variables
	
	private AudioSource _audioSource = null;

	/// <summary>
	/// Reflects the last Play or Stop call, not whether the source is still sounding.
	/// </summary>
	private bool _isPlaying = false;
	public bool IsPlaying { get { return _isPlaying; } }
	
	private bool _isInitialized = false;


	// Creation / Destruction.
	
	void Start()
	{
		if (!_isInitialized) {
			Initialize();
		}
	}

	void OnDestroy()
	{
		Unload();
	}
	
	
	// Primary Functions.
	
	public void Stop()
	{
		if (!_isInitialized) {
			Initialize();
		}
		
		if (_audioSource != null) {
			_audioSource.Stop();
		}
		
		_isPlaying = false;		
	}
	
	public void LoadCutsceneAudio(AudioClip clip)
	{
		if (!_isInitialized) {
			Initialize();
		}
		
		if (_audioSource != null) {
			_audioSource.clip = clip;
		}
	}
	
	public void Play()
	{
		if (!_isInitialized) {
			Initialize();
		}
		
		if (_audioSource != null) {
			_audioSource.Play();
		}

		_isPlaying = true;
	}
	
	public void Unload()
	{
		if (_audioSource != null) {
			_audioSource.clip = null;
		}
	}
	
	
	// Helper Functions.
	
	private void Initialize() 
	{
		if (_isInitialized) {
			return;
		}
		
		_audioSource = this.GetComponent<AudioSource>();

		_isInitialized = true;
	}
}
}
