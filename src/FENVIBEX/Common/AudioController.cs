/*
 * Plays sound effects and background music through a singleton whose static methods forward to the
 * instance stored in Initialize, and do nothing while there is no instance. Effect and loop clips
 * are looked up in two dictionaries keyed by an int: an enum id times 100 plus a random variant
 * index. Subclasses must therefore register clips under those keys with AddAudioFxClip and
 * AddAudioLoopClip. Effects play one-shot on AudioSourceFx. Background music uses two added
 * sources: a new clip fades in on the spare source while the current one fades out, and the two
 * swap roles when the fade ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace FENVIBEX.Common {
public class AudioController : SingletonBehaviour<AudioController>
{
	/// <summary>
	/// Set in Initialize; every static entry point tests it for null first, so calls made before
	/// initialization are dropped.
	/// </summary>
	protected static AudioController s_instance;
	/// <summary>
	/// Gates PlaySound, PlayAmbient and both PlayFx overloads, but PlayBG, StopBG and the volume
	/// methods ignore it.
	/// </summary>
	public static bool IsEnabled = true;

	public AudioSource AudioSourceFx;

	/// <summary>
	/// Holds the two background sources created in Initialize; after that, _currBG and _nextBG
	/// point at these two and are swapped by the cross-fade.
	/// </summary>
	protected AudioSource[] _audioSources = new AudioSource[2];

	private AudioSource _currBG;
	private AudioSource _nextBG;
	private bool _looping;
	private Coroutine _fade;

	protected float _FXVolume = 1.0f;
	protected float _BGVolume = 1.0f;
	
	protected Dictionary<int, AudioClip> _dictAudioFx;
	protected Dictionary<int, AudioClip> _dictAudioLoop;	


	public static void PlaySound(SoundID id) {
		
		if (!FENVIBEXPlayerPrefs.GetBool("PREF_SOUNDFX", true)) {
			return;
		}
		
		if (id == SoundID.SFX_NONE) {
			return;
		}
		
		if (s_instance != null && IsEnabled) {
			// The enum's description text gives the number of variants; for id 3 with description
			// "4" and Random.value 0.6 the index is 2 and the key is 302.
			int totalSFXCount = Convert.ToInt32(id.GetDescription());
			int whichSFX = (int)(UnityEngine.Random.value * totalSFXCount);
			PlayFx(((int)id * 100) + whichSFX);
		}
	}

	public static void PlayAmbient(LoopID id, bool looping = true) {

		if (s_instance != null && IsEnabled) {
			int loopAmbient = Convert.ToInt32(id.GetDescription());
			int loopAmbientID = (int)(UnityEngine.Random.value * loopAmbient);

			PlayBG(((int)id * 100) + loopAmbientID, looping);
		}
	}

	public static bool IsBGPlaying { 
		get { 
			return s_instance != null && s_instance._currBG != null && s_instance._currBG.isPlaying; 
		} 
	}

	
	public static bool IsBGLooping { 
		get {
			return s_instance != null && s_instance._looping;
		} 
	}

	
	public static void SetBGVolume(float volume) {
		if (s_instance != null) {
			s_instance.ImplSetBGVolume(volume);
		}
	}
	
	public static void FXVolumeUp() {
		if (s_instance != null) {
			s_instance.ImplFXVolumeUp();
		}
	}
	
	public static void FXVolumeDown() {
		if (s_instance != null) {
			s_instance.ImplFXVolumeDown();
		}
	}
	
	public static void PlayFx(int id) {
		if (s_instance != null && IsEnabled) {
			s_instance.ImplPlayFx(id);
		}
	}

	public static void PlayFx(AudioClip clip) {
		if (s_instance != null && IsEnabled) {
			s_instance.ImplPlayFx(clip);
		}
	}


	public static void PlayBG(int id, bool looping) {
		if (s_instance != null) {
			s_instance.ImplPlayBG(id, looping);
		}
	}
	
	public static void PlayBG(AudioClip clip, bool looping) {
		if (s_instance != null) {
			s_instance.ImplPlayBG(clip, looping);
		}
	}
	
	public static void StopBG() {
		if (s_instance != null) {
			s_instance.ImplStopBG();
		}
	}
	
	public static void BGVolumeUp() {
		if (s_instance != null) {
			s_instance.ImplBGVolumeUp();
		}
	}
	
	public static void BGVolumeDown() {
		if (s_instance != null) {
			s_instance.ImplBGVolumeDown();
		}
	}

	#region Boilerplate
	protected override void Initialize()
	{
		s_instance = this;
		
		_dictAudioFx = new Dictionary<int, AudioClip>(64);
		_dictAudioLoop = new Dictionary<int, AudioClip>(32);

		if(_audioSources != null) {
			// Both sources start out looping; ImplPlayBG overwrites loop with the caller's flag
			// when it starts a clip.
			for(int i = 0; i < 2; i++) {
				_audioSources[i] = gameObject.AddComponent<AudioSource>();
				_audioSources[i].loop = true;
			}
		}
		
		_currBG = _audioSources[0];
		_nextBG = _audioSources[1];
		
	}	
	
	protected override void Shutdown() {
		base.Shutdown();
	}

	protected void AddAudioFxClip(int uid, AudioClip clip) {
		
		if (clip == null) {
			return;
		}
		
		if (_dictAudioFx != null) {			
			// A second registration under the same key replaces the earlier clip instead of
			// throwing.
			if (_dictAudioFx.ContainsKey(uid)) {
				_dictAudioFx[uid] = clip;
			} else {
				_dictAudioFx.Add(uid, clip);
			}			
		}
	}

	private void ImplFXVolumeUp() {
		// Steps of 0.05 clamped at 1, so about twenty presses go from silent to full volume.
		_FXVolume += 0.05f;
		if (_FXVolume > 1.0f) {
			_FXVolume = 1.0f;
		}
		
		if (AudioSourceFx != null) {
			AudioSourceFx.volume = _FXVolume;
		}
	}
	
	private void ImplFXVolumeDown() {
		_FXVolume -= 0.05f;
		if (_FXVolume < 0.0f) {
			_FXVolume = 0.0f;
		}
		
		if (AudioSourceFx != null) {
			AudioSourceFx.volume = _FXVolume;
		}
	}
	
	private void ImplPlayFx(int id) {

		if (AudioSourceFx == null) {
			return;
		}
		
		if (_dictAudioFx == null) {
			return;
		}

		if(_dictAudioFx.ContainsKey(id)) {
			AudioClip clip = _dictAudioFx[id];
			if (clip == null) {
				return;
			}			
			AudioSourceFx.PlayOneShot(clip);
			
		}
	}

	private void ImplPlayFx(AudioClip clip) {

		if (clip == null) {
			return;
		}
		
		if (AudioSourceFx == null) {
			return;
		}

		// Clips passed directly honour the sound-effects preference here, as PlaySound does for
		// enum ids.
		if (!FENVIBEXPlayerPrefs.GetBool("PREF_SOUNDFX", true)) {
			return;
		}

		AudioSourceFx.PlayOneShot(clip);
	}

	protected void AddAudioLoopClip(int uid, AudioClip clip) {
		
		if (clip == null) {
			return;
		}
		
		if (_dictAudioLoop != null) {			
			if (_dictAudioLoop.ContainsKey(uid)) {
				_dictAudioLoop[uid] = clip;
			} else {
				_dictAudioLoop.Add(uid, clip);
			}			
		}
	}
	
	private void ImplSetBGVolume(float volume) {
		// The stored value is also the target that CrossFade raises the incoming source to.
		volume = Mathf.Clamp(volume, 0.0f, 1.0f);
		_BGVolume = volume;
		_currBG.volume = _BGVolume;
		_nextBG.volume = _BGVolume;
	}
	
	private void ImplBGVolumeUp() {
		_BGVolume += 0.05f;
		if (_BGVolume > 1.0f) {
			_BGVolume = 1.0f;
		}
		
		_audioSources[0].volume = _BGVolume;
		_audioSources[1].volume = _BGVolume;
	}
	
	private void ImplBGVolumeDown() {
		_BGVolume -= 0.05f;
		if (_BGVolume < 0.0f) {
			_BGVolume = 0.0f;
		}
		
		_audioSources[0].volume = _BGVolume;
		_audioSources[1].volume = _BGVolume;
	}


	
	private void ImplPlayBG(int id, bool looping) {

		if (_dictAudioLoop == null) {
			return;
		}
		
		// An id with no registered clip is ignored without any error.
		if(_dictAudioLoop.ContainsKey(id)) {
			AudioClip clip = _dictAudioLoop[id];
			
			if (clip == null) {
				return;
			}
			
			ImplPlayBG(clip, looping);
		}
	}

	/// <summary>
	/// If nothing is playing, the clip starts at once and the looping flag is applied. Otherwise it
	/// fades in on the spare source, which takes the requested looping flag.
	/// </summary>
	private void ImplPlayBG(AudioClip clip, bool looping) {
		
		if (!_currBG.isPlaying && !_nextBG.isPlaying) {
			_currBG.clip = clip;
			_currBG.Play();
			
			_looping = looping;
			_currBG.loop = _looping;
		} else {
			// A fade is still running: the half-faded-in source becomes current and the old one is
			// stopped. The new clip then takes the freed source, and the restarted CrossFade fades
			// the current one down from whatever volume it had reached.
			if (_fade != null) {
				StopCoroutine(_fade);
				_fade = null;
				AudioSource prev = _currBG;
				_currBG = _nextBG;
				_nextBG = prev;
				_nextBG.Stop();
			}
			
			_nextBG.clip = clip;
			_looping = looping;
			_nextBG.loop = _looping;
			
			// Starting silent lets CrossFade raise it in steps of 0.1 toward _BGVolume.
			_nextBG.volume = 0.0f;
			_nextBG.Play();
			
			// Starting a second clip during a fade ends the running fade first, so only one
			// CrossFade coroutine works on the pair of sources.
			_fade = StartCoroutine(CrossFade());
		}
	}

	
	private void ImplStopBG() {
		// Stops only the current source; a spare source that is fading in keeps playing.
		_currBG.Stop();
	}

	
	private IEnumerator CrossFade() {
		// Each frame lowers the outgoing source and raises the incoming one by 0.1, snapping to
		// the end value on the last step. With _BGVolume 1 the fade takes about ten frames, so its
		// length depends on the frame rate.
		while (_currBG.volume > 0.0f || _nextBG.volume < _BGVolume) {
			if (_currBG.volume > 0.1f) {
				_currBG.volume -= 0.1f;
			} else {
				_currBG.volume = 0.0f;
			}
			
			if (_nextBG.volume < _BGVolume - 0.1f) {
				_nextBG.volume += 0.1f;
			} else {
				_nextBG.volume = _BGVolume;
			}
			
			yield return null;
		}
		
		// After the fade, the incoming source becomes _currBG and the silent one is stopped, ready
		// to serve as the spare for the next clip.
		AudioSource temp = _nextBG;
		_nextBG = _currBG;
		_currBG = temp;
		_nextBG.Stop();
		_fade = null;
	}

	#endregion	
}
}
